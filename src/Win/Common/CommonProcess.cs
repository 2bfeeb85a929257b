/*
 * Shows a value as text on the first control with a given name anywhere inside a container, nested
 * controls included; null shows as empty text.
 */
using System;
using System.Windows.Forms;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 公共处理
	/// </summary>
	public class CommonProcess
	{
		/// <summary>
		/// 把数据显示到容器中指定名称的控件上
		/// </summary>
		public void BrowseRowData(Control Container, string ControlName, object Value)
		{
			Control[] found = Container.Controls.Find(ControlName, true);
			if (found.Length > 0)
				found[0].Text = Value == null ? "" : Value.ToString();
		}
	}
}
