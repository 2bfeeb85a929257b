using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 系统提示窗口
	/// </summary>
	public class MessageWindow : Form
	{
		private Label labelMessage;

		private MessageWindow(string text, string caption, MessageBoxButtons buttons)
		{
			this.Text = caption;
			this.ClientSize = new Size(360, 150);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.labelMessage = new Label();
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Text = text;
			this.labelMessage.SetBounds(12, 12, 336, 90);
			this.Controls.Add(this.labelMessage);
			int left = 270;
			if (buttons == MessageBoxButtons.YesNo)
			{
				AddButton("否(&N)", DialogResult.No, left);
				left -= 84;
				this.AcceptButton = AddButton("是(&Y)", DialogResult.Yes, left);
			}
			else
				this.AcceptButton = AddButton("确定", DialogResult.OK, left);
		}

		private Button AddButton(string text, DialogResult result, int left)
		{
			Button button = new Button();
			button.Text = text;
			button.DialogResult = result;
			button.SetBounds(left, 112, 78, 26);
			this.Controls.Add(button);
			return button;
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			using (MessageWindow window = new MessageWindow(text, caption, buttons))
				return window.ShowDialog();
		}
	}
}
