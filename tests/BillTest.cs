/*
 * A test base that drives the real bill form. Each test starts from a deleted database file, opens
 * the form through Program.Start, and acts through toolbar clicks, header entry and cell editing.
 * A Windows Forms timer answers modal message boxes in queued order and records their text, so
 * answers must be queued before the action that shows the box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Client.Chhs;
using ZENLEREX.Win.UserControl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PTMS.Tests
{
	/// <summary>
	/// 测试基类：每个测试用新建的数据库，经 Program.Start 打开单据窗口；
	/// 提示窗口由定时器按队列中的按钮文字（默认OK）应答，并记下提示内容
	/// </summary>
	public class BillTest : IDisposable
	{
		protected Chhs_LiquidProductBill frm;
		protected List<string> messages = new List<string>();
		protected Queue<string> answers = new Queue<string>();
		private Timer timer = new Timer();

		public BillTest()
		{
			// Deleting a missing file does not throw.
			File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PTMS.db3"));
			this.timer.Interval = 50;
			// A forms timer still ticks inside the modal loop of MessageBox.Show, which lets it
			// answer boxes raised during a click.
			this.timer.Tick += new EventHandler(this.timer_Tick);
			this.timer.Start();
		}

		public void Dispose()
		{
			this.timer.Stop();
			if (this.frm != null) this.frm.Dispose();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			foreach (Form f in Application.OpenForms)
				if (f.Modal && f.GetType().Name == "MessageBoxForm")
				{
					// The box text is read from a non-public field by reflection; each dequeued
					// answer (OK when none is queued) clicks the button with that text, and only
					// one box is handled per tick.
					this.messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
					string sAnswer = this.answers.Count > 0 ? this.answers.Dequeue() : "OK";
					foreach (Control c in f.Controls)
						if (c.Text == sAnswer) ((Button)c).PerformClick();
					return;
				}
		}

		protected Chhs_LiquidProductBill Open(params string[] args)
		{
			this.frm = Program.Start(args);
			if (this.frm != null) this.frm.Show();
			// Lets Load and the first layout run before the test acts.
			Application.DoEvents();
			return this.frm;
		}

		protected ToolBarButton Button(string sTag)
		{
			foreach (Control c in this.frm.Controls)
				if (c is ToolBar)
					foreach (ToolBarButton b in ((ToolBar)c).Buttons)
						if (sTag.Equals(b.Tag)) return b;
			return null;
		}

		/// <summary>
		/// 点击工具栏按钮，同点击时一样引发ButtonClick
		/// </summary>
		protected void Click(string sTag)
		{
			ToolBarButton b = this.Button(sTag);
			if (b.Enabled && b.Visible)
				typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(b.Parent, new object[] { new ToolBarButtonClickEventArgs(b) });
			this.Wait();
		}

		/// <summary>
		/// 处理消息（含SendKeys发送的按键）
		/// </summary>
		protected void Wait()
		{
			for (int i = 0; i < 10; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		protected string LastMessage
		{
			get { return this.messages[this.messages.Count - 1]; }
		}

		protected GridInput Grid
		{
			get { return (GridInput)this.frm.FindControl(this.frm.GridInputName); }
		}

		protected string Field(string sName)
		{
			return this.frm.FindControl(sName).Text;
		}

		/// <summary>
		/// 在表头录入框中录入后离开
		/// </summary>
		protected void Enter(string sName, string sText)
		{
			Control c = this.frm.FindControl(sName);
			// Focusing the box's second child and then moving focus to the grid makes the box see
			// a leave after the text change.
			c.Controls[1].Focus();
			c.Text = sText;
			this.Grid.Focus();
			Application.DoEvents();
		}

		/// <summary>
		/// 在表格单元格中录入并结束编辑；该列不可编辑时返回false
		/// </summary>
		protected bool Type(int iRow, string sCol, string sText)
		{
			this.Grid.Select(iRow, this.Grid.Cols[sCol].Index);
			// BeginEdit returns false for a column that cannot be edited, so nothing is typed.
			if (!this.Grid.BeginEdit(true)) return false;
			this.Grid.EditingControl.Text = sText;
			// EndEdit runs the column's lookup through OnCellEndEdit.
			this.Grid.EndEdit();
			Application.DoEvents();
			return true;
		}

		protected string Cell(int iRow, string sCol)
		{
			// Null cells read as empty text here, and as 0 in Number.
			return Convert.ToString(this.Grid[iRow, sCol]);
		}

		protected decimal Number(int iRow, string sCol)
		{
			return Convert.ToDecimal(this.Grid[iRow, sCol]);
		}

		/// <summary>
		/// 新增并保存一张单据：仓库02（不管货区），物料M003，数量10
		/// </summary>
		protected string SaveNewBill()
		{
			this.Enter("WareHouseCode", "02");
			this.Type(1, "MaterialCode", "M003");
			this.Type(1, "FactInQuantity", "10");
			// Yes answers any confirmation the save asks.
			this.answers.Enqueue("Yes");
			this.Click("SaveButton");
			return this.Field("InOutMainID");
		}
	}
}
