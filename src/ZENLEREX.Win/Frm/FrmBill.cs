/*
 * A base bill form whose input layout comes from style rows. The InputTextStylesCode setter builds
 * the header input boxes and the detail grid, and it must run before OperationState, GetBillData
 * or the clear and browse methods touch them. Data leaves as a DataSet from GetBillData and comes
 * back through BillBrowseData; database work runs by operation code through DataBase.Operation.
 * QueryCondition holds the key of the current bill and links saving, deleting, querying and
 * paging, each of which reads it or moves it to another key. Grid and input events are raised
 * again as form events, so derived forms can react to them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Win.Frm
{
	/// <summary>
	/// 单据窗体：工具栏、按录入样式建立的表头录入框和录入表格，单据的增删改查、审核与翻页
	/// </summary>
	public class FrmBill : Form
	{
		#region 引用类型
		protected ImageList imageListBase;
		protected ToolBar toolBarBase;
		private GridInput gridInput;
		/// <summary>
		/// Header inputs in style order; clearing, browsing, GetBillData and read-only switching
		/// all walk this list.
		/// </summary>
		private List<MyInputText> inputTexts = new List<MyInputText>();
		#endregion

		#region 变量
		private string sInputTextStylesCode;
		private string sHeadTableName;
		private int iOperationState = 0;		//0新增,1修改,2浏览
		#endregion

		#region 事件定义
		public event GridInput.RowChangeEventHandler InputGridCellEditChange;
		public event RangeEventHandler InputGridAfterRowColChange;
		public event EventHandler InputTextTextChangedLeave;
		public event EventHandler OperationStateChange;
		#endregion

		public FrmBill()
		{
			this.imageListBase = new ImageList();
			this.toolBarBase = new ToolBar();
			this.toolBarBase.ImageList = this.imageListBase;
			this.toolBarBase.ShowToolTips = true;
			// KeyPreview lets OnKeyDown see F1 even when a child control has focus.
			this.KeyPreview = true;
			this.Controls.Add(this.toolBarBase);
		}

		#region 属性定义
		public string BillCodeObjectCode { get; set; }
		public string BillIdNumberCode { get; set; }
		public string BillIDObjectCode { get; set; }
		public string CheckObjectCode { get; set; }
		public string GetKyYearPeriodDateObjectCode { get; set; }
		public string QueryConditionObjectCode { get; set; }
		public string ServerAbandonCheckOperationObjectCode { get; set; }
		public string ServerCheckOperationObjectCode { get; set; }
		public string ServerDelOperationObjectCode { get; set; }
		public string ServerInsertOperationObjectCode { get; set; }
		public string ServerQueryOperationObjectCode { get; set; }
		public string ServerUpdateOperationObjectCode { get; set; }
		/// <summary>
		/// When true, browsing fills the form as a new copy: the key and code inputs are left alone
		/// and the Check* inputs are cleared.
		/// </summary>
		public bool Copy { get; set; }

		/// <summary>
		/// 当前单据的查询条件（Name, Value），无当前单据时为null
		/// </summary>
		public DataTable QueryCondition { get; set; }

		public string GridInputName
		{
			get { return this.gridInput.Name; }
		}

		/// <summary>
		/// 录入样式编号：按样式建立表头录入框（首个样式的表）和录入表格（其余样式）
		/// </summary>
		public string InputTextStylesCode
		{
			get { return this.sInputTextStylesCode; }
			set
			{
				this.sInputTextStylesCode = value;
				// Rows come sorted by Sort and the first row's table becomes the header table, so
				// at least one style row is required.
				DataTable dt = DataBase.Query("SELECT * FROM InputTextStyles WHERE InputTextStylesCode=@Value ORDER BY Sort", name => value);
				this.sHeadTableName = dt.Rows[0]["TableName"].ToString();
				FlowLayoutPanel panelInput = new FlowLayoutPanel();
				panelInput.Dock = DockStyle.Top;
				panelInput.AutoSize = true;
				this.gridInput = new GridInput();
				this.gridInput.Dock = DockStyle.Fill;
				foreach (DataRow dr in dt.Rows)
				{
					// Rows of other tables become grid columns, and the grid is named after such a
					// table (the last one seen if there are several).
					if (dr["TableName"].ToString() != this.sHeadTableName)
					{
						this.gridInput.Name = dr["TableName"].ToString();
						this.gridInput.AddColumn(dr);
						continue;
					}
					MyInputText mit = new MyInputText(dr);
					// These forwarders keep the boxes and the grid private while letting form
					// subscribers hear their events; nothing is raised when no one subscribes.
					mit.TextChangedLeave += (sender, e) => { if (this.InputTextTextChangedLeave != null) this.InputTextTextChangedLeave(sender, e); };
					panelInput.Controls.Add(mit);
					this.inputTexts.Add(mit);
				}
				// Starts the grid with only its trailing empty row.
				this.gridInput.FillData(null);
				this.gridInput.RowChange += (sender, e) => { if (this.InputGridCellEditChange != null) this.InputGridCellEditChange(sender, e); };
				this.gridInput.AfterRowColChange += (sender, e) => { if (this.InputGridAfterRowColChange != null) this.InputGridAfterRowColChange(sender, e); };
				this.Controls.Add(panelInput);
				this.Controls.Add(this.gridInput);
				// WinForms docks from the back of the z-order forward: the toolbar at the back
				// takes the top edge first, the panel goes below it, and the fill-docked grid in
				// front gets only the space left.
				this.gridInput.BringToFront();
				this.toolBarBase.SendToBack();
			}
		}

		/// <summary>
		/// 操作状态：0新增（清空录入），1修改，2浏览（只读）
		/// </summary>
		public int OperationState
		{
			get { return this.iOperationState; }
			set
			{
				this.iOperationState = value;
				// Only new mode clears the inputs; switching between edit and browse keeps what is
				// shown.
				if (value == 0) this.BillInputControlResume();
				// Inputs are read-only only in browse mode (2); edit (1) and new (0) both allow
				// input.
				foreach (MyInputText mit in this.inputTexts) mit.ReadOnly = value == 2;
				this.gridInput.ReadOnly = value == 2;
				// The change event fires on every set, even when the value is unchanged.
				if (this.OperationStateChange != null) this.OperationStateChange(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// 单据数据：表头一行和录入表格的数据行，各表以样式的表名命名，明细行带单据主键
		/// </summary>
		public DataSet GetBillData
		{
			get
			{
				DataSet ds = new DataSet();
				// Header columns are created untyped (string) from the input names, and inputs
				// that are blank after trimming stay DBNull rather than empty text.
				DataTable dtHead = ds.Tables.Add(this.sHeadTableName);
				DataRow drHead = dtHead.NewRow();
				foreach (MyInputText mit in this.inputTexts)
				{
					dtHead.Columns.Add(mit.Name);
					if (mit.Text.Trim() != "") drHead[mit.Name] = mit.Text.Trim();
				}
				dtHead.Rows.Add(drHead);
				DataTable dtDetail = ds.Tables.Add(this.GridInputName);
				foreach (DataGridViewColumn col in this.gridInput.Columns) dtDetail.Columns.Add(col.Name, typeof(object));
				// Every detail row carries the bill key taken from the header input of that name,
				// and the column is added when the grid lacks it, so the header must contain that
				// input.
				if (!dtDetail.Columns.Contains(this.BillIDObjectCode)) dtDetail.Columns.Add(this.BillIDObjectCode);
				// Only rows up to AvailabilityDataRows are copied, which leaves out the trailing
				// empty row; e.g. with Fixed 1 and two filled rows, rows 1 and 2 are copied.
				for (int iRow = this.gridInput.Rows.Fixed; iRow < this.gridInput.AvailabilityDataRows + this.gridInput.Rows.Fixed; iRow++)
				{
					DataRow dr = dtDetail.NewRow();
					foreach (DataGridViewColumn col in this.gridInput.Columns)
						dr[col.Name] = this.gridInput[iRow, col.Name] ?? DBNull.Value;
					dr[this.BillIDObjectCode] = this.FindControl(this.BillIDObjectCode).Text;
					dtDetail.Rows.Add(dr);
				}
				return ds;
			}
		}
		#endregion

		#region 录入控件操作
		/// <summary>
		/// 按名称取录入控件，没有时为null
		/// </summary>
		public Control FindControl(string sName)
		{
			// Searches all nested controls and returns the first match, so both the header inputs
			// and the grid can be found by name.
			Control[] c = this.Controls.Find(sName, true);
			return c.Length > 0 ? c[0] : null;
		}

		/// <summary>
		/// 清空录入框和录入表格，单据日期置为当天
		/// </summary>
		public void BillInputControlResume()
		{
			foreach (MyInputText mit in this.inputTexts)
			{
				mit.Text = "";
				// Text and ValidityValue are both reset, so no value from the previous bill
				// remains.
				mit.ValidityValue = string.Empty;
			}
			this.gridInput.FillData(null);
			// Needs an input named by GetKyYearPeriodDateObjectCode; that input gets
			// StaticVariable.NewDateTime formatted as yyyy-MM-dd.
			this.FindControl(this.GetKyYearPeriodDateObjectCode).Text = StaticVariable.NewDateTime.ToString("yyyy-MM-dd");
		}

		/// <summary>
		/// 以查询结果填充录入框和录入表格；复制时保留本单的主键和单号，不带审核；布尔参数本窗体未用
		/// </summary>
		public void BillBrowseData(DataSet ds, bool bRefresh)
		{
			DataTable dtHead = ds.Tables[this.sHeadTableName];
			foreach (MyInputText mit in this.inputTexts)
			{
				// In copy mode the key and code inputs keep whatever the boxes already hold
				// instead of the source bill's values.
				if (this.Copy && (mit.Name == this.BillIDObjectCode || mit.Name == this.BillCodeObjectCode)) continue;
				// Check* inputs are blanked so a copy starts unchecked; any other input with no
				// matching header column, or with a missing or empty header table, keeps its
				// current text.
				if (this.Copy && mit.Name.StartsWith("Check"))
					mit.Text = "";
				else if (dtHead != null && dtHead.Rows.Count > 0 && dtHead.Columns.Contains(mit.Name))
					mit.Text = dtHead.Rows[0][mit.Name].ToString();
			}
			// A missing detail table gives null here, which clears the grid.
			this.gridInput.FillData(ds.Tables[this.GridInputName]);
		}

		/// <summary>
		/// 表头必录项检查（先结束表格中未完成的录入）
		/// </summary>
		public bool BillDataValidity()
		{
			// Commits any cell still being edited first, which runs its lookup, so the grid holds
			// final values before saving.
			this.gridInput.EndEdit();
			foreach (MyInputText mit in this.inputTexts)
				if (mit.Required && mit.Text.Trim() == "")
				{
					MessageBox.Show("\"" + mit.Caption + "\"不能为空！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
					mit.Focus();
					// Stops at the first empty required input in style order and focuses it.
					return false;
				}
			return true;
		}
		#endregion

		#region 数据库操作
		private static DataSet ConditionSet(DataTable dtCondition)
		{
			DataSet ds = new DataSet();
			// A DataTable can belong to only one DataSet, so a copy is added; adding
			// QueryCondition itself would fail on its second use. A null condition gives an empty
			// DataSet.
			if (dtCondition != null) ds.Tables.Add(dtCondition.Copy());
			return ds;
		}

		public bool QueryOperation(string sOperationCode, ref DataSet ds)
		{
			return DataBase.Operation(sOperationCode, ConditionSet(this.QueryCondition), ref ds);
		}

		/// <summary>
		/// 保存单据，成功后该单据为当前单据
		/// </summary>
		public bool SaveOperation(string sOperationCode, DataSet dsBill, ref DataSet ds)
		{
			if (!DataBase.Operation(sOperationCode, dsBill, ref ds)) return false;
			// After a successful save, the current bill becomes the one whose key is now in the
			// key input, so later queries, deletes and paging use it; on failure QueryCondition is
			// unchanged.
			this.QueryCondition = DataBase.Condition(this.QueryConditionObjectCode, this.FindControl(this.QueryConditionObjectCode).Text);
			return true;
		}

		/// <summary>
		/// 删除当前单据，当前单据移到其后一张，没有时前一张，都没有时为null
		/// </summary>
		public bool DeleteOperation(string sOperationCode, ref DataSet ds)
		{
			if (!DataBase.Operation(sOperationCode, ConditionSet(this.QueryCondition), ref ds)) return false;
			// The deleted key is still in QueryCondition, so paging from it finds a neighbour even
			// though the row is gone; the next bill is tried first, and the previous one only when
			// there is no next.
			if (!this.DownPage() && !this.TopPage()) this.QueryCondition = null;
			return true;
		}

		public bool CheckOperation(string sOperationCode, DataTable dtCondition, ref DataSet ds)
		{
			return DataBase.Operation(sOperationCode, ConditionSet(dtCondition), ref ds);
		}

		/// <summary>
		/// 取单据编号规则的下一主键和单号（前缀+规则前缀+年月+流水号）；布尔参数本窗体未用
		/// </summary>
		public bool GetBillIdCode(string sNumberCode, string sDate, string sPrefix, bool bPreview, ref string sBillId, ref string sBillCode)
		{
			DataSet ds = null;
			// ds starts null and is filled by the operation, which must return a BillNumber table.
			if (!DataBase.Operation("GetBillIdCode", ConditionSet(DataBase.Condition("NumberCode", sNumberCode)), ref ds)) return false;
			DataRow dr = ds.Tables["BillNumber"].Rows[0];
			sBillId = dr["LastID"].ToString();
			// LastID becomes the key and also the serial, padded to at least four digits: LastID 7
			// gives 0007, while 12345 stays 12345; sDate must parse as a date.
			sBillCode = sPrefix + dr["Prefix"] + DateTime.Parse(sDate).ToString("yyyyMM") + Convert.ToInt64(dr["LastID"]).ToString("0000");
			return true;
		}
		#endregion

		#region 单据翻页
		/// <summary>
		/// 按主键顺序定位单据：位置移动时设置查询条件并返回true
		/// </summary>
		private bool PageOperation(string sWhere, string sOrder)
		{
			string sKey = this.QueryConditionObjectCode;
			// With no current bill the parameter is null.
			object oNow = this.QueryCondition == null ? null : this.QueryCondition.Rows[0]["Value"];
			// Builds, for example, SELECT key FROM head WHERE key>@Value ORDER BY key LIMIT 1 for
			// the next bill; every parameter gets the current key, and the first and last pages
			// have no WHERE, so the parameter goes unused.
			DataTable dt = DataBase.Query("SELECT " + sKey + " FROM " + this.sHeadTableName + sWhere + " ORDER BY " + sKey + sOrder + " LIMIT 1", name => oNow);
			// No row, or a row equal to the current key (such as asking for the first page while
			// already on the first bill), means no move, and QueryCondition is kept.
			if (dt.Rows.Count == 0 || dt.Rows[0][0].ToString() == Convert.ToString(oNow)) return false;
			this.QueryCondition = DataBase.Condition(sKey, dt.Rows[0][0].ToString());
			return true;
		}

		public bool HeadPage()
		{
			return this.PageOperation("", "");
		}

		public bool TopPage()
		{
			return this.PageOperation(" WHERE " + this.QueryConditionObjectCode + "<@Value", " DESC");
		}

		public bool DownPage()
		{
			return this.PageOperation(" WHERE " + this.QueryConditionObjectCode + ">@Value", "");
		}

		public bool EndPage()
		{
			return this.PageOperation("", " DESC");
		}
		#endregion

		/// <summary>
		/// 工具栏按钮随图像和文字自动大小，与Windows工具栏一致
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			this.toolBarBase.ButtonSize = System.Drawing.Size.Empty;
			base.OnLoad(e);
		}

		/// <summary>
		/// F1：显示窗口帮助，即工具栏各按钮及其提示
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				string sHelp = "";
				// Each help line is the button text, a tab, then its tooltip.
				foreach (ToolBarButton button in this.toolBarBase.Buttons)
					if (button.Tag != null && button.Visible) sHelp += button.Text + "\t" + button.ToolTipText + "\n";
				MessageBox.Show(sHelp, StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			// The key still goes on to the base handler after the help box closes.
			base.OnKeyDown(e);
		}
	}
}
