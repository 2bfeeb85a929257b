/*
 * Runs the edit form for one yearly plan bill on top of the shared bill form base class, which
 * supplies the controls, paging and server calls. The OperationState value drives the form: 0 is
 * new, 1 is edit and 2 is browse, and the state-change handler resets toolbar buttons and, in new
 * state, fetches a fresh bill code. Toolbar clicks and function keys pass a permission check and
 * then go to one operation method each, which calls the server operation named in
 * InitializeComponent. The Checker control's text decides whether the bill counts as checked, and
 * a duplicate ProjectCode scan gates every save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.Prj
{
	/// <summary>
	/// Properties set in InitializeComponent name the key controls and server operations, for
	/// example PlanMainID as the query condition control and Checker as the check marker.
	/// </summary>
	public class Prj_YearPlanBill : ZENLEREX.Win.Frm.FrmBill
	{
		/// <summary>
		/// Each action button's Tag string is the key that toolBarBase_ButtonClick dispatches on
		/// and that SecurityOperation checks, so changing a Tag changes both the action and its
		/// permission.
		/// </summary>
		private System.Windows.Forms.ToolBarButton AddButton;
        private System.Windows.Forms.ToolBarButton UpdateButton;
        private System.Windows.Forms.ToolBarButton DelButton;
        private System.Windows.Forms.ToolBarButton SaveButton;
        private System.Windows.Forms.ToolBarButton QuitButton;
        /// <summary>
        /// toolBarButton1, toolBarButton2 and toolBarButton3 are separators with no Tag, so clicks
        /// on them are ignored by the click handler.
        /// </summary>
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton HeadRowButton;
        private System.Windows.Forms.ToolBarButton TopRowButton;
        private System.Windows.Forms.ToolBarButton DownRowButton;
        private System.Windows.Forms.ToolBarButton EndRowButton;
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.ToolBarButton ExitButton;
        private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton AbandonCheckButton;
        private System.Windows.Forms.ToolBarButton CheckButton;
        private System.Windows.Forms.ToolBarButton SysHelpButton;
        /// <summary>
        /// IsOneProjectCode sets this before each save attempt: true means no two grid rows share a
        /// ProjectCode. Save runs only while it is true, and it starts true.
        /// </summary>
        private bool bIsOne = true; //新增的行是否一致
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public Prj_YearPlanBill()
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
			// The components container is released only on an explicit dispose, not during
			// finalization, and the base form always gets its turn afterwards.
			if( disposing )
			{
				if (components != null) 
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ZENLEREX.Client.Prj.Prj_YearPlanBill));
            this.AddButton = new System.Windows.Forms.ToolBarButton();
            this.UpdateButton = new System.Windows.Forms.ToolBarButton();
            this.DelButton = new System.Windows.Forms.ToolBarButton();
            this.SaveButton = new System.Windows.Forms.ToolBarButton();
            this.QuitButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.HeadRowButton = new System.Windows.Forms.ToolBarButton();
            this.TopRowButton = new System.Windows.Forms.ToolBarButton();
            this.DownRowButton = new System.Windows.Forms.ToolBarButton();
            this.EndRowButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.ExitButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.AbandonCheckButton = new System.Windows.Forms.ToolBarButton();
            this.CheckButton = new System.Windows.Forms.ToolBarButton();
            this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
            this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
            this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.AddButton,
            this.UpdateButton,
            this.DelButton,
            this.SaveButton,
            this.QuitButton,
            this.toolBarButton3,
            this.CheckButton,
            this.AbandonCheckButton,
            this.toolBarButton1,
            this.HeadRowButton,
            this.TopRowButton,
            this.DownRowButton,
            this.EndRowButton,
            this.toolBarButton2,
            this.SysHelpButton,
            this.ExitButton});
            this.toolBarBase.ButtonSize = new System.Drawing.Size(27, 26);
            this.toolBarBase.Name = "toolBarBase";
            this.toolBarBase.Size = new System.Drawing.Size(678, 43);
            this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarBase_ButtonClick);
            // 
            // AddButton
            // 
            this.AddButton.ImageIndex = 0;
            this.AddButton.Tag = "AddButton";
            this.AddButton.Text = "新增";
            this.AddButton.ToolTipText = "新增一张单据(F5)";
            // 
            // UpdateButton
            // 
            this.UpdateButton.ImageIndex = 1;
            this.UpdateButton.Tag = "UpdateButton";
            this.UpdateButton.Text = "修改";
            this.UpdateButton.ToolTipText = "修改当前单据(F3)";
            // 
            // DelButton
            // 
            this.DelButton.ImageIndex = 3;
            this.DelButton.Tag = "DelButton";
            this.DelButton.Text = "删除";
            // 
            // SaveButton
            // 
            this.SaveButton.ImageIndex = 2;
            this.SaveButton.Tag = "SaveButton";
            this.SaveButton.Text = "保存";
            this.SaveButton.ToolTipText = "保存单据(F6)";
            // 
            // QuitButton
            // 
            this.QuitButton.ImageIndex = 4;
            this.QuitButton.Tag = "QuitButton";
            this.QuitButton.Text = "放弃";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Pushed = true;
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // HeadRowButton
            // 
            this.HeadRowButton.ImageIndex = 8;
            this.HeadRowButton.Tag = "HeadRowButton";
            this.HeadRowButton.Text = "首张";
            this.HeadRowButton.ToolTipText = "定位首张单据(Ctrl+Home)";
            // 
            // TopRowButton
            // 
            this.TopRowButton.ImageIndex = 9;
            this.TopRowButton.Tag = "TopRowButton";
            this.TopRowButton.Text = "上张";
            this.TopRowButton.ToolTipText = "定位上张单据(Ctrl+PageUp)";
            // 
            // DownRowButton
            // 
            this.DownRowButton.ImageIndex = 10;
            this.DownRowButton.Tag = "DownRowButton";
            this.DownRowButton.Text = "下张";
            this.DownRowButton.ToolTipText = "定位下张单据(Ctrl+PageDown)";
            // 
            // EndRowButton
            // 
            this.EndRowButton.ImageIndex = 11;
            this.EndRowButton.Tag = "EndRowButton";
            this.EndRowButton.Text = "末张";
            this.EndRowButton.ToolTipText = "定位末张单据(Ctrl+End)";
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Pushed = true;
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // ExitButton
            // 
            this.ExitButton.ImageIndex = 13;
            this.ExitButton.Tag = "ExitButton";
            this.ExitButton.Text = "退出";
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // AbandonCheckButton
            // 
            this.AbandonCheckButton.ImageIndex = 6;
            this.AbandonCheckButton.Tag = "AbandonCheckButton";
            this.AbandonCheckButton.Text = "弃审";
            // 
            // CheckButton
            // 
            this.CheckButton.ImageIndex = 5;
            this.CheckButton.Tag = "CheckButton";
            this.CheckButton.Text = "审核";
            // 
            // SysHelpButton
            // 
            this.SysHelpButton.ImageIndex = 12;
            this.SysHelpButton.Tag = "SysHelpButton";
            this.SysHelpButton.Text = "帮助";
            this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
            // 
            // Prj_YearPlanBill
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BillCodeObjectCode = "PlanCode";
            this.BillIdNumberCode = "2001";
            this.BillIDObjectCode = "PlanMainID";
            this.CheckObjectCode = "Checker";
            this.ClientSize = new System.Drawing.Size(680, 403);
            this.GetKyYearPeriodDateObjectCode = "BillDate";
            this.InputTextStylesCode = "Prj_YearPlanBill";
            this.Name = "Prj_YearPlanBill";
            this.QueryConditionObjectCode = "PlanMainID";
            this.ServerAbandonCheckOperationObjectCode = "Prj_YearPlanBill_AbandonCheck";
            this.ServerCheckOperationObjectCode = "Prj_YearPlanBill_Check";
            this.ServerDelOperationObjectCode = "Prj_YearPlanBill_Delete";
            this.ServerInsertOperationObjectCode = "Prj_YearPlanBill_Insert";
            this.ServerQueryOperationObjectCode = "Prj_YearPlanBill_QueryOne";
            this.ServerUpdateOperationObjectCode = "Prj_YearPlanBill_Update";
            this.Text = "FrmBill---新增";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Prj_YearPlanBill_KeyDown);
            this.OperationStateChange += new System.EventHandler(this.Prj_YearPlanBill_OperationStateChange);
            this.Load += new System.EventHandler(this.Prj_YearPlanBill_Load);

        }
        #endregion

        #region 工具栏控制按钮的可用性
        /// <summary>
        /// Sets each button's Enabled state from OperationState; states 0 and 1 get identical
        /// settings. Any other value leaves the buttons as they were.
        /// </summary>
        private void ToolState()
        {
            switch (OperationState)
            {
                // While a bill is being entered or edited, only Save and Quit are available, so
                // the user cannot navigate away from unsaved input.
                case 0: //新增
                    AddButton.Enabled = false;
                    UpdateButton.Enabled = false;
                    DelButton.Enabled = false;
                    SaveButton.Enabled = true;
                    QuitButton.Enabled = true;
                    HeadRowButton.Enabled = false;
                    TopRowButton.Enabled = false;
                    DownRowButton.Enabled = false;
                    EndRowButton.Enabled = false;
                    CheckButton.Enabled = false;
                    AbandonCheckButton.Enabled = false;
                    break;
                case 1: //修改
                    AddButton.Enabled = false;
                    UpdateButton.Enabled = false;
                    DelButton.Enabled = false;
                    SaveButton.Enabled = true;
                    QuitButton.Enabled = true;
                    HeadRowButton.Enabled = false;
                    TopRowButton.Enabled = false;
                    DownRowButton.Enabled = false;
                    EndRowButton.Enabled = false;
                    CheckButton.Enabled = false;
                    AbandonCheckButton.Enabled = false;
                    break;
                // Both Check and AbandonCheck are enabled here; the state-change handler then
                // calls ToolStateData to leave only the one that fits the current bill.
                case 2: //调览
                    AddButton.Enabled = true;
                    UpdateButton.Enabled = true;
                    DelButton.Enabled = true;
                    SaveButton.Enabled = false;
                    QuitButton.Enabled = false;
                    HeadRowButton.Enabled = true;
                    TopRowButton.Enabled = true;
                    DownRowButton.Enabled = true;
                    EndRowButton.Enabled = true;
                    CheckButton.Enabled = true;
                    AbandonCheckButton.Enabled = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A bill counts as checked when the Checker control's trimmed text is neither empty nor
        /// the literal "null". A checked bill can only be unchecked, and an unchecked bill can only
        /// be checked; UpdateButtonOperation and DelButtonOperation use the same test.
        /// </summary>
        private void ToolStateData()
        {
            if (FindControl(CheckObjectCode).Text.Trim() != "" && FindControl(CheckObjectCode).Text.Trim() != "null")
            {
                CheckButton.Enabled = false;
                AbandonCheckButton.Enabled = true;
            }
            else
            {
                CheckButton.Enabled = true;
                AbandonCheckButton.Enabled = false;
            }
        }

        #endregion

        #region 工具栏操作

        /// <summary>
        /// Loads the record selected by the current query condition into the form controls. On
        /// failure it shows the server's message, taken from the first row of the result's
        /// "Exception" table.
        /// </summary>
        private void BrowseOperation()
        {
            DataSet ResultDataSet=null;

            if (QueryOperation(ServerQueryOperationObjectCode,ref ResultDataSet))
            {
                BillBrowseData(ResultDataSet, false);
                // During a copy the check buttons are left alone; Prj_YearPlanBill_Load clears
                // Copy after this call returns.
                if (Copy == false)
                {
                    ToolStateData();
                }
            }
            else
            {
                // In browse state a failed query resets the input controls, so stale data from the
                // previous bill is not left on screen.
                if (OperationState == 2) BillInputControlResume();

                if (ResultDataSet != null)
                    MessageWindow.Show(ResultDataSet.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // The result DataSet is disposed on both paths once its message or data has been read.
            if (ResultDataSet != null) ResultDataSet.Dispose();
        }

        /// <summary>
        /// Validation runs first and ends the save silently if it fails. The insert or update
        /// operation is then chosen from OperationState.
        /// </summary>
        private void SaveButtonOperation()
        {
            //验证
            if(BillDataValidity()==false)
                return;

            DataSet ResultDataSet=null;
            // GetBillData collects the whole bill from the form to send to the server.
            DataSet SendDataSet=GetBillData;

            // Only new (0) and edit (1) states save anything; in browse state the switch does
            // nothing.
            switch (OperationState)
            {
                // Success returns the form to browse state. On failure the message is read from
                // the first table of the result, not from a table named "Exception" as in the
                // other operations.
                case 0:
                    if (SaveOperation(ServerInsertOperationObjectCode, SendDataSet, ref ResultDataSet))
                        OperationState = 2;//新增成功

                    else
                        MessageWindow.Show(ResultDataSet.Tables[0].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    break;
                case 1:
                    if (SaveOperation(ServerUpdateOperationObjectCode, SendDataSet, ref ResultDataSet))
                        OperationState = 2;//修改成功
                    else
                        MessageWindow.Show(ResultDataSet.Tables[0].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Deletes the current bill only after three guards pass: a PlanMainID must be present, the
        /// bill must be unchecked and a query condition must exist. The user must then confirm.
        /// </summary>
        private void DelButtonOperation()
        {
            DataSet ResultDataSet=null;

            //计划单(合订单)为空,还没有建立明细单时,不准删除
            if (FindControl(QueryConditionObjectCode).Text.Trim() == "")
            {
                MessageWindow.Show("当前无可操作的单据！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
                //已经审核的不能删除
                if (FindControl(CheckObjectCode).Text.Trim() != "" && FindControl(CheckObjectCode).Text.Trim() != "null")
                {
                    MessageWindow.Show("当前单据已审核,不能删除！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                else
                {
                    //如果QueryCondition为null(表示浏览条件不正常),说明没有查询状态下记录.
                    if (QueryCondition == null) return;

                    //提示是否删除
                    if (MessageWindow.Show("是否删除当前单据？", StaticVariable.MessageBoxTitle,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {

                        //调用服务端删除方法
                        if (DeleteOperation(ServerDelOperationObjectCode, ref ResultDataSet))
                        {
                            // After a delete the controls are reset and, if a query condition is
                            // still set, the record it now selects is loaded.
                            BillInputControlResume();
                            if (QueryCondition != null) BrowseOperation();
                        }
                        else
                            MessageWindow.Show(ResultDataSet.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    }
                }
        }

        /// <summary>
        /// Switches to edit state only for a loaded, unchecked bill; otherwise it shows an error
        /// and the state stays the same.
        /// </summary>
        private void UpdateButtonOperation()
        {
            //计划单(合订单)为空,还没有建立明细单时,不准修改.
            if (FindControl(QueryConditionObjectCode).Text.Trim() == "")
            {
                MessageWindow.Show("当前无可操作的单据！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
                //已经审核的不能修改
                if (FindControl(CheckObjectCode).Text.Trim() != "" && FindControl(CheckObjectCode).Text.Trim() != "null")
                {
                    MessageWindow.Show("当前单据已审核,不能修改！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                    //控制状态为修改
                    OperationState = 1;
        }

        /// <summary>
        /// Discards the current input by returning to browse state and resetting the controls. It
        /// then reloads the record from the server when a query condition exists.
        /// </summary>
        private void QuitButtonOperation()
        {
            //控制状态为初始状态
            OperationState = 2;

            //录入界面各控件重新获得数据装载
            BillInputControlResume();

            //浏览条件不为null(表示有过查询状态)
            if (QueryCondition != null) BrowseOperation();
        }

        /// <summary>
        /// Marks the bill as checked by sending the query condition plus the checker and the check
        /// date to the server. After success it updates the Checker, CheckerName and CheckDate
        /// controls directly instead of reloading the bill.
        /// </summary>
        private void CheckButtonOperation()
        {

            if (FindControl(QueryConditionObjectCode).Text.Trim() == "" || FindControl(QueryConditionObjectCode).Text == null)
            {
                MessageWindow.Show("当前无可操作的单据！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                DataSet ResultDataSet=null;

                //增加审核人和审核日期控件
                DataTable DT = QueryCondition.Copy();
                // The parameter table holds Name/Value rows. For example, a condition of one row
                // (PlanMainID, its value) becomes three rows, with Checker and CheckDate added.
                // The rows go into a copy, so QueryCondition itself does not change.
                DataRow DR = DT.NewRow();

                DR["Name"] = "Checker";
                DR["Value"] = StaticVariable.OperationUserCode;
                DT.Rows.Add(DR);
                DR = DT.NewRow();
                DR["Name"] = "CheckDate";

                //当前时间最好取服务器时间
                DR["Value"] = StaticVariable.NewDateTime.ToString();
                DT.Rows.Add(DR);

                // ToolStateData runs after the Checker control is filled, so only AbandonCheck is
                // left enabled.
                if (CheckOperation(ServerCheckOperationObjectCode, DT, ref ResultDataSet))
                {
                    //自动填录审核员及审核日期
                    FindControl(CheckObjectCode).Text = StaticVariable.OperationUserCode;
                    FindControl("CheckerName").Text = StaticVariable.OperationUserName;
                    FindControl("CheckDate").Text = StaticVariable.NewDateTime.ToString();
                    ToolStateData();
                }

                else
                    MessageWindow.Show(ResultDataSet.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears the check marks by sending an unmodified copy of the query condition to the
        /// abandon-check operation. After success it empties the Checker, CheckerName and CheckDate
        /// controls, and ToolStateData then enables only Check.
        /// </summary>
        private void AbandonCheckButtonOperation()
        {
            DataSet ResultDataSet=null;

            if (FindControl(QueryConditionObjectCode).Text.Trim() == "")
            {
                MessageWindow.Show("当前无可操作的单据！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                DataTable DT = QueryCondition.Copy();
                if (CheckOperation(ServerAbandonCheckOperationObjectCode, DT, ref ResultDataSet))
                {
                    //清审核员、审核日期
                    FindControl(CheckObjectCode).Text = "";
                    FindControl("CheckerName").Text = "";
                    FindControl("CheckDate").Text = "";
                    ToolStateData();
                }

                else
                    MessageWindow.Show(ResultDataSet.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);

                // The result is disposed whether the server call succeeded or not.
                if (ResultDataSet != null) ResultDataSet.Dispose();
            }
        }

        /// <summary>
        /// Each paging method loads a record only when the base paging call reports a move;
        /// otherwise the form stays on the current bill.
        /// </summary>
        private void HeadRowButtonOperation()
        {
            //定位到首行
            if (HeadPage()) BrowseOperation();
        }

        private void EndRowButtonOperation()
        {
            //定位到最后一行
            if (EndPage()) BrowseOperation();
        }

        /// <summary>
        /// When TopPage fails, for example because the current bill is already the first, HeadPage
        /// is tried and the first bill is loaded.
        /// </summary>
        private void TopRowButtonOperation()
        {
            //前移一行
            if (TopPage())
                BrowseOperation();
            else
                //若是第一行,定位到首行
                if (HeadPage()) BrowseOperation();
        }

        /// <summary>
        /// When DownPage fails, for example at the last bill, EndPage is tried and the last bill is
        /// loaded.
        /// </summary>
        private void DownRowButtonOperation()
        {
            //后移一行
            if (DownPage())
                BrowseOperation();
            else
                //若是末行，定位到最后一行
                if (EndPage()) BrowseOperation();
        }

        #endregion

        #region 得到BillIdCode
        /// <summary>
        /// 得到BillIdCode
        /// </summary>
        private void GetBillIdCodeOperation()//得到单据编码
        {
            // The company chosen in the CompanyID combo box scopes the new number, which the code
            // requests with BillIdNumberCode "2001".
            ZENLEREX.Win.UserControl.InputComboBox inputComb = (ZENLEREX.Win.UserControl.InputComboBox)FindControl("CompanyID");
            Control depControl = FindControl(this.BillCodeObjectCode);
            Control idControl = FindControl(this.BillIDObjectCode);

            // With no company selected, the method returns and the code and ID controls keep their
            // current text.
            if (inputComb.SelectedValue == null) return;

            string BillID = null;
            string BillCode = null;
            // On success BillCode goes into the PlanCode control and BillID into the PlanMainID
            // control, so the new bill already has the identifier that later operations query by.
            if (GetBillIdCode(inputComb.SelectedValue.ToString(), this.BillIdNumberCode, "", "", false, ref BillID, ref BillCode))
            {
                depControl.Text = BillCode;
                idControl.Text = BillID;
            }
        }

        #endregion

        /// <summary>
        /// Order matters: ToolState sets the buttons for the state first, and ToolStateData then
        /// narrows Check and AbandonCheck in browse state.
        /// </summary>
        private void Prj_YearPlanBill_OperationStateChange(object sender, EventArgs e)
        {
            ToolState();
            if (OperationState == 0)
                GetBillIdCodeOperation();//得到单据编码
            if (OperationState == 2)
                ToolStateData();
        }

        /// <summary>
        /// The lookup table is rebuilt on every click and maps each Tag to a case number in the
        /// switch below.
        /// </summary>
        private void toolBarBase_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            //哈希表：根据字符串返回标志
            Hashtable CommandHashtable = new Hashtable(26);
            {
                CommandHashtable.Add("AddButton", 0);
                CommandHashtable.Add("UpdateButton", 1);
                CommandHashtable.Add("QuitButton", 2);
                CommandHashtable.Add("SaveButton", 3);
                CommandHashtable.Add("DelButton", 4);
                CommandHashtable.Add("CheckButton", 5);
                CommandHashtable.Add("AbandonCheckButton", 6);
                CommandHashtable.Add("HeadRowButton", 7);
                CommandHashtable.Add("EndRowButton", 8);
                CommandHashtable.Add("TopRowButton", 9);
                CommandHashtable.Add("DownRowButton", 10);
                CommandHashtable.Add("SysHelpButton", 11);
                CommandHashtable.Add("ExitButton", 12);
            }
            // Separators have no Tag, so their clicks end here before any permission check.
            if (e.Button.Tag == null) return;

            //功能权限判断
            if (SecurityOperation(sender, e.Button.Tag.ToString()) == false) return;

            // A Tag not in the table gives null and is ignored.
            object Command = CommandHashtable[e.Button.Tag.ToString()];
            if (Command == null) return;

            switch ((int)Command)
            {
                case 0://新增
                    OperationState = 0;
                    break;
                case 1://修改
                    UpdateButtonOperation();
                    break;
                case 2://放弃
                    QuitButtonOperation();
                    break;
                case 3://保存
                    // The duplicate ProjectCode check runs before every toolbar save, and its
                    // result decides whether SaveButtonOperation runs.
                    IsOneProjectCode();//添加是否一致
                    if (this.bIsOne)
                        SaveButtonOperation();
                    break;
                case 4://删除
                    DelButtonOperation();
                    break;
                case 5://审核
                    CheckButtonOperation();
                    break;
                case 6://弃审
                    AbandonCheckButtonOperation();
                    break;
                case 7://首张
                    HeadRowButtonOperation();
                    break;
                case 8://末张
                    EndRowButtonOperation();
                    break;
                case 9://上张
                    TopRowButtonOperation();
                    break;
                case 10://下张
                    DownRowButtonOperation();
                    break;
                case 11://帮助
                    {
                        // Help is opened by sending an F1 keystroke to the active window; the
                        // form's own F1 key case does nothing itself.
                        System.Windows.Forms.SendKeys.Send("{F1}");
                    }
                    break;
                case 12://退出
                    this.Close();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Load sets the buttons for the starting state. It loads a record when the form opens in
        /// browse state or as a copy.
        /// </summary>
        private void Prj_YearPlanBill_Load(object sender, EventArgs e)
        {
            ToolState();

            if (OperationState == 2 || Copy == true)
            {
                BrowseOperation();//复制功能时也作相同的处理方法，将记录装载打到窗口中.
                // Copy is cleared only after BrowseOperation, because that method checks Copy to
                // decide whether to update the check buttons.
                Copy = false;
            }
        }

        /// <summary>
        /// Shortcut keys repeat the toolbar actions and work only while the matching button is
        /// enabled, so they follow the same state rules.
        /// </summary>
        private void Prj_YearPlanBill_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.F5:
                    // F5 and F3 repeat the toolbar's permission check. F6 needs none, because
                    // SecurityOperation allows SaveButton through its default case.
                    if (AddButton.Enabled)
                    {
                        //添加功能权限判断
                        if (SecurityOperation(sender, AddButton.Tag.ToString()) == false) return;

                        OperationState = 0;
                    }
                    break;
                case System.Windows.Forms.Keys.F3:
                    if (UpdateButton.Enabled)
                    {
                        //添加功能权限判断
                        if (SecurityOperation(sender, UpdateButton.Tag.ToString()) == false) return;
                        
                        UpdateButtonOperation();
                    }
                    break;
                case System.Windows.Forms.Keys.F6:
                    // As on the toolbar, F6 runs the duplicate ProjectCode check before saving.
                    if (SaveButton.Enabled)
                    {
                        IsOneProjectCode();

                        if (this.bIsOne)
                            SaveButtonOperation();
                    }
                    break;

                case System.Windows.Forms.Keys.PageDown:
                    // Paging keys act only while Ctrl is held, read from Control.ModifierKeys at
                    // the time of the key press.
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        if (DownRowButton.Enabled) DownRowButtonOperation();
                    break;
                case System.Windows.Forms.Keys.PageUp:
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        if (TopRowButton.Enabled) TopRowButtonOperation();
                    break;
                case System.Windows.Forms.Keys.Home:
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        if (HeadRowButton.Enabled) HeadRowButtonOperation();
                    break;
                case System.Windows.Forms.Keys.End:
                    if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
                        if (EndRowButton.Enabled) EndRowButtonOperation();
                    break;
                case System.Windows.Forms.Keys.F1:
                    break;
                default:
                    break;
            }
        }

        //功能权限判断
        private bool SecurityOperation(object sender,string KeyString)
        {
            // An empty key needs no permission. Add, Update and Delete need the edit right, Check
            // and AbandonCheck need the check right, and any other key is allowed.
            if (KeyString.Trim() == "") return true;

            string StrEdit = "Prj_YearPlanBill_Edit";
            string StrCheck = "Prj_YearPlanBill_Check";

			switch (KeyString)
			{
				case "AddButton":
					return CommonFunction.Security(StrEdit);
                
				case "UpdateButton":
                    return CommonFunction.Security(StrEdit);
                
				case "DelButton":
					return CommonFunction.Security(StrEdit);

                case "CheckButton":
                    return CommonFunction.Security(StrCheck);
                
				case "AbandonCheckButton":
					return CommonFunction.Security(StrCheck);

				default:
					return true;
			}
        }

        /// <summary>
        /// Detects duplicate ProjectCode values among the grid's data rows and records the result
        /// in bIsOne, showing an error when a duplicate is found.
        /// </summary>
        private void IsOneProjectCode()//判断项目类型是否一致
        {
            ZENLEREX.Win.UserControl.GridInput grd = (ZENLEREX.Win.UserControl.GridInput)FindControl(GridInputName);
            // Fixed header rows come first in the grid, so data rows run from Rows.Fixed up to
            // AvailabilityDataRows plus Rows.Fixed, exclusive.
            int Rows = grd.Rows.Fixed;
            int DataRows = grd.AvailabilityDataRows + grd.Rows.Fixed;

            string StrProjectCode = "";
            int iSameCount = 0;

            // Every row is compared with every row, itself included, so with n distinct codes
            // iSameCount equals n. For codes A, B, A the count is 2 + 1 + 2 = 5, which is more
            // than 3. Two rows with blank codes also count as a duplicate.
            for (int i = Rows; i < DataRows; i++)
            {
                StrProjectCode = grd[i, "ProjectCode"].ToString().Trim();

                for (int j = Rows; j < DataRows; j++)
                {
                    if (StrProjectCode == grd[j, "ProjectCode"].ToString().Trim())
                    { iSameCount++; }
                }
            }

            // Any count above the number of data rows means that at least one code appears twice,
            // so bIsOne becomes false and the save is blocked.
            if (iSameCount > (DataRows-Rows))
            {
                this.bIsOne = false;
                MessageWindow.Show("有重复的项目编码！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else
                this.bIsOne = true;
        }        
    }
}
