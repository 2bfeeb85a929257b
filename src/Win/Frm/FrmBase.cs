/*
 * Base form that builds labelled inputs from rows of an embedded Styles.xml, then reads, clears
 * and checks them, and answers F1 or the toolbar help button with a list of the toolbar buttons.
 * CreateInputControls stores the style rows in InputStyles; InputControlResume and CheckRequired
 * later find each control through the row's Name column.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 窗体基类: 按录入样式生成录入控件, 帮助
	/// </summary>
	public class FrmBase : Form
	{
		/// <summary>当前窗口的录入样式 (样式文件 Styles.xml 中的行)</summary>
		protected DataRow[] InputStyles = new DataRow[0];

		public FrmBase()
		{
			// Lets OnKeyDown see F1 and P before the focused control does.
			this.KeyPreview = true;
		}

		/// <summary>
		/// 读取样式文件中某个窗口的录入样式
		/// </summary>
		protected static DataRow[] GetStyles(string StylesCode)
		{
			DataSet styles = new DataSet();
			styles.ReadXml(typeof(FrmBase).Assembly.GetManifestResourceStream("Styles.xml"));
			// An unknown code gives an empty array.
			return styles.Tables[0].Select("Code = '" + StylesCode + "'");
		}

		/// <summary>
		/// 按样式在容器中生成带标签的文本框、下拉框, 每行按窗口宽度排列, 返回录入控件下方的位置
		/// </summary>
		protected int CreateInputControls(DataRow[] Styles, Control Container, int Top)
		{
			InputStyles = Styles;
			// Columns are 250 pixels wide: a 760-pixel client gives 3, and anything under 500
			// gives 1.
			int columns = Math.Max(1, this.ClientSize.Width / 250), i = 0;
			foreach (DataRow style in Styles)
			{
				string type = style["Type"].ToString();
				if (type != "text" && type != "combo")
					continue;
				// With 3 columns the fifth control (i = 4) goes to column 1, row 1: left 260, top
				// Top + 28.
				int left = 10 + i % columns * 250, top = Top + i / columns * 28;
				Label label = new Label();
				label.Text = style["Caption"] + "：";
				label.SetBounds(left, top + 3, 80, 20);
				Control input = type == "combo" ? new InputComboBox() : (Control)new TextBox();
				input.Name = style["Name"].ToString();
				input.SetBounds(left + 80, top, 150, 22);
				Container.Controls.Add(label);
				Container.Controls.Add(input);
				//下拉框加入窗口后才能绑定数据
				DataSet ResultDataSet = null;
				// A combo's Source names a server operation whose first result table fills the
				// list; if the call fails, the combo stays unbound.
				if (type == "combo" && CommonFunction.ServerOperation(style["Source"].ToString(), new DataSet(), ref ResultDataSet))
					((InputComboBox)input).BindData(ResultDataSet.Tables[0]);
				i++;
			}
			// Rounds up to whole rows: 4 controls in 3 columns take 2 rows, giving Top + 56.
			return Top + (i + columns - 1) / columns * 28;
		}

		public Control FindControl(string Name)
		{
			Control[] found = this.Controls.Find(Name, true);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// 录入控件的值: 下拉框为选中的值
		/// </summary>
		protected static string InputValue(Control Input)
		{
			if (Input is ComboBox)
				return ((ComboBox)Input).SelectedValue == null ? "" : ((ComboBox)Input).SelectedValue.ToString();
			return Input.Text.Trim();
		}

		/// <summary>
		/// 清空录入控件与明细表格
		/// </summary>
		protected void InputControlResume()
		{
			foreach (DataRow style in InputStyles)
			{
				Control input = FindControl(style["Name"].ToString());
				if (input is ComboBox)
					((ComboBox)input).SelectedIndex = -1;
				else if (input is GridInput)
					((GridInput)input).Rows.Count = ((GridInput)input).Rows.Fixed;
				else if (input != null)
					input.Text = "";
			}
		}

		/// <summary>
		/// 必录项 (包括明细表格的必录列) 为空时提示并返回 false
		/// </summary>
		protected bool CheckRequired()
		{
			GridInput grid = null;
			foreach (DataRow style in InputStyles)
			{
				string name = style["Name"].ToString();
				if (style["Type"].ToString() == "grid")
					grid = (GridInput)FindControl(name);
				if (style["Required"].ToString() != "true")
					continue;
				bool empty = false;
				if (style["Type"].ToString() == "column")
				{
					// A column row is checked in the last grid row seen before it in InputStyles,
					// over AvailabilityDataRows rows after the fixed ones.
					int rows = grid.Rows.Fixed + grid.AvailabilityDataRows;
					for (int i = grid.Rows.Fixed; i < rows; i++)
						empty = empty || grid[i, name].ToString().Trim() == "";
				}
				else
					empty = InputValue(FindControl(name)) == "";
				if (empty)
				{
					MessageWindow.Show(style["Caption"] + "不能为空！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			return true;
		}

		protected ToolBar CreateToolBar(ImageList Images)
		{
			ToolBar bar = new ToolBar();
			bar.Appearance = ToolBarAppearance.Flat;
			bar.ImageList = Images;
			bar.ShowToolTips = true;
			bar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			this.Controls.Add(bar);
			return bar;
		}

		//Mono 的 SendKeys 把帮助按钮发出的 {F1} 发成 P 键: 帮助按钮按下后到达的 P 键当作 F1
		private bool helpButtonClicked;

		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Set only when the clicked button is tagged SysHelpButton; any other click clears it.
			helpButtonClicked = "SysHelpButton".Equals(e.Button.Tag);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1 || (helpButtonClicked && e.KeyCode == Keys.P))
			{
				// A P taken as help is swallowed so it isn't typed into the focused control, and
				// clearing the flag lets later P presses type normally.
				e.SuppressKeyPress = e.KeyCode == Keys.P;
				helpButtonClicked = false;
				this.OnHelpRequested(new HelpEventArgs(Control.MousePosition));
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// 帮助: 列出工具栏各按钮的说明 (代替帮助系统)
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			string help = this.Text;
			foreach (Control control in this.Controls)
				if (control is ToolBar)
					foreach (ToolBarButton button in ((ToolBar)control).Buttons)
						if (button.Style != ToolBarButtonStyle.Separator)
							help += "\n" + button.Text + "：" + (button.ToolTipText == "" ? button.Text : button.ToolTipText);
			MessageWindow.Show(help, "帮助", MessageBoxButtons.OK, MessageBoxIcon.Information);
			hevent.Handled = true;
		}
	}
}
