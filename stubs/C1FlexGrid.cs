// 替代件（stand-in）：ComponentOne C1FlexGrid 无任何注册源提供，此处以
// System.Windows.Forms.DataGridView 为底做一个可录入的简易替代，只含本项目调用的成员。
// 固定行即列标题行，固定列即行标题列：数据行自 Rows.Fixed(1) 起，第0列为固定列。
using System;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
	public delegate void RangeEventHandler(object sender, RangeEventArgs e);

	/// <summary>
	/// This class is empty here, while C1FlexGrid's RangeEventArgs carries the old and new ranges.
	/// </summary>
	public class RangeEventArgs : EventArgs
	{
	}

	public class C1FlexGrid : DataGridView
	{
		#region 变量
		private RowCollection rows = new RowCollection();
		private ColumnCollection cols;
		#endregion

		public event RangeEventHandler AfterRowColChange;

		public C1FlexGrid()
		{
			this.cols = new ColumnCollection(this);
			this.AllowUserToAddRows = false;
		}

		#region 属性
		public new RowCollection Rows
		{
			get { return this.rows; }
		}

		public ColumnCollection Cols
		{
			get { return this.cols; }
		}

		public int Row
		{
			get { return this.CurrentCell == null ? -1 : this.CurrentCell.RowIndex + this.rows.Fixed; }
		}

		public int Col
		{
			get { return this.CurrentCell == null ? -1 : this.CurrentCell.ColumnIndex + 1; }
		}

		/// <summary>
		/// 单元格值，空单元格读出null
		/// </summary>
		public object this[int row, string colName]
		{
			get
			{
				object o = base.Rows[row - this.rows.Fixed].Cells[colName].Value;
				return (o is DBNull || "".Equals(o)) ? null : o;
			}
			set { base.Rows[row - this.rows.Fixed].Cells[colName].Value = value; }
		}
		#endregion

		public void Select(int row, int col)
		{
			this.CurrentCell = base.Rows[row - this.rows.Fixed].Cells[col - 1];
		}

		protected override void OnCurrentCellChanged(EventArgs e)
		{
			base.OnCurrentCellChanged(e);
			if (this.AfterRowColChange != null)
				this.AfterRowColChange(this, new RangeEventArgs());
		}

		protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
		{
			e.Cancel = !this.cols[e.ColumnIndex + 1].AllowEditing;
			base.OnCellBeginEdit(e);
		}
	}

	public class RowCollection
	{
		public int Fixed
		{
			// This is always 1 here, while in C1FlexGrid the number of fixed rows can be set.
			get { return 1; }
		}
	}

	public class ColumnCollection
	{
		private DataGridView grid;

		public ColumnCollection(DataGridView grid)
		{
			this.grid = grid;
		}

		public Column this[int index]
		{
			get { return (Column)this.grid.Columns[index - 1]; }
		}

		public Column this[string name]
		{
			get { return (Column)this.grid.Columns[name]; }
		}
	}

	public class Column : DataGridViewTextBoxColumn
	{
		private bool bAllowEditing = true;

		public bool AllowEditing
		{
			get { return this.bAllowEditing; }
			set { this.bAllowEditing = value; }
		}

		/// <summary>
		/// 含固定列的列序号
		/// </summary>
		public new int Index
		{
			get { return base.Index + 1; }
		}
	}
}
