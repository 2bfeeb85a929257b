/*
 * A drop-down-list combo box bound to a table whose first column supplies the values and whose
 * second supplies the displayed text, starting with nothing selected.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 录入下拉框: 第一列为值, 第二列为显示内容
	/// </summary>
	public class InputComboBox : ComboBox
	{
		public InputComboBox()
		{
			this.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public void BindData(DataTable Table)
		{
			this.ValueMember = Table.Columns[0].ColumnName;
			this.DisplayMember = Table.Columns[1].ColumnName;
			this.DataSource = Table;
			this.SelectedIndex = -1;
		}
	}
}
