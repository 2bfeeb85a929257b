/*
 * Replaces the standard message box with a fixed dialog whose height follows the message: the
 * label wraps at 336 pixels and the buttons sit below it.
 */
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
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.labelMessage = new Label();
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.AutoSize = true;
			this.labelMessage.MaximumSize = new Size(336, 0);
			this.labelMessage.Location = new Point(12, 16);
			this.labelMessage.Text = text;
			this.Controls.Add(this.labelMessage);
			// Buttons go 14 pixels below the label, or below 60 if the label ends higher; a label
			// ending at y 100 puts them at 114 and makes the client height 152.
			int top = Math.Max(this.labelMessage.Bottom, 60) + 14;
			this.ClientSize = new Size(360, top + 38);
			if (buttons == MessageBoxButtons.YesNo)
			{
				// YesNo gives two buttons with Yes as the Enter default; any other choice gives a
				// single OK button.
				this.AcceptButton = AddButton("是(&Y)", DialogResult.Yes, 186, top);
				AddButton("否(&N)", DialogResult.No, 270, top);
			}
			else
				this.AcceptButton = AddButton("确定", DialogResult.OK, 270, top);
		}

		private Button AddButton(string text, DialogResult result, int left, int top)
		{
			Button button = new Button();
			button.Text = text;
			button.DialogResult = result;
			button.SetBounds(left, top, 78, 26);
			this.Controls.Add(button);
			return button;
		}

		/// <summary>
		/// The window is disposed after the modal dialog closes, and the DialogResult of the
		/// pressed button is returned.
		/// </summary>
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			using (MessageWindow window = new MessageWindow(text, caption, buttons))
				return window.ShowDialog();
		}
	}
}
