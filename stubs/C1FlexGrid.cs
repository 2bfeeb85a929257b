// 替代品(stand-in): ComponentOne 的 C1FlexGrid 在此无法获得。
// 本类以 Mono 的 DataGridView 实现窗体与框架所调用的成员; 第 0 行是固定的标题行 (Rows.Fixed = 1),
// 数据行从 1 开始; 列没有固定列。
using System;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	public class C1FlexGrid : DataGridView
	{
		private RowCollection rows;
		private ColumnCollection cols;

		public C1FlexGrid()
		{
			rows = new RowCollection(this);
			cols = new ColumnCollection(this);
			this.AllowUserToAddRows = false;
		}

		public new RowCollection Rows { get { return rows; } }
		public ColumnCollection Cols { get { return cols; } }

		/// <summary>当前行, 没有当前单元格时为标题行 (删除行后 Mono 的当前位置可能超出, 取最后一行)</summary>
		public int Row { get { return Math.Min(this.CurrentCellAddress.Y, base.Rows.Count - 1) + rows.Fixed; } }
		public int Col { get { return this.CurrentCellAddress.X; } }

		public bool AllowEditing { get { return !this.ReadOnly; } set { this.ReadOnly = !value; } }
		public bool AllowAddNew
		{
			get { return this.AllowUserToAddRows; }
			set
			{
				//当前单元格在被去掉的新增行上时, Mono 的 DataGridView 之后不再显示新增行
				if (!value)
					this.CurrentCell = null;
				this.AllowUserToAddRows = value;
			}
		}

		public object this[int row, string col]
		{
			get { return base.Rows[row - rows.Fixed].Cells[col].Value; }
			set { base.Rows[row - rows.Fixed].Cells[col].Value = value; }
		}

		/// <summary>结束单元格编辑, 编辑中的值写入单元格</summary>
		public void FinishEditing()
		{
			this.EndEdit();
		}

		internal DataGridViewRowCollection GridRows { get { return base.Rows; } }
	}

	public class RowCollection
	{
		private C1FlexGrid grid;

		internal RowCollection(C1FlexGrid grid) { this.grid = grid; }

		public int Fixed { get { return 1; } }

		/// <summary>行数 (含固定行与新增行); 设置时原有数据行清除</summary>
		public int Count
		{
			get { return grid.GridRows.Count + Fixed; }
			set
			{
				// Clears all data rows first, unlike C1FlexGrid, where setting Rows.Count keeps
				// the existing rows and only adds or removes rows at the end.
				grid.GridRows.Clear();
				if (value > Fixed)
					grid.GridRows.Add(value - Fixed);
			}
		}

		public Row this[int index] { get { return new Row(grid, index); } }
	}

	public class Row
	{
		private C1FlexGrid grid;
		private int index;

		internal Row(C1FlexGrid grid, int index) { this.grid = grid; this.index = index; }

		public object this[string col]
		{
			get { return grid[index, col]; }
			set { grid[index, col] = value; }
		}
	}

	public class ColumnCollection
	{
		private C1FlexGrid grid;

		internal ColumnCollection(C1FlexGrid grid) { this.grid = grid; }

		public System.Collections.IEnumerator GetEnumerator()
		{
			foreach (DataGridViewColumn column in grid.Columns)
				yield return new Column(column);
		}

		/// <summary>在最后加一列</summary>
		public Column Add()
		{
			return new Column(grid.Columns[grid.Columns.Add(new DataGridViewTextBoxColumn())]);
		}

		/// <summary>没有该列时 (表格还没有列, 或没有当前单元格) 为一个没有名称的列</summary>
		public Column this[int index]
		{
			get { return new Column(index >= 0 && index < grid.Columns.Count ? grid.Columns[index] : null); }
		}

		/// <summary>没有该列时为 null</summary>
		public Column this[string name]
		{
			get { return grid.Columns.Contains(name) ? new Column(grid.Columns[name]) : null; }
		}
	}

	public class Column
	{
		private DataGridViewColumn column;

		internal Column(DataGridViewColumn column) { this.column = column; }

		public string Name { get { return column == null ? "" : column.Name; } set { column.Name = value; } }
		public string Caption { get { return column.HeaderText; } set { column.HeaderText = value; } }
	}
}
