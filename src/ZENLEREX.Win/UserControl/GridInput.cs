/*
 * An editable detail grid. Columns and their lookup SQL come from style rows through AddColumn,
 * and FillData loads rows while keeping one trailing empty row. Ending a cell edit runs that
 * column's lookup, writes the result into matching columns of the same row, records each written
 * value per row in InputColumn.ValidityValue, and then raises RowChange. Those records are keyed
 * by row number, so row inserts and removals shift them to keep them with their rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Win.UserControl
{
	/// <summary>
	/// 单据录入表格：列来自录入样式；单元格录入后按该列的校验语句带出本行数据，末尾总留一空行
	/// </summary>
	public class GridInput : C1FlexGrid
	{
		#region 事件定义
		public delegate void RowChangeEventHandler(object sender, RowChangeEventArgs e);

		public class RowChangeEventArgs : EventArgs
		{
			/// <summary>
			/// Row is the grid row number: the data row index plus the fixed rows.
			/// </summary>
			private int iRow;
			private string sColumnName;

			public RowChangeEventArgs(int iRow, string sColumnName)
			{
				this.iRow = iRow;
				this.sColumnName = sColumnName;
			}

			public int Row
			{
				get { return this.iRow; }
			}

			public string ColumnName
			{
				get { return this.sColumnName; }
			}
		}

		public event RowChangeEventHandler RowChange;
		#endregion

		/// <summary>
		/// 录入列：校验语句及各行校验通过的值（键"{行}"，无则"Empty"）
		/// </summary>
		public class InputColumn
		{
			/// <summary>
			/// Empty text means no lookup runs when the column is edited.
			/// </summary>
			public string LookupSql;
			/// <summary>
			/// Keyed by "{row}"; null lookup results are stored as the text Empty, so a missing key
			/// means that row has no lookup result recorded.
			/// </summary>
			public Hashtable ValidityValue = new Hashtable();
		}

		#region 变量
		/// <summary>
		/// Keyed by column name; every column added by AddColumn gets an entry, and OnCellEndEdit
		/// expects one for the edited column.
		/// </summary>
		public Dictionary<string, InputColumn> Colmns = new Dictionary<string, InputColumn>();
		private MenuItem InsertMenuItem;
		#endregion

		public GridInput()
		{
			this.InsertMenuItem = new MenuItem("插入行", new EventHandler(this.InsertMenuItem_Click));
			this.ContextMenu = new ContextMenu(new MenuItem[] { this.InsertMenuItem });
		}

		#region 属性
		/// <summary>
		/// 有录入内容的数据行数（这些行都在上部）
		/// </summary>
		public int AvailabilityDataRows
		{
			get
			{
				// Counts back from the end past blank rows, so only trailing blanks are excluded;
				// a blank row between filled rows is still counted.
				int iCount = ((DataGridView)this).Rows.Count;
				while (iCount > 0 && this.IsBlankRow(iCount)) iCount--;
				return iCount;
			}
		}

		public bool ShowFixedRowInput
		{
			get { return this.RowHeadersVisible; }
			set { this.RowHeadersVisible = value; }
		}

		public bool ShowInsert
		{
			get { return this.InsertMenuItem.Visible; }
			set { this.InsertMenuItem.Visible = value; }
		}

		public bool ShowDelete
		{
			get { return this.AllowUserToDeleteRows; }
			set { this.AllowUserToDeleteRows = value; }
		}
		#endregion

		/// <summary>
		/// 按录入样式加一列
		/// </summary>
		public void AddColumn(DataRow drStyle)
		{
			Column col = new Column();
			col.Name = drStyle["ObjectCode"].ToString();
			col.HeaderText = drStyle["Caption"].ToString();
			// Only the exact text True shows the column; any other value, including an empty one,
			// hides it.
			col.Visible = drStyle["IsVisible"].ToString() == "True";
			this.Columns.Add(col);
			InputColumn ic = new InputColumn();
			ic.LookupSql = drStyle["LookupSql"].ToString();
			this.Colmns[col.Name] = ic;
		}

		/// <summary>
		/// 以数据表填充表格，null时清空；末尾留一空行
		/// </summary>
		public void FillData(DataTable dt)
		{
			DataGridViewRowCollection rows = ((DataGridView)this).Rows;
			rows.Clear();
			// Recorded lookup values are dropped after the rows are cleared, so none survive from
			// the previous data.
			foreach (InputColumn ic in this.Colmns.Values) ic.ValidityValue.Clear();
			if (dt != null)
				foreach (DataRow dr in dt.Rows)
				{
					// The DataGridView row index plus the fixed rows gives the row number used by
					// the indexer.
					int iRow = rows.Add() + this.Rows.Fixed;
					// Only columns present in the table with non-null values are copied; the rest
					// stay null.
					foreach (DataGridViewColumn col in this.Columns)
						if (dt.Columns.Contains(col.Name) && !(dr[col.Name] is DBNull))
							this[iRow, col.Name] = dr[col.Name];
				}
			// Appends the trailing empty row, even when the input is null.
			rows.Add();
		}

		private bool IsBlankRow(int iRow)
		{
			foreach (DataGridViewColumn col in this.Columns)
				if (this[iRow, col.Name] != null) return false;
			return true;
		}

		protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
		{
			base.OnCellEndEdit(e);
			int iRow = e.RowIndex + this.Rows.Fixed;
			string sName = this.Columns[e.ColumnIndex].Name;
			if (this.Colmns[sName].LookupSql != "")
			{
				object oValue = this[iRow, sName];
				// Parameter values are resolved by MyInputText.FieldValue from this grid, the
				// parameter name and the edited value.
				DataTable dt = DataBase.Query(this.Colmns[sName].LookupSql, name => MyInputText.FieldValue(this, name, oValue));
				foreach (DataColumn dc in dt.Columns)
				{
					// Result columns that are not grid columns are ignored.
					if (!this.Colmns.ContainsKey(dc.ColumnName)) continue;
					// The first result row wins; a null edited value, an empty result or DBNull
					// gives null. For example, an unknown material code blanks the looked-up name
					// and records Empty.
					object o = oValue != null && dt.Rows.Count > 0 && !(dt.Rows[0][dc] is DBNull) ? dt.Rows[0][dc] : null;
					this[iRow, dc.ColumnName] = o;
					this.Colmns[dc.ColumnName].ValidityValue["{" + iRow + "}"] = o ?? "Empty";
				}
			}
			// Raised after the lookup, so handlers see the filled row.
			if (this.RowChange != null) this.RowChange(this, new RowChangeEventArgs(iRow, sName));
			// A new empty row is added once the last row gets content, which keeps one blank row
			// at the end.
			if (!this.IsBlankRow(((DataGridView)this).Rows.Count)) ((DataGridView)this).Rows.Add();
		}

		/// <summary>
		/// 插入或删除行后，各列校验通过的值随行移动
		/// </summary>
		protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
		{
			base.OnRowsAdded(e);
			this.MoveValidityValue(e.RowIndex + this.Rows.Fixed, e.RowCount);
		}

		protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
		{
			base.OnRowsRemoved(e);
			this.MoveValidityValue(e.RowIndex + this.Rows.Fixed, -e.RowCount);
		}

		/// <summary>
		/// iFrom行起的校验值移动iCount行（负数为上移，被删行的值丢弃）
		/// </summary>
		private void MoveValidityValue(int iFrom, int iCount)
		{
			foreach (InputColumn ic in this.Colmns.Values)
			{
				Hashtable ht = (Hashtable)ic.ValidityValue.Clone();
				ic.ValidityValue.Clear();
				foreach (DictionaryEntry de in ht)
				{
					int iRow = int.Parse(de.Key.ToString().Trim('{', '}'));
					// Worked case: removing one row at 2 passes iFrom 2 and iCount -1, so {1}
					// stays, {2} is dropped and {3} becomes {2}. Inserting one row at 1 passes +1,
					// so iFrom - iCount is 0 and every key from {1} moves down one.
					if (iRow < iFrom)
						ic.ValidityValue[de.Key] = de.Value;
					else if (iRow >= iFrom - iCount)
						ic.ValidityValue["{" + (iRow + iCount) + "}"] = de.Value;
				}
			}
		}

		private void InsertMenuItem_Click(object sender, EventArgs e)
		{
			// Inserts one row above the current one; OnRowsAdded then shifts the recorded values
			// down.
			if (!this.ReadOnly && this.CurrentCell != null)
				((DataGridView)this).Rows.Insert(this.CurrentCell.RowIndex, 1);
		}
	}
}
