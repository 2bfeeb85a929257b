/*
 * Keeps the header panel and the detail grid of a bill in step with three operation states: add
 * (0), edit (1) and browse (2). The controls are first built from a style code, and browse locks
 * them. Bills are loaded, saved, deleted and checked through CommonFunction.ServerOperation.
 * QueryCondition is the state these calls share: a Name/Value table that names the current bill
 * under QueryConditionObjectCode. SaveOperation, DeleteOperation and the page methods set it, and
 * QueryOperation reads it. QueryData holds the rows a list window returned, and the page methods
 * walk through them. InputTextStylesCode must be set before OperationState 0 or GetBillData is
 * used, because both look up the controls it creates.
 */
using System;
using System.Data;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 单据窗体基类: 单据头录入控件、明细表格, 单据的查询、保存、删除、审核与翻页
	/// </summary>
	public class FrmBill : FrmBase
	{
		protected System.Windows.Forms.ToolBar toolBarBase;
		protected System.Windows.Forms.ImageList imageListBase;
		private System.Windows.Forms.Panel panelInput;
		/// <summary>
		/// Starts in browse, so controls built by InputTextStylesCode start locked. The value also
		/// indexes the three-entry caption array in the setter.
		/// </summary>
		private int operationState = 2;
		private string inputTextStylesCode;

		public FrmBill()
		{
			this.panelInput = new Panel();
			this.panelInput.Dock = DockStyle.Top;
			this.Controls.Add(this.panelInput);
			this.imageListBase = new ImageList();
			this.toolBarBase = CreateToolBar(this.imageListBase);
		}

		/// <summary>操作状态改变</summary>
		public event EventHandler OperationStateChange;

		/// <summary>
		/// 操作状态: 0 新增, 1 修改, 2 浏览
		/// </summary>
		public int OperationState
		{
			get { return operationState; }
			set
			{
				operationState = value;
				// Inputs are cleared before defaults are applied. A combo with no items stays as
				// cleared.
				if (value == 0)
				{
					//新单据: 第一个选项、当天日期、空明细
					BillInputControlResume();
					foreach (DataRow style in InputStyles)
					{
						ComboBox combo = FindControl(style["Name"].ToString()) as ComboBox;
						if (combo != null && combo.Items.Count > 0)
							combo.SelectedIndex = 0;
					}
					FindControl(GetKyYearPeriodDateObjectCode).Text = StaticVariable.NewDateTime.ToString("yyyy-MM-dd");
				}
				// Runs for every state, so entering edit unlocks inputs and returning to browse
				// locks them again.
				SetInputState();
				// Keeps only the text before the first '-', so "年度计划---浏览" becomes "年度计划---修改" on
				// entering edit. A value outside 0 to 2 throws here.
				this.Text = this.Text.Split('-')[0] + "---" + new string[] { "新增", "修改", "浏览" }[value];
				// Raised after the inputs and the caption are updated, so handlers see the new
				// state.
				if (OperationStateChange != null)
					OperationStateChange(this, EventArgs.Empty);
			}
		}

		/// <summary>复制当前单据来新增</summary>
		public bool Copy { get; set; }
		/// <summary>当前单据的条件 (Name/Value)</summary>
		public DataTable QueryCondition { get; set; }
		/// <summary>列表窗口查询出的单据, 用于翻页</summary>
		public DataTable QueryData { get; set; }
		/// <summary>明细表格的名称</summary>
		public string GridInputName { get; set; }

		public string BillCodeObjectCode { get; set; }
		public string BillIdNumberCode { get; set; }
		public string BillIDObjectCode { get; set; }
		public string CheckObjectCode { get; set; }
		public string GetKyYearPeriodDateObjectCode { get; set; }
		public string QueryConditionObjectCode { get; set; }
		public string ServerAbandonCheckOperationObjectCode { get; set; }
		public string ServerCheckOperationObjectCode { get; set; }
		public string ServerDelOperationObjectCode { get; set; }
		public string ServerInsertOperationObjectCode { get; set; }
		public string ServerQueryOperationObjectCode { get; set; }
		public string ServerUpdateOperationObjectCode { get; set; }

		/// <summary>
		/// 录入样式代码: 生成单据头录入控件与明细表格
		/// </summary>
		public string InputTextStylesCode
		{
			get { return inputTextStylesCode; }
			set
			{
				inputTextStylesCode = value;
				DataRow[] styles = GetStyles(value);
				// The panel height is the value CreateInputControls returns plus 4.
				this.panelInput.Height = CreateInputControls(styles, this.panelInput, 8) + 4;
				// Every "column" style row becomes a column of each "grid" style row's grid, in
				// style order. With more than one grid row, GridInputName ends up naming the last
				// grid.
				foreach (DataRow style in styles)
					if (style["Type"].ToString() == "grid")
					{
						GridInput grid = new GridInput();
						grid.Name = GridInputName = style["Name"].ToString();
						grid.Dock = DockStyle.Fill;
						this.Controls.Add(grid);
						// A Fill-docked control brought to the front is docked last, so the grid
						// takes the space below the top panel.
						grid.BringToFront();
						foreach (DataRow column in styles)
							if (column["Type"].ToString() == "column")
							{
								Column gridColumn = grid.Cols.Add();
								gridColumn.Name = column["Name"].ToString();
								gridColumn.Caption = column["Caption"].ToString();
							}
					}
				// Applies the current state to the controls just built.
				SetInputState();
			}
		}

		//浏览状态与只读样式的控件不可编辑
		private void SetInputState()
		{
			foreach (DataRow style in InputStyles)
			{
				Control input = FindControl(style["Name"].ToString());
				// ReadOnly is compared with the exact text "true", so any other text leaves the
				// control editable outside browse.
				bool readOnly = operationState == 2 || style["ReadOnly"].ToString() == "true";
				if (input is TextBox)
					((TextBox)input).ReadOnly = readOnly;
				else if (input is ComboBox)
					input.Enabled = !readOnly;
				else if (input is GridInput)
					((GridInput)input).AllowEditing = ((GridInput)input).AllowAddNew = !readOnly;
			}
		}

		#region 单据数据

		/// <summary>
		/// 把查询结果装载到录入控件 (第一张表是单据头, 第二张表是明细);
		/// 复制时只读栏目不装载, 保留新单据的编号, 审核栏为空
		/// </summary>
		public void BillBrowseData(DataSet ResultDataSet, bool Reserved)
		{
			// Only the first header row is read, and an empty first table throws here.
			DataRow head = ResultDataSet.Tables[0].Rows[0];
			foreach (DataRow style in InputStyles)
			{
				string name = style["Name"].ToString();
				Control input = FindControl(name);
				if (input == null || (Copy && style["ReadOnly"].ToString() == "true"))
					continue;
				if (input is GridInput)
				{
					GridInput grid = (GridInput)input;
					// The grid gets one row per detail row after its fixed rows, so detail row i
					// goes to grid row Fixed + i; with one fixed row, detail 0 lands on row 1.
					// Every grid column must exist in the detail table, or the lookup throws.
					grid.Rows.Count = grid.Rows.Fixed + ResultDataSet.Tables[1].Rows.Count;
					for (int i = 0; i < ResultDataSet.Tables[1].Rows.Count; i++)
						foreach (Column column in grid.Cols)
							grid[grid.Rows.Fixed + i, column.Name] = ResultDataSet.Tables[1].Rows[i][column.Name].ToString();
				}
				else if (input is ComboBox)
					((ComboBox)input).SelectedValue = head[name].ToString();
				else
					input.Text = head[name].ToString();
			}
		}

		public void BillInputControlResume()
		{
			InputControlResume();
		}

		/// <summary>
		/// 单据数据: 第一张表是单据头 (一行), 第二张表是明细的有效行
		/// </summary>
		public DataSet GetBillData
		{
			get
			{
				// Builds a new DataSet on each read. The Head table gets one column per text or
				// combo style and a single row of their current values. The Detail table gets one
				// column per grid column.
				DataSet data = new DataSet();
				DataTable head = data.Tables.Add("Head");
				foreach (DataRow style in InputStyles)
					if (style["Type"].ToString() == "text" || style["Type"].ToString() == "combo")
						head.Columns.Add(style["Name"].ToString());
				DataRow row = head.Rows.Add();
				foreach (DataColumn column in head.Columns)
					row[column] = InputValue(FindControl(column.ColumnName));
				// The grid must be the one named by GridInputName, which InputTextStylesCode sets.
				GridInput grid = (GridInput)FindControl(GridInputName);
				DataTable detail = data.Tables.Add("Detail");
				foreach (Column column in grid.Cols)
					detail.Columns.Add(column.Name);
				// Blank rows in the middle are sent and trailing blank rows are dropped. With one
				// fixed row and text only in data rows 1 and 3, AvailabilityDataRows is 3, rows is
				// 4, and grid rows 1 to 3 go out.
				int rows = grid.Rows.Fixed + grid.AvailabilityDataRows;
				for (int i = grid.Rows.Fixed; i < rows; i++)
				{
					row = detail.Rows.Add();
					foreach (DataColumn column in detail.Columns)
						row[column] = grid[i, column.ColumnName];
				}
				return data;
			}
		}

		public bool BillDataValidity()
		{
			return CheckRequired();
		}

		#endregion

		#region 服务端操作

		/// <summary>
		/// 按 QueryCondition 查询单据; 条件没有值时返回 false, 不查询
		/// </summary>
		public bool QueryOperation(string OperationCode, ref DataSet ResultDataSet)
		{
			// The server is asked only if at least one condition value is non-blank after
			// trimming. A null QueryCondition, as left when a delete empties QueryData, also
			// returns false.
			bool hasValue = false;
			if (QueryCondition != null)
				foreach (DataRow row in QueryCondition.Rows)
					hasValue = hasValue || row["Value"].ToString().Trim() != "";
			if (!hasValue)
				return false;
			return CommonFunction.ServerOperation(OperationCode, QueryCondition, ref ResultDataSet);
		}

		/// <summary>
		/// 保存单据; 成功后 QueryCondition 指向保存的单据
		/// </summary>
		public bool SaveOperation(string OperationCode, DataSet SendDataSet, ref DataSet ResultDataSet)
		{
			if (!CommonFunction.ServerOperation(OperationCode, SendDataSet, ref ResultDataSet))
				return false;
			// Rebuilt from the value now shown in the QueryConditionObjectCode input, so a
			// following QueryOperation reloads the saved bill, even one that was just added.
			QueryCondition = CommonFunction.ConditionTable(QueryConditionObjectCode, InputValue(FindControl(QueryConditionObjectCode)));
			return true;
		}

		/// <summary>
		/// 删除当前单据; 成功后从 QueryData 中去掉该行, QueryCondition 指向下一张 (没有时上一张, 都没有时为 null)
		/// </summary>
		public bool DeleteOperation(string OperationCode, ref DataSet ResultDataSet)
		{
			// QueryCondition itself is the data sent for the delete.
			if (!CommonFunction.ServerOperation(OperationCode, QueryCondition, ref ResultDataSet))
				return false;
			// The position is taken before QueryCondition is cleared, because CurrentIndex reads
			// it. A bill that is not in QueryData leaves the condition null.
			int index = CurrentIndex();
			QueryCondition = null;
			if (index >= 0)
			{
				QueryData.Rows.RemoveAt(index);
				// The next bill has moved into the deleted index, and Math.Min falls back to the
				// new last row. Deleting index 2 of 3 moves to index 1. Deleting the only row
				// gives Min(0, -1) = -1, MoveTo refuses, and the condition stays null.
				MoveTo(Math.Min(index, QueryData.Rows.Count - 1));
			}
			return true;
		}

		public bool CheckOperation(string OperationCode, DataTable Condition, ref DataSet ResultDataSet)
		{
			return CommonFunction.ServerOperation(OperationCode, Condition, ref ResultDataSet);
		}

		/// <summary>
		/// 取新单据的 ID 与编码
		/// </summary>
		public bool GetBillIdCode(string CompanyID, string NumberCode, string DeptID, string PeriodCode, bool IsUpdate, ref string BillID, ref string BillCode)
		{
			DataSet ResultDataSet = null;
			// The first row of the first result table supplies both values. On failure neither ref
			// argument is changed.
			if (!CommonFunction.ServerOperation("Sys_BillIdCode", CommonFunction.ConditionTable("CompanyID", CompanyID, "NumberCode", NumberCode), ref ResultDataSet))
				return false;
			BillID = ResultDataSet.Tables[0].Rows[0]["BillID"].ToString();
			BillCode = ResultDataSet.Tables[0].Rows[0]["BillCode"].ToString();
			return true;
		}

		#endregion

		#region 翻页

		//当前单据在 QueryData 中的行号, 不在其中时为 -1
		private int CurrentIndex()
		{
			// The key is the condition value under QueryConditionObjectCode, and a later duplicate
			// wins. Matching is exact text on the same QueryData column, and the first match is
			// returned.
			if (QueryData == null || QueryCondition == null)
				return -1;
			string key = "";
			foreach (DataRow row in QueryCondition.Rows)
				if (row["Name"].ToString() == QueryConditionObjectCode)
					key = row["Value"].ToString();
			for (int i = 0; i < QueryData.Rows.Count; i++)
				if (QueryData.Rows[i][QueryConditionObjectCode].ToString() == key)
					return i;
			return -1;
		}

		private bool MoveTo(int index)
		{
			// False means QueryCondition was left unchanged, either because the target is out of
			// range or because it is already the current bill.
			if (QueryData == null || index < 0 || index >= QueryData.Rows.Count || index == CurrentIndex())
				return false;
			QueryCondition = CommonFunction.ConditionTable(QueryConditionObjectCode, QueryData.Rows[index][QueryConditionObjectCode].ToString());
			return true;
		}

		public bool HeadPage()
		{
			// Refused when the first row is already current.
			return MoveTo(0);
		}

		public bool TopPage()
		{
			int index = CurrentIndex();
			// At row 0, or when the bill is not listed (-1), nothing moves.
			return index > 0 && MoveTo(index - 1);
		}

		public bool DownPage()
		{
			// From -1 this moves to row 0. From the last row the target equals Count, and MoveTo
			// refuses.
			return MoveTo(CurrentIndex() + 1);
		}

		public bool EndPage()
		{
			// Refused on the last row because the target equals the current index.
			return QueryData != null && MoveTo(QueryData.Rows.Count - 1);
		}

		#endregion
	}
}
