/*
 * Lists year plan bills in a query grid and opens the selected or a new bill in Prj_YearPlanBill.
 * Toolbar clicks and keystrokes run a permission check first, then call one shared browse, add or
 * query routine. Each routine hands the bill form the current BrowseRowQueryCondition and
 * QueryReturnTable. The form opens as an MDI sibling when this list is an MDI child, and modally
 * otherwise. Querying takes its condition from the Prj_YearPlanQc dialog, while refreshing reuses
 * the stored QueryCondition.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data.SqlClient;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.Frm;
using C1.Win.C1FlexGrid;
namespace ZENLEREX.Client.Prj
{
	public class Prj_YearPlanList : FrmList
	{
		private System.Windows.Forms.ToolBarButton AddButton;
		private System.Windows.Forms.ToolBarButton ExitButton;
		private System.Windows.Forms.ToolBarButton CopyButton;
		private System.Windows.Forms.ToolBarButton RefreshButton;
		private System.Windows.Forms.ToolBarButton SysHelpButton;
		private System.Windows.Forms.ToolBarButton toolBarButton5;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ToolBarButton BrowseButton;
		private System.Windows.Forms.ToolBarButton QueryButton;
		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		public Prj_YearPlanList()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Prj_YearPlanList));
			this.CopyButton = new System.Windows.Forms.ToolBarButton();
			this.AddButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
			this.RefreshButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
			this.ExitButton = new System.Windows.Forms.ToolBarButton();
			this.BrowseButton = new System.Windows.Forms.ToolBarButton();
			this.QueryButton = new System.Windows.Forms.ToolBarButton();
			((System.ComponentModel.ISupportInitialize)(this.BrowseRowQueryCondition)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridQuery1)).BeginInit();
			// 
			// gridQuery1
			// 
			this.gridQuery1.Name = "gridQuery1";
			this.gridQuery1.Rows.Count = 1;
			this.gridQuery1.DoubleClick += new System.EventHandler(this.gridQuery1_DoubleClick);
			// 
			// toolBarBase
			// 
			this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						   this.BrowseButton,
																						   this.CopyButton,
																						   this.AddButton,
																						   this.toolBarButton5,
																						   this.QueryButton,
																						   this.RefreshButton,
																						   this.toolBarButton4,
																						   this.SysHelpButton,
																						   this.ExitButton});
			this.toolBarBase.Name = "toolBarBase";
			this.toolBarBase.Size = new System.Drawing.Size(1288, 43);
			this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarBase_ButtonClick);
			// 
			// imageListBase
			// 
			this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
			// 
			// TitleBar
			// 
			this.TitleBar.Name = "TitleBar";
			// 
			// CopyButton
			// 
			this.CopyButton.ImageIndex = 7;
			this.CopyButton.Tag = "CopyButton";
			this.CopyButton.Text = "复制";
			this.CopyButton.ToolTipText = "通过复制当前单据内容来新增一张单据(Ctrl+C)";
			// 
			// AddButton
			// 
			this.AddButton.ImageIndex = 3;
			this.AddButton.Tag = "AddButton";
			this.AddButton.Text = "新增";
			this.AddButton.ToolTipText = "新增一张单据(F5)";
			// 
			// toolBarButton5
			// 
			this.toolBarButton5.Pushed = true;
			this.toolBarButton5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// RefreshButton
			// 
			this.RefreshButton.ImageIndex = 8;
			this.RefreshButton.Tag = "RefreshButton";
			this.RefreshButton.Text = "刷新";
			this.RefreshButton.ToolTipText = "刷新当前表格内容";
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// SysHelpButton
			// 
			this.SysHelpButton.ImageIndex = 9;
			this.SysHelpButton.Tag = "SysHelpButton";
			this.SysHelpButton.Text = "帮助";
			this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
			// 
			// ExitButton
			// 
			this.ExitButton.ImageIndex = 10;
			this.ExitButton.Tag = "ExitButton";
			this.ExitButton.Text = "退出";
			// 
			// BrowseButton
			// 
			this.BrowseButton.ImageIndex = 6;
			this.BrowseButton.Tag = "BrowseButton";
			this.BrowseButton.Text = "浏览";
			this.BrowseButton.ToolTipText = "浏览当前单据详细内容";
			// 
			// QueryButton
			// 
			this.QueryButton.ImageIndex = 11;
			this.QueryButton.Tag = "QueryButton";
			this.QueryButton.Text = "查询";
			this.QueryButton.ToolTipText = "查询(Ctrl+F)";
			// 
			// Prj_YearPlanList
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BrowseQueryConditionColmnsCode = "PlanMainID";
			this.ClientSize = new System.Drawing.Size(592, 323);
			this.InputControlsStylesCode = "Prj_YearPlanList";
			this.Name = "Prj_YearPlanList";
			this.QueryReturnTableName = "ReturnTable";
			this.ServerQueryOperationObjectCode = "Prj_YearPlanBill_ConditionQuery";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Prj_YearPlanList_KeyDown);
			((System.ComponentModel.ISupportInitialize)(this.BrowseRowQueryCondition)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridQuery1)).EndInit();

		}
		#endregion
		//新增一行记录
		private void AddRowOperation()
		{
			// The row condition is rebuilt before it is assigned, so the bill form gets it in its
			// current state.
			this.UpdateBrowseRowQueryCondition();
			Prj_YearPlanBill frm = new Prj_YearPlanBill();
			frm.QueryCondition = this.BrowseRowQueryCondition; 
			frm.QueryData = this.QueryReturnTable; 
			// Add passes OperationState 0 without Copy, copy passes 0 with Copy true, and browse
			// passes 2.
			frm.OperationState = 0;
			if(this.MdiParent != null)
			{
				frm.MdiParent = this.MdiParent;
				frm.Show();
			}
			else
				frm.ShowDialog();
			return;
		}
		//浏览当前行记录
		private void BrowseRowOperation(int OperationState,bool Copy)
		{
			// Nothing opens when the grid has only fixed rows or the cursor is on the last fixed
			// row. For example, with Rows.Fixed = 1 and Rows.Count = 1 this returns.
			if(this.gridQuery1.Rows.Count==this.gridQuery1.Rows.Fixed||this.gridQuery1.Row == this.gridQuery1.Rows.Fixed-1)
				return;
			// Rows whose PlanMainID cell (set as BrowseQueryConditionColmnsCode) is null or "0"
			// are treated as having no bill to open.
			if(this.gridQuery1[this.gridQuery1.Row,this.BrowseQueryConditionColmnsCode]==null||this.gridQuery1[this.gridQuery1.Row,this.BrowseQueryConditionColmnsCode].ToString().Trim()=="0")
			return;
			this.UpdateBrowseRowQueryCondition();
			Prj_YearPlanBill frm = new Prj_YearPlanBill();
			frm.Copy=Copy;
			frm.QueryCondition = this.BrowseRowQueryCondition; 
			frm.OperationState = OperationState;
			frm.QueryData = this.QueryReturnTable; 
			if(this.MdiParent != null)
			{
				frm.MdiParent = this.MdiParent;
				frm.Show();
			}
			else
				frm.ShowDialog();
			return;
		}
		//查询操作
		private void QueryButtonOperation(bool bShowDialog)
		{
			// True shows the condition dialog first. False is the refresh path and reruns the
			// stored condition.
			if (bShowDialog)
			{
				Prj_YearPlanQc frm = new Prj_YearPlanQc();
				frm.ShowDialog();
				// A null condition from the dialog leaves the stored condition and title bar
				// unchanged and runs no query.
				if(frm.QueryCondition!=null)
				{
					this.QueryCondition = frm.QueryCondition;
					CommonProcess m_CommonProcess = new CommonProcess();
					// The title bar is updated with the dialog's readable TitleCondition text.
					m_CommonProcess.BrowseRowData(this.TitleBar,"QueryCondition",frm.TitleCondition);
					if (this.QueryCondition!=null)
						base.QueryOperation();
				}
			}
			else
			{			
				// Refreshing before any query has been set does nothing.
				if (this.QueryCondition!=null)
					base.QueryOperation();
			}
		}
		/// <summary>
		/// Double-clicking any column except "Select" browses the row; double-clicking "Select"
		/// toggles its check.
		/// </summary>
		private void gridQuery1_DoubleClick(object sender, System.EventArgs e)
		{
			//记录选择
			if(this.gridQuery1.Cols[this.gridQuery1.Col].Name != "Select")
			{
				this.BrowseRowOperation(2,false);
			}
			else
			{
				if(this.gridQuery1.Rows.Count==this.gridQuery1.Rows.Fixed||this.gridQuery1.Row == this.gridQuery1.Rows.Fixed-1)
					return;
				// An unchecked or empty cell becomes true only when the row has a non-empty
				// Checker (or there is no Checker column) and an empty OrderQuantity (or there is
				// no such column). A checked cell is always cleared.
				if(this.gridQuery1.Cols["Select"] != null)
					if(this.gridQuery1.Rows[this.gridQuery1.Row]["Select"] == null || !bool.Parse(this.gridQuery1.Rows[this.gridQuery1.Row]["Select"].ToString()))
					{
						if((this.gridQuery1.Cols["Checker"] == null)||((this.gridQuery1.Rows[this.gridQuery1.Row]["Checker"] != null) &&(this.gridQuery1.Rows[this.gridQuery1.Row]["Checker"].ToString() != "" )))
							if((this.gridQuery1.Cols["OrderQuantity"] == null) ||(this.gridQuery1.Rows[this.gridQuery1.Row]["OrderQuantity"] == null) ||(this.gridQuery1.Rows[this.gridQuery1.Row]["OrderQuantity"].ToString() == "" ))
							this.gridQuery1.Rows[this.gridQuery1.Row]["Select"]=true;
					}
					else this.gridQuery1.Rows[this.gridQuery1.Row]["Select"]=false;
			}
		}
		private void toolBarBase_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Separator buttons carry no Tag and are ignored.
			if(e.Button.Tag == null)
				return;
			if(!this.SecurityOperation(sender,e.Button.Tag.ToString()))
			    return;
			switch (e.Button.Tag.ToString())
			{
				case "CopyButton":
					this.BrowseRowOperation(0,true);
					break;
				case "AddButton":
					this.AddRowOperation();
					break;
				case "BrowseButton":
					this.BrowseRowOperation(2,false);
					break;
				case "RefreshButton":
					this.QueryButtonOperation(false);
					break;
				case "SysHelpButton" :
					// F1 is re-sent as a keystroke so the form's normal help handling runs.
					System.Windows.Forms.SendKeys.Send("{F1}");
					break;
				case "ExitButton":
					this.Close();
					break;
				case "QueryButton":
					this.QueryButtonOperation(true);
					break;
			}
		}
		private void Prj_YearPlanList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case Keys.F5:
					// F5 follows the Add button path, including its permission check, but only
					// while that button is enabled.
					if(this.AddButton.Enabled)
					{
						if(!SecurityOperation(sender,this.AddButton.Tag.ToString()))
							return;
						this.AddRowOperation();
					}
					break;
				case Keys.F:
					// Ctrl+F opens the query dialog without a permission check.
					if((Control.ModifierKeys & Keys.Control)==Keys.Control && this.BrowseButton.Enabled)
						this.QueryButtonOperation(true);
					break;
				case Keys.C:
					if((Control.ModifierKeys & Keys.Control)==Keys.Control && this.CopyButton.Enabled)
					{
						if(!SecurityOperation(sender,this.CopyButton.Tag.ToString()))
							return;
						this.BrowseRowOperation(0,true);
					}
					break;
			}
		}
/// <summary>
/// 安全控制
/// </summary>
/// <param name="sender">操作按钮对象</param>
/// <param name="KeyString">操作键字串</param>
		private bool SecurityOperation(object sender,string KeyString)
		{
			// Only copy and add require the edit permission; every other key, including the empty
			// one, is allowed.
			if(KeyString == "")
				return true;
			string StrEdit="Prj_YearPlanBill_Edit";
			switch (KeyString)
			{
				case "CopyButton":
					return CommonFunction.Security(StrEdit) ;
				case "AddButton":
					return CommonFunction.Security(StrEdit) ;
				default :
					return true;
			}
		}
	}
}
