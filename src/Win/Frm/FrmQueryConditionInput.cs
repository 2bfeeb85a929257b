/*
 * Base dialog for entering query conditions. Setting InputControlsStylesCode builds the input
 * controls and places the OK and Default buttons, and CreateQueryConditionString turns the entered
 * values into a Name/Value table plus a readable summary.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 查询条件录入窗体基类
	/// </summary>
	public class FrmQueryConditionInput : FrmBase
	{
		protected System.Windows.Forms.Button OkButton;
		protected System.Windows.Forms.Button DefaultButton;
		private string inputControlsStylesCode;

		public FrmQueryConditionInput()
		{
			this.Text = "查询条件";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.OkButton = new Button();
			this.OkButton.Text = "确定";
			this.DefaultButton = new Button();
			this.DefaultButton.Text = "默认";
		}

		/// <summary>录入样式代码: 生成查询条件录入控件, 按钮放在窗口右下角</summary>
		public string InputControlsStylesCode
		{
			get { return inputControlsStylesCode; }
			set
			{
				inputControlsStylesCode = value;
				// Columns and button positions come from the client size at this moment, so the
				// form should be sized before the code is set.
				CreateInputControls(GetStyles(value), this, 12);
				this.OkButton.SetBounds(this.ClientSize.Width - 170, this.ClientSize.Height - 36, 75, 26);
				this.DefaultButton.SetBounds(this.ClientSize.Width - 88, this.ClientSize.Height - 36, 75, 26);
			}
		}

		/// <summary>查询条件 (Name/Value), 按确定后才有</summary>
		public DataTable QueryCondition { get; set; }
		/// <summary>显示在列表窗口条件栏中的查询条件</summary>
		public string TitleCondition { get; set; }

		/// <summary>
		/// 由录入控件生成查询条件; 必录项为空时返回 false
		/// </summary>
		protected bool CreateQueryConditionString()
		{
			if (!CheckRequired())
				return false;
			QueryCondition = CommonFunction.ConditionTable();
			TitleCondition = "";
			foreach (DataRow style in InputStyles)
			{
				Control input = FindControl(style["Name"].ToString());
				// Each style row adds a condition row even when its value is empty. Only non-empty
				// values reach TitleCondition, and they are shown with the control's text, so a
				// combo shows its display text rather than its value.
				QueryCondition.Rows.Add(input.Name, InputValue(input));
				if (InputValue(input) != "")
					TitleCondition += style["Caption"] + "=" + input.Text + "  ";
			}
			return true;
		}
	}
}
