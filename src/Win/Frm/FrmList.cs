/*
 * Base list form with a toolbar, a title bar holding a QueryCondition label, and a read-only grid.
 * QueryOperation sends QueryCondition to ServerQueryOperationObjectCode, shows the table named
 * QueryReturnTableName and renames its columns from the styles picked by InputControlsStylesCode;
 * UpdateBrowseRowQueryCondition turns the grid's current row into a one-row condition.
 */
using System;
using System.Data;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 列表窗体基类: 查询条件栏与查询结果表格
	/// </summary>
	public class FrmList : FrmBase
	{
		protected System.Windows.Forms.ToolBar toolBarBase;
		protected System.Windows.Forms.ImageList imageListBase;
		protected System.Windows.Forms.Panel TitleBar;
		protected C1.Win.C1FlexGrid.C1FlexGrid gridQuery1;
		/// <summary>当前行的浏览条件 (Name/Value)</summary>
		protected System.Data.DataTable BrowseRowQueryCondition;
		private DataRow[] captionStyles = new DataRow[0];
		private string inputControlsStylesCode;

		public FrmList()
		{
			this.gridQuery1 = new C1FlexGrid();
			// Because it is added first, the grid is docked last, so it fills the space the
			// toolbar and title bar leave.
			this.gridQuery1.Dock = DockStyle.Fill;
			this.gridQuery1.AllowEditing = false;
			this.Controls.Add(this.gridQuery1);
			this.TitleBar = new Panel();
			this.TitleBar.Dock = DockStyle.Top;
			this.TitleBar.Height = 26;
			Label caption = new Label();
			caption.Text = "查询条件：";
			caption.SetBounds(8, 6, 70, 18);
			Label condition = new Label();
			// Its name lets FindControl or CommonProcess.BrowseRowData reach this label.
			condition.Name = "QueryCondition";
			condition.SetBounds(80, 6, 900, 18);
			this.TitleBar.Controls.Add(caption);
			this.TitleBar.Controls.Add(condition);
			this.Controls.Add(this.TitleBar);
			this.imageListBase = new ImageList();
			this.toolBarBase = CreateToolBar(this.imageListBase);
			// An empty Name/Value table that UpdateBrowseRowQueryCondition refills in place.
			this.BrowseRowQueryCondition = CommonFunction.ConditionTable();
		}

		/// <summary>浏览条件取自表格当前行的这一列</summary>
		public string BrowseQueryConditionColmnsCode { get; set; }
		public string QueryReturnTableName { get; set; }
		public string ServerQueryOperationObjectCode { get; set; }
		public DataTable QueryCondition { get; set; }
		public DataTable QueryReturnTable { get; set; }

		/// <summary>录入样式代码: 表格各列的标题</summary>
		public string InputControlsStylesCode
		{
			get { return inputControlsStylesCode; }
			set
			{
				inputControlsStylesCode = value;
				// Setting the code reads the caption styles once, and QueryOperation applies them
				// after each query.
				captionStyles = GetStyles(value);
			}
		}

		protected void UpdateBrowseRowQueryCondition()
		{
			BrowseRowQueryCondition.Rows.Clear();
			object value = "";
			// With no data row selected, either a fixed header row or none, the value stays empty,
			// but the condition row is still added.
			if (gridQuery1.Row >= gridQuery1.Rows.Fixed)
				value = gridQuery1[gridQuery1.Row, BrowseQueryConditionColmnsCode];
			BrowseRowQueryCondition.Rows.Add(BrowseQueryConditionColmnsCode, value);
		}

		/// <summary>
		/// 按 QueryCondition 查询, 结果显示在表格中
		/// </summary>
		protected void QueryOperation()
		{
			DataSet ResultDataSet = null;
			if (!CommonFunction.ServerOperation(ServerQueryOperationObjectCode, QueryCondition, ref ResultDataSet))
			{
				MessageWindow.Show(ResultDataSet.Tables["Exception"].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The result table is picked by QueryReturnTableName, so any other tables in the reply
			// are ignored.
			QueryReturnTable = ResultDataSet.Tables[QueryReturnTableName];
			gridQuery1.DataSource = QueryReturnTable;
			foreach (DataRow style in captionStyles)
				if (gridQuery1.Cols[style["Name"].ToString()] != null)
					gridQuery1.Cols[style["Name"].ToString()].Caption = style["Caption"].ToString();
		}
	}
}
