/*
 * Adds a count of the detail rows that matter: every row up to the last one holding non-blank
 * text. Null cells in those rows are set to empty strings.
 */
using System;
using C1.Win.C1FlexGrid;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 明细录入表格
	/// </summary>
	public class GridInput : C1FlexGrid
	{
		/// <summary>
		/// 有效数据行数: 到最后一个有内容的数据行为止 (新增行的单元格为 null); 这些行的空单元格取 ""
		/// </summary>
		public int AvailabilityDataRows
		{
			get
			{
				// Commits the cell being edited so its value is counted.
				this.FinishEditing();
				int rows = 0;
				for (int i = this.Rows.Fixed; i < this.Rows.Count; i++)
					foreach (Column column in this.Cols)
						if (this[i, column.Name] != null && this[i, column.Name].ToString().Trim() != "")
							rows = i - this.Rows.Fixed + 1;
				// Blank rows before the last filled one are kept and get "" in place of null, so
				// callers read text from them.
				for (int i = this.Rows.Fixed; i < this.Rows.Fixed + rows; i++)
					foreach (Column column in this.Cols)
						if (this[i, column.Name] == null)
							this[i, column.Name] = "";
				return rows;
			}
		}
	}
}
