/*
 * Runs a bill-entry form with header controls and a detail grid, built on FrmBill. Toolbar clicks
 * and keyboard shortcuts pass a permission check and then drive add, modify, delete, save,
 * discard, check, uncheck and record navigation. The inherited base-class operations talk to the
 * server using the Server*OperationObjectCode names set in InitializeComponent, and
 * BrowseOperation reloads the current bill into the controls afterwards. OperationState (0 add, 1
 * modify, 2 browse) and QueryState decide which buttons ToolState enables, and ToolStateData then
 * picks between Check and AbandonCheck from the Checker field. Grid edits are recalculated by
 * ChangeGridRowCol, column editability is set by EditGridRowCol, and JudgeGridRowCol checks every
 * row before a save.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using ZENLEREX.Win.Frm;
using ZENLEREX.Win.UserControl;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.Chhs
{
	/// <summary>
	/// Adds toolbar handling, grid calculations and row validation on top of the generic FrmBill
	/// workflow; the base class supplies FindControl, QueryCondition, OperationState and the server
	/// operation calls used throughout.
	/// </summary>
	public class Chhs_LiquidProductBill : FrmBill
	{
		#region 引用类型
		/// <summary>
		/// Each button's Tag string is the key that toolBarBase_ButtonClick and SecurityOperation
		/// switch on, so a Tag changed in InitializeComponent silently stops that button from doing
		/// anything.
		/// </summary>
		private System.Windows.Forms.ToolBarButton AddButton;
		private System.Windows.Forms.ToolBarButton UpdateButton;
		private System.Windows.Forms.ToolBarButton DelButton;
		private System.Windows.Forms.ToolBarButton SaveButton;
		private System.Windows.Forms.ToolBarButton QuitButton;
		/// <summary>
		/// toolBarButton1 to toolBarButton4 are separators with no Tag; the click handler ignores
		/// them, and ToolState hides them in query mode.
		/// </summary>
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton HeadRowButton;
		private System.Windows.Forms.ToolBarButton TopRowButton;
		private System.Windows.Forms.ToolBarButton DownRowButton;
		private System.Windows.Forms.ToolBarButton EndRowButton;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton ExitButton;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton AbandonCheckButton;
		private System.Windows.Forms.ToolBarButton CheckButton;
		private System.Windows.Forms.ToolBarButton SysHelpButton;
		private System.Windows.Forms.ToolBarButton QuoteButton;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region 变量
		/// <summary>
		/// Zero means ordinary use; any other value puts the form in query mode, where ToolState
		/// hides every editing and navigation button while in browse state.
		/// </summary>
		private int iQueryState = 0;			//查询状态
		#endregion

		#region 属性定义
		/// <summary>
		/// Needs to be set before the form loads, because Chhs_LiquidProductBill_Load calls
		/// ToolState, which reads it.
		/// </summary>
		public int QueryState
		{
			set{iQueryState=value;}
			get{return iQueryState;}
		}
		#endregion

		#region 构造函数及其辅助函数
		public Chhs_LiquidProductBill()
		{
			// Besides building the toolbar, this wires the Load, KeyDown, grid and state-change
			// handlers, so none of the form logic runs without it.
			InitializeComponent();
		}

		/// <summary>
		/// Disposes the designer component container when disposing is true, then lets FrmBill
		/// release its own resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Sets the control codes (bill code, bill id, checker, date field, query condition) and
		/// the server operation names that the inherited Query, Save, Delete and Check operations
		/// use. ImageIndex values index into imageListBase, which is loaded from the form's
		/// resources.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Chhs_LiquidProductBill));
			this.AddButton = new System.Windows.Forms.ToolBarButton();
			this.UpdateButton = new System.Windows.Forms.ToolBarButton();
			this.DelButton = new System.Windows.Forms.ToolBarButton();
			this.SaveButton = new System.Windows.Forms.ToolBarButton();
			this.QuitButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.HeadRowButton = new System.Windows.Forms.ToolBarButton();
			this.TopRowButton = new System.Windows.Forms.ToolBarButton();
			this.DownRowButton = new System.Windows.Forms.ToolBarButton();
			this.EndRowButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.ExitButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.AbandonCheckButton = new System.Windows.Forms.ToolBarButton();
			this.CheckButton = new System.Windows.Forms.ToolBarButton();
			this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
			this.QuoteButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			// 
			// imageListBase
			// 
			this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
			// 
			// toolBarBase
			// 
			this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.AddButton,
																							this.UpdateButton,
																							this.DelButton,
																							this.SaveButton,
																							this.QuitButton,
																							this.toolBarButton3,
																							this.QuoteButton,
																							this.toolBarButton4,
																							this.CheckButton,
																							this.AbandonCheckButton,
																							this.toolBarButton1,
																							this.HeadRowButton,
																							this.TopRowButton,
																							this.DownRowButton,
																							this.EndRowButton,
																							this.toolBarButton2,
																							this.SysHelpButton,
																							this.ExitButton});
			this.toolBarBase.ButtonSize = new System.Drawing.Size(27, 26);
			this.toolBarBase.Name = "toolBarBase";
			this.toolBarBase.Size = new System.Drawing.Size(678, 43);
			this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarBase_ButtonClick);
			// 
			// AddButton
			// 
			this.AddButton.ImageIndex = 0;
			this.AddButton.Tag = "AddButton";
			this.AddButton.Text = "新增";
			this.AddButton.ToolTipText = "新增一张单据(F5)";
			// 
			// UpdateButton
			// 
			this.UpdateButton.ImageIndex = 1;
			this.UpdateButton.Tag = "UpdateButton";
			this.UpdateButton.Text = "修改";
			this.UpdateButton.ToolTipText = "修改当前单据(F3)";
			// 
			// DelButton
			// 
			this.DelButton.ImageIndex = 3;
			this.DelButton.Tag = "DelButton";
			this.DelButton.Text = "删除";
			// 
			// SaveButton
			// 
			this.SaveButton.ImageIndex = 2;
			this.SaveButton.Tag = "SaveButton";
			this.SaveButton.Text = "保存";
			this.SaveButton.ToolTipText = "保存单据(F6)";
			// 
			// QuitButton
			// 
			this.QuitButton.ImageIndex = 4;
			this.QuitButton.Tag = "QuitButton";
			this.QuitButton.Text = "放弃";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Pushed = true;
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// HeadRowButton
			// 
			this.HeadRowButton.ImageIndex = 8;
			this.HeadRowButton.Tag = "HeadRowButton";
			this.HeadRowButton.Text = "首张";
			this.HeadRowButton.ToolTipText = "定位首张单据(Ctrl+Home)";
			// 
			// TopRowButton
			// 
			this.TopRowButton.ImageIndex = 9;
			this.TopRowButton.Tag = "TopRowButton";
			this.TopRowButton.Text = "上张";
			this.TopRowButton.ToolTipText = "定位上张单据(Ctrl+PageUp)";
			// 
			// DownRowButton
			// 
			this.DownRowButton.ImageIndex = 10;
			this.DownRowButton.Tag = "DownRowButton";
			this.DownRowButton.Text = "下张";
			this.DownRowButton.ToolTipText = "定位下张单据(Ctrl+PageDown)";
			// 
			// EndRowButton
			// 
			this.EndRowButton.ImageIndex = 11;
			this.EndRowButton.Tag = "EndRowButton";
			this.EndRowButton.Text = "末张";
			this.EndRowButton.ToolTipText = "定位末张单据(Ctrl+End)";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Pushed = true;
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// ExitButton
			// 
			this.ExitButton.ImageIndex = 13;
			this.ExitButton.Tag = "ExitButton";
			this.ExitButton.Text = "退出";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// AbandonCheckButton
			// 
			this.AbandonCheckButton.ImageIndex = 6;
			this.AbandonCheckButton.Tag = "AbandonCheckButton";
			this.AbandonCheckButton.Text = "弃审";
			// 
			// CheckButton
			// 
			this.CheckButton.ImageIndex = 5;
			this.CheckButton.Tag = "CheckButton";
			this.CheckButton.Text = "审核";
			// 
			// SysHelpButton
			// 
			this.SysHelpButton.ImageIndex = 12;
			this.SysHelpButton.Tag = "SysHelpButton";
			this.SysHelpButton.Text = "帮助";
			this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
			// 
			// QuoteButton
			// 
			this.QuoteButton.ImageIndex = 16;
			this.QuoteButton.Tag = "QuoteButton";
			this.QuoteButton.Text = "引用";
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// Chhs_LiquidProductBill
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BillCodeObjectCode = "InOutCode";
			this.BillIdNumberCode = "1214";
			this.BillIDObjectCode = "InOutMainID";
			this.CheckObjectCode = "Checker";
			this.ClientSize = new System.Drawing.Size(680, 403);
			this.GetKyYearPeriodDateObjectCode = "BillDate";
			this.InputTextStylesCode = "Chhs_LiquidProductBill";
			this.Name = "Chhs_LiquidProductBill";
			this.QueryConditionObjectCode = "InOutMainID";
			this.ServerAbandonCheckOperationObjectCode = "Chhs_LiquidProductBill_AbandonCheck";
			this.ServerCheckOperationObjectCode = "Chhs_LiquidProductBill_Check";
			this.ServerDelOperationObjectCode = "Chhs_LiquidProductBill_Delete";
			this.ServerInsertOperationObjectCode = "Chhs_LiquidProductBill_Insert";
			this.ServerQueryOperationObjectCode = "Chhs_LiquidProductBill_QueryOne";
			this.ServerUpdateOperationObjectCode = "Chhs_LiquidProductBill_Update";
			this.Text = "FrmBill---新增";
			this.InputGridCellEditChange += new ZENLEREX.Win.UserControl.GridInput.RowChangeEventHandler(this.Chhs_LiquidProductBill_InputGridCellEditChange);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Chhs_LiquidProductBill_KeyDown);
			this.InputTextTextChangedLeave += new System.EventHandler(this.Chhs_LiquidProductBill_InputTextTextChangedLeave);
			this.OperationStateChange += new System.EventHandler(this.Chhs_LiquidProductBill_OperationStateChange);
			this.Load += new System.EventHandler(this.Chhs_LiquidProductBill_Load);
			this.InputGridAfterRowColChange += new C1.Win.C1FlexGrid.RangeEventHandler(this.Chhs_LiquidProductBill_InputGridAfterRowColChange);

		}
		#endregion

		#region 工具栏操作
		/// <summary>
		/// 根据操作状态设置工具栏状态
		/// </summary>
		private void ToolState()
		{
			// Any OperationState other than 0, 1 or 2 leaves the buttons exactly as they were.
			switch (this.OperationState) 
			{
				// Add and modify both allow only Save and Discard; add also enables Quote, which
				// modify disables.
				case 0 :			//新增状态
					this.AddButton.Enabled = false;
					this.UpdateButton.Enabled = false;
					this.DelButton.Enabled = false;
					this.SaveButton.Enabled = true;
					this.QuitButton.Enabled = true;
					this.HeadRowButton.Enabled = false;
					this.TopRowButton.Enabled = false;
					this.DownRowButton.Enabled = false;
					this.EndRowButton.Enabled = false;
					this.CheckButton.Enabled = false;
					this.AbandonCheckButton.Enabled = false;
					this.QuoteButton.Enabled=true;
					break;
				case 1 :			//修改状态
					this.AddButton.Enabled = false;
					this.UpdateButton.Enabled = false;
					this.DelButton.Enabled = false;
					this.SaveButton.Enabled = true;
					this.QuitButton.Enabled = true;
					this.HeadRowButton.Enabled = false;
					this.TopRowButton.Enabled = false;
					this.DownRowButton.Enabled = false;
					this.EndRowButton.Enabled = false;
					this.CheckButton.Enabled = false;
					this.AbandonCheckButton.Enabled = false;
					this.QuoteButton.Enabled=false;
					break;
				case 2 :			//浏览状态
					// In browse state everything except Save, Discard and Quote is enabled,
					// including both Check and AbandonCheck; ToolStateData narrows that to one of
					// the two afterwards.
					if(this.QueryState==0)			//初始未查询状态
					{
						this.AddButton.Enabled = true;
						this.UpdateButton.Enabled = true;
						this.DelButton.Enabled = true;
						this.SaveButton.Enabled = false;
						this.QuitButton.Enabled = false;
						this.HeadRowButton.Enabled = true;
						this.TopRowButton.Enabled = true;
						this.DownRowButton.Enabled = true;
						this.EndRowButton.Enabled = true;
						this.CheckButton.Enabled = true;
						this.AbandonCheckButton.Enabled = true;
						this.QuoteButton.Enabled=false;
					}
					else											//查询状态
					{
						// Query mode hides the buttons instead of disabling them, and no branch
						// here sets Visible back to true, so they stay hidden for the life of the
						// form; only Help and Exit remain.
						this.AddButton.Visible = false;
						this.UpdateButton.Visible = false;
						this.DelButton.Visible = false;
						this.SaveButton.Visible = false;
						this.QuitButton.Visible = false;
						this.HeadRowButton.Visible = false;
						this.TopRowButton.Visible = false;
						this.DownRowButton.Visible = false;
						this.EndRowButton.Visible = false;
						this.CheckButton.Visible = false;
						this.AbandonCheckButton.Visible = false;
						this.QuoteButton.Visible=false;
						this.toolBarButton1.Visible=false;
						this.toolBarButton2.Visible=false;
						this.toolBarButton3.Visible=false;
						this.toolBarButton4.Visible=false;
					}
					break;
			}
		}

		/// <summary>
		/// Treats the bill as checked when the Checker control holds anything other than empty or
		/// the literal text "null". For example, Checker "" enables Check and disables
		/// AbandonCheck, while Checker "A01" does the opposite.
		/// </summary>
		private void ToolStateData()
		{
			if(this.FindControl(this.CheckObjectCode).Text.Trim()!="" && this.FindControl(this.CheckObjectCode).Text.Trim()!="null")
			{
				this.CheckButton.Enabled = false;
				this.AbandonCheckButton.Enabled = true;
			}
			else
			{
				this.CheckButton.Enabled = true;
				this.AbandonCheckButton.Enabled = false;
			}
		}

		/// <summary>
		/// 跳转单据查询操作
		/// </summary>
		private void BrowseOperation()
		{
			// Stays null unless QueryOperation fills it, so the failure branch shows a server
			// message only when one came back.
			DataSet ds=null;
			//先进行数据库操作
			if(this.QueryOperation(this.ServerQueryOperationObjectCode, ref ds)==true)
			{
				// Fills the header and grid from the returned data. When the form was opened as a
				// copy, the check buttons are left as ToolState set them, because the copied
				// bill's Checker is not used here.
				this.BillBrowseData(ds,false);
				//浏览后显示和审核
				if(this.Copy==false)ToolStateData();
			}
			else
			{
				// On a failed query in browse state, the input controls are reset so that no stale
				// data from the previous bill stays on screen.
				if(this.OperationState==2)
					this.BillInputControlResume();
				// The server reports errors in a table named "Exception", and its first row's
				// Message is shown.
				if(ds!=null)MessageBox.Show(ds.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 保存操作
		/// </summary>
		private void SaveButtonOperation()
		{
			//需要操作的数据表类
			DataSet ds=null;
			//在数据保存前进行数据有效性验证
			if(this.BillDataValidity()==false)return;
			//处理Grid数据有效性验证
			GridInput _GridInput=(GridInput)this.FindControl(this.GridInputName);
			//循环遍历Grid中每一行
			for(int i=_GridInput.Rows.Fixed;i<_GridInput.AvailabilityDataRows + _GridInput.Rows.Fixed;i++ )
			{
				// Rows run from Rows.Fixed up to AvailabilityDataRows + Rows.Fixed - 1; with 1
				// fixed row and 3 data rows that is rows 1 to 3. The first failing row stops the
				// save, and JudgeGridRowCol may also change cells in rows that pass.
				if(this.JudgeGridRowCol(_GridInput,i)==false)
					return;
			}
			//先获取数据表类
			DataSet BillData=this.GetBillData;
			//判断数据操作状态
			switch (this.OperationState)
			{
				// A successful insert moves the form to browse state; on failure the form stays in
				// add state with the user's input kept, so the user can correct and save again.
				case 0:						//新增保存
					if(this.SaveOperation(this.ServerInsertOperationObjectCode,BillData,ref ds)==true)
						this.OperationState=2;
					else
						MessageBox.Show(ds.Tables[0].Rows[0]["Message"].ToString(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
					break;
				// Same as the insert path, but it uses the update operation; a failed update
				// leaves the form in modify state.
				case 1:					//修改保存	
					if(this.SaveOperation(this.ServerUpdateOperationObjectCode, BillData,ref ds)==true)
						this.OperationState=2;
					else
						MessageBox.Show(ds.Tables[0].Rows[0]["Message"].ToString(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
					break;
			}
		}

		/// <summary>
		/// 删除操作
		/// </summary>
		private void DelButtonOperation()
		{
			// Checks run in order: a bill must be loaded, it must not be checked, a query
			// condition must exist, and the user must confirm before the server delete runs.
			DataSet ds=null;
			// An empty InOutMainID control means no bill is loaded.
			if(this.FindControl(this.QueryConditionObjectCode).Text.Trim()=="")
				MessageBox.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
			else if(this.FindControl(this.CheckObjectCode).Text.Trim()!="" && this.FindControl(this.CheckObjectCode).Text.Trim()!="null")
				MessageBox.Show("当前单据已审核,不能删除！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
			else
			{
				// Returns without any message when QueryCondition is null, even though the id
				// control has text.
				if(this.QueryCondition==null)return;
				if(MessageBox.Show("是否删除当前单据？",StaticVariable.MessageBoxTitle,MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.No) return;
				//数据库删除
				if(this.DeleteOperation(this.ServerDelOperationObjectCode,ref ds)==true)
				{
					// After a delete, the controls are cleared, and the next bill is loaded only
					// if the base class still holds a query condition.
					this.BillInputControlResume();
					if(this.QueryCondition!=null)
						this.BrowseOperation();
				}
				else
				{
					MessageBox.Show(ds.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// 修改操作
		/// </summary>
		private void UpdateButtonOperation()
		{
			// Modification is refused when no bill is loaded, when Checker is set, or when the
			// optional ChalkItUpMan control exists and holds a value; the last two cases show the
			// same message.
			if(this.FindControl(this.QueryConditionObjectCode).Text.Trim()=="")
				MessageBox.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
			else if(this.FindControl(this.CheckObjectCode).Text.Trim()!="" && this.FindControl(this.CheckObjectCode).Text.Trim()!="null")
				MessageBox.Show("当前单据已审核,不能修改！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
			else if(this.FindControl("ChalkItUpMan")!=null && this.FindControl("ChalkItUpMan").Text.Trim()!="" && this.FindControl("ChalkItUpMan").Text.Trim()!="null")
				MessageBox.Show("当前单据已审核,不能修改！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
			else
			{
				// Setting the state first makes the grid restrictions apply to a form that is
				// already in modify mode.
				this.OperationState=1;
				this.UpdateInputControlStateData();
			}
		}

		/// <summary>
		/// 放弃操作
		/// </summary>
		private void QuitButtonOperation()
		{
			// Returns to browse state and throws away unsaved input by clearing the controls and,
			// when a query condition exists, reading the bill back from the server.
			this.OperationState=2;
			this.BillInputControlResume();
			if(this.QueryCondition!=null)
				this.BrowseOperation();
		}

		/// <summary>
		/// 单据审核
		/// </summary>
		private void CheckButtonOperation()
		{
			//检查查询条件是否为空
			if(this.FindControl(this.QueryConditionObjectCode).Text.Trim()=="")
			{
				MessageBox.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			// Works on a copy so that the Checker and CheckDate name/value rows added below never
			// end up in the shared QueryCondition that browse and navigation reuse.
			DataTable CheckCondition=this.QueryCondition.Copy();
			DataRow dr;
			dr=CheckCondition.NewRow();
			dr["Name"]="Checker";
			dr["Value"]=StaticVariable.OperationUserCode;
			CheckCondition.Rows.Add(dr);
			dr=CheckCondition.NewRow();
			dr["Name"]="CheckDate";
			dr["Value"]=StaticVariable.NewDateTime.ToString();
			CheckCondition.Rows.Add(dr);
			//数据库操作
			DataSet ds=null;
			// The check operation receives the bill's key conditions plus the checker code and
			// check time as extra Name/Value rows.
			if(this.CheckOperation(this.ServerCheckOperationObjectCode,CheckCondition,ref ds)==true)
			{
				//UI操作
				this.FindControl(this.CheckObjectCode).Text=StaticVariable.OperationUserCode;
				// On success the screen is updated locally with the current user and time instead
				// of being queried again, and ToolStateData then enables AbandonCheck.
				this.FindControl("CheckerName").Text=StaticVariable.OperationUserName;
				this.FindControl("CheckDate").Text=StaticVariable.NewDateTime.ToString();
				//审核后显示和审核
				this.ToolStateData();
			}
			else
				MessageBox.Show(ds.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
		}

		/// <summary>
		/// 弃审操作
		/// </summary>
		private void AbandonCheckButtonOperation()
		{
			//检查查询条件是否为空
			if(this.FindControl(this.QueryConditionObjectCode).Text.Trim()=="")
			{
				MessageBox.Show("当前无可操作的单据！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			// Uncheck sends the key conditions unchanged; it needs no extra rows.
			DataTable CheckCondition=this.QueryCondition.Copy();
			//数据库操作
			DataSet ds=null;
			if(this.CheckOperation(this.ServerAbandonCheckOperationObjectCode,CheckCondition,ref ds)==true)
			{
				//UI操作
				this.FindControl(this.CheckObjectCode).Text="";
				// Clearing Checker makes ToolStateData see the bill as unchecked and re-enable
				// Check.
				this.FindControl("CheckerName").Text="";
				this.FindControl("CheckDate").Text="";
				//审核后显示和审核
				this.ToolStateData();
			}
			else
				MessageBox.Show(ds.Tables["Exception"].Rows[0]["Message"].ToString().Trim(),StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
			// Disposes whatever result the server returned, whether the call succeeded or failed.
			if(ds!=null)ds.Dispose();
		}
		#endregion

		#region 录入表格操作函数
		/// <summary>
		/// 录入控件状态处理
		/// </summary>
		private void UpdateInputControlStateData()
		{
			//设置录入表格中每一列的可操作状态
			GridInput _GridInput=(GridInput)this.FindControl(this.GridInputName);
			// Used for both add and modify: it turns off the grid's fixed-row input and its insert
			// and delete controls.
			_GridInput.ShowFixedRowInput=false;
			_GridInput.ShowDelete=false;
			_GridInput.ShowInsert=false;
		}
		#endregion

		#region 记录导航操作
		/// <summary>
		/// 首张记录操作
		/// </summary>
		private void HeadRowButtonOperation()
		{
			// HeadPage and EndPage report whether the position changed; only then is the bill
			// reloaded.
			if(this.HeadPage())
				this.BrowseOperation();
		}
		/// <summary>
		/// 末张记录操作
		/// </summary>
		private void EndRowButtonOperation()
		{
			if(this.EndPage())
				this.BrowseOperation();
		}

		/// <summary>
		/// 上翻记录操作
		/// </summary>
		private void TopRowButtonOperation()
		{
			// When there is no previous bill, it falls back to HeadPage, so pressing "previous" on
			// the first bill reloads the first bill.
			if(this.TopPage())
				this.BrowseOperation();
			else
			if(this.HeadPage())			//是否到前端检查
				this.BrowseOperation();
		}
		
		/// <summary>
		/// 下翻记录操作
		/// </summary>
		private void DownRowButtonOperation()
		{
			// When there is no next bill, it falls back to EndPage, so "next" on the last bill
			// reloads the last bill.
			if(this.DownPage())
				this.BrowseOperation();
			else
			if(this.EndPage())		//是否到末端检查
				this.BrowseOperation();
		}
		#endregion

		#region 获取单据编号
		/// <summary>
		/// 单据最新编号操作		
		/// </summary>
		private void GetBillIdCodeOperation()
		{
			// Asks for the next code using the BillIdNumberCode rule and the date in the BillDate
			// control; on failure both header fields keep their current text.
			System.String sBillIdCode=null;
			System.String sBillCode=null;
			if(this.GetBillIdCode(this.BillIdNumberCode,this.FindControl(this.GetKyYearPeriodDateObjectCode).Text,"",false,ref sBillIdCode,ref sBillCode))
			{
				this.FindControl(this.BillCodeObjectCode).Text=sBillCode;
				this.FindControl(this.BillIDObjectCode).Text=sBillIdCode;
			}
		}
		#endregion

		#region 控件事件函数
		/// <summary>
		/// Separators have no Tag and are ignored here; every other button must pass
		/// SecurityOperation before its action runs.
		/// </summary>
		private void toolBarBase_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			//菜单按钮对象不为空时
			if(e.Button.Tag==null)return;
			//判断功能权限
			if(this.SecurityOperation(sender,e.Button.Tag.ToString())==false)return;
			//判断调用菜单方法
			switch(e.Button.Tag.ToString())
			{
				// Entering add state makes Chhs_LiquidProductBill_OperationStateChange fetch a new
				// bill code; the F5 shortcut sets the state but does not restrict the grid the way
				// this path does.
				case "AddButton":
					this.OperationState=0;
					this.UpdateInputControlStateData();
					break;
				case "UpdateButton":
					this.UpdateButtonOperation();
					break;
				case "QuitButton":
					this.QuitButtonOperation();
					break;
				case "SaveButton":
					this.SaveButtonOperation();
					break;
				case "DelButton":
					this.DelButtonOperation();
					break;
				// After a check, the form always moves to the next bill (or reloads the last one),
				// whether or not the check succeeded.
				case "CheckButton":
					this.CheckButtonOperation();
					this.DownRowButtonOperation();
					break;
				case "AbandonCheckButton":
					this.AbandonCheckButtonOperation();
					break;
				case "HeadRowButton":
					this.HeadRowButtonOperation();
					break;
				case "EndRowButton":
					this.EndRowButtonOperation();
					break;
				case "TopRowButton":
					this.TopRowButtonOperation();
					break;
				case "DownRowButton":
					this.DownRowButtonOperation();
					break;
				case "SysHelpButton":
					// Help is raised by sending F1 to the focused control; the form's own F1 key
					// case does nothing.
					System.Windows.Forms.SendKeys.Send("{F1}");
					break;
				case "ExitButton":
					this.Close();
					break;
			}
		}

		/// <summary>
		/// Sets the toolbar first, then loads a bill when the form opens in browse state or as a
		/// copy.
		/// </summary>
		private void Chhs_LiquidProductBill_Load(object sender, System.EventArgs e)
		{
			this.ToolState();
			//处理查询操作时发起该录入窗口时
			if(this.OperationState==2 || this.Copy==true)
			{
				this.BrowseOperation();
				// Copy is cleared only after the first load, so later browses update the check
				// buttons as normal.
				this.Copy=false;
			}
		}

		/// <summary>
		/// Cell edits with an empty column name are ignored; the others go to ChangeGridRowCol for
		/// recalculation.
		/// </summary>
		private void Chhs_LiquidProductBill_InputGridCellEditChange(object sender, ZENLEREX.Win.UserControl.GridInput.RowChangeEventArgs e)
		{
			//获取触发事件的INPUTGRID对象
			GridInput _GridInput=(GridInput)sender;
			//处理INPUTGRID输入项根据列名完成的操作
			if(e.ColumnName!="")
				this.ChangeGridRowCol(_GridInput,e.Row,e.ColumnName);
		}

		/// <summary>
		/// Each shortcut runs only while its toolbar button is enabled, so the keyboard follows the
		/// same state rules as the toolbar. The navigation keys also need Ctrl held down.
		/// </summary>
		private void Chhs_LiquidProductBill_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch(e.KeyCode)
			{
				case System.Windows.Forms.Keys.F5:		//新增
				if(this.AddButton.Enabled==true)
				{
					if(this.SecurityOperation(sender,this.AddButton.Tag.ToString())==false)return;
					// F5 only switches to add state; it does not restrict the grid as the Add
					// button does.
					this.OperationState=0;
				}
					break;
				case System.Windows.Forms.Keys.F3:		//修改
				if(this.UpdateButton.Enabled==true)
				{
					if(this.SecurityOperation(sender,this.UpdateButton.Tag.ToString())==false)return;
					this.UpdateButtonOperation();
				}
					break;
				case System.Windows.Forms.Keys.F6:		//保存
				// F6 calls no SecurityOperation; Save is not among the permission-checked keys in
				// any case.
				if(this.SaveButton.Enabled==true)
					this.SaveButtonOperation();
					break;
				case System.Windows.Forms.Keys.PageDown:		//下翻记录
				if((Control.ModifierKeys & Keys.Control)==Keys.Control)
				if(this.DownRowButton.Enabled==true)
					this.DownRowButtonOperation();
					break;
				case System.Windows.Forms.Keys.PageUp:	//上翻记录
				if((Control.ModifierKeys & Keys.Control)==Keys.Control)
				if(this.TopRowButton.Enabled==true)
					this.TopRowButtonOperation();
					break;
				case System.Windows.Forms.Keys.Home:	//首张记录
				if((Control.ModifierKeys & Keys.Control)==Keys.Control)
				if(this.HeadRowButton.Enabled==true)
					this.HeadRowButtonOperation();
					break;
				case System.Windows.Forms.Keys.End:		//末张记录
				if((Control.ModifierKeys & Keys.Control)==Keys.Control)
				if(this.EndRowButton.Enabled==true)
					this.EndRowButtonOperation();
					break;
				case System.Windows.Forms.Keys.F1:		//系统帮助
				break;
			}
		}

		/// <summary>
		/// Add, Update and Del share the edit permission, and Check and AbandonCheck share the
		/// check permission. An empty key and every other tag are allowed without a check.
		/// </summary>
		private bool SecurityOperation(object sender,string KeyString)
		{
			if(KeyString.Trim()=="")return true;
			string sAppCodeEdit="Chhs_LiquidProduct_Edit";			//新增,修改功能编号
			string sAppCodeCheck="Chhs_LiquidProduct_Check";		//审核,弃审功能编号
			switch(KeyString)
			{
				case "AddButton":
					return CommonFunction.Security(sAppCodeEdit);
				case "UpdateButton":
					return CommonFunction.Security(sAppCodeEdit);
				case "DelButton":
					return CommonFunction.Security(sAppCodeEdit);
				case "CheckButton":
					return CommonFunction.Security(sAppCodeCheck);
				case "AbandonCheckButton":
					return CommonFunction.Security(sAppCodeCheck);
				default:
					return true;
			}
		}

		/// <summary>
		/// ToolState runs first because its browse branch enables both check buttons; ToolStateData
		/// then disables whichever one does not fit the bill's Checker value.
		/// </summary>
		private void Chhs_LiquidProductBill_OperationStateChange(object sender, System.EventArgs e)
		{
			this.ToolState();
			//数据新增操作状态下获取单据编码操作
			if(this.OperationState == 0)
				this.GetBillIdCodeOperation();
			//在浏览数据操作控制表格进行赋值时
			if(this.OperationState==2)
				this.ToolStateData();
		}

		/// <summary>
		/// Row or column 0 is the fixed header area and is skipped; for a real cell, the column's
		/// editability is set before the user starts typing in it.
		/// </summary>
		private void Chhs_LiquidProductBill_InputGridAfterRowColChange(object sender, C1.Win.C1FlexGrid.RangeEventArgs e)
		{
			GridInput _GridInput=(GridInput)sender;
			//如果当前单元格位置有误，则退出
			if(_GridInput.Row<=0 || _GridInput.Col<=0) return;
			//获取当前单元格位置的列名
			string colName= _GridInput.Cols[_GridInput.Col].Name.Trim();
			this.EditGridRowCol(_GridInput,_GridInput.Row,colName);
		}

		/// <summary>
		/// Only WareHouseCode is handled. When its validated value is empty, the material-area
		/// cells of every data row are cleared and marked "Empty".
		/// </summary>
		private void Chhs_LiquidProductBill_InputTextTextChangedLeave(object sender, System.EventArgs e)
		{
			MyInputText sc=(MyInputText)sender;
			switch(sc.Name)
			{
				case "WareHouseCode":
				{
					//录入表格
					GridInput _GridInput=(GridInput)this.FindControl(this.GridInputName);
					int FixedRow = _GridInput.Rows.Fixed;
					int iRowCount = _GridInput.AvailabilityDataRows + _GridInput.Rows.Fixed;
					if(sc.ValidityValue==string.Empty)
					{
						for(int Row=FixedRow;Row<iRowCount;Row++)
						{
							_GridInput[Row,"MaterialAreaName"]=null;
							_GridInput[Row,"MaterialAreaCode"]=null;
							// The ValidityValue key is the row number in braces, for example "{1}"
							// for the first data row when there is one fixed row.
							_GridInput.Colmns["MaterialAreaCode"].ValidityValue["{"+Row+"}"]="Empty";
							_GridInput.Colmns["MaterialAreaName"].ValidityValue["{"+Row+"}"]="Empty";
						}
						// Row 0 is passed because only the column name matters for material-area
						// editability.
						this.EditGridRowCol(_GridInput,0,"MaterialAreaCode");
					}
					break;
				}
			}
		}
		#endregion

		#region 功能函数模块
		/// <summary>
		/// 检查当前行录入信息是否完整和正确
		/// </summary>
		/// <param name="_GridInput"></param>
		/// <param name="iRow"></param>
		private bool JudgeGridRowCol(GridInput _GridInput,int iRow)
		{
			// Builds a one-based data-row label; with one fixed row, iRow 1 gives "第(1)行,". Each
			// failed rule shows a message, selects the cell, sends a space to start editing and
			// returns false.
			string sMessageHead="第(" + Convert.ToString(iRow-_GridInput.Rows.Fixed+1).Trim() + ")行,";
			bool IsBatchManage = false;
			// The flag counts as true only when its text is exactly "True"; a null cell counts as
			// false.
			if(_GridInput[iRow,"IsBatchManage"]!=null)
				IsBatchManage = (_GridInput[iRow,"IsBatchManage"].ToString()=="True" ? true:false);
			else
				IsBatchManage=false;
			if (IsBatchManage)
			{
				if(_GridInput[iRow,"ProductNumber"]==null || _GridInput[iRow,"ProductNumber"].ToString()=="")
				{
					MessageBox.Show(sMessageHead+"\"批号\"不能为空！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
					_GridInput.Focus();
					_GridInput.Select(iRow, _GridInput.Cols["ProductNumber"].Index);
					System.Windows.Forms.SendKeys.Send(" ");
					return false;
				}
			}
			else
			{
				// Validation also tidies the row: rows that are not batch-managed lose any batch
				// number before saving.
				_GridInput[iRow,"ProductNumber"]=null;
			}
			//货区不能为空
			if(((MyInputText)this.FindControl("IsMaterialAreaManage")).TextBoxText.Trim()=="True")
			{			
				if(_GridInput[iRow,"MaterialAreaName"]==null || _GridInput[iRow,"MaterialAreaName"].ToString().Trim()=="")
				{
					MessageBox.Show(sMessageHead+"\"货区\"不能为空！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
					_GridInput.Focus();
					_GridInput.Select(iRow,_GridInput.Cols["MaterialAreaName"].Index);
					System.Windows.Forms.SendKeys.Send(" ");
					return false;
				}
			}
			else
			{
				// Rows that are not area-managed lose their area code and name before saving.
				_GridInput[iRow,"MaterialAreaCode"]=null;
				_GridInput[iRow,"MaterialAreaName"]=null;
			}
			bool IsPackageManage = false;
			if(_GridInput[iRow,"IsPackageManage"]!=null)
				IsPackageManage = (_GridInput[iRow,"IsPackageManage"].ToString()=="True" ? true:false);
			else
				IsPackageManage=false;
			if (IsPackageManage) 
			{
				//验证包装形式是否录入
				if(_GridInput[iRow,"PackageCode"]==null || _GridInput[iRow,"PackageName"]==null || _GridInput[iRow,"PackageName"].ToString()=="")
				{
					MessageBox.Show(sMessageHead+"\"包装形式\"不能为空！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
					_GridInput.Focus();
					_GridInput.Select(iRow,_GridInput.Cols["PackageName"].Index);
					System.Windows.Forms.SendKeys.Send(" ");
					return false;
				}
			}

			bool IsGradeManage = false;
			if(_GridInput[iRow,"IsGradeManage"]!=null)
				IsGradeManage = (_GridInput[iRow,"IsGradeManage"].ToString()=="True" ? true:false);
			else
				IsGradeManage=false;
			if (IsGradeManage) 
			{
				//验证等级是否录入
				if(_GridInput[iRow,"GradeCode"]==null || _GridInput[iRow,"GradeName"]==null || _GridInput[iRow,"GradeName"].ToString()=="")
				{
					MessageBox.Show(sMessageHead+"\"等级\"不能为空！",StaticVariable.MessageBoxTitle,MessageBoxButtons.OK,MessageBoxIcon.Error);
					_GridInput.Focus();
					_GridInput.Select(iRow,_GridInput.Cols["GradeName"].Index);
					System.Windows.Forms.SendKeys.Send(" ");
					return false;
				}
			}

			//物料默认仓库不为空时，提醒
			StaticVariable.RefreshAccInformation();
			// The warning is on when the setting is neither empty nor "0". A row with no default
			// warehouse, or one that differs from the header warehouse after trimming, asks the
			// user; any answer other than Yes stops the save at MaterialCode.
			if(StaticVariable.GetAccInformation("Chhs_DefaultWareHouse")!=string.Empty 
				&& StaticVariable.GetAccInformation("Chhs_DefaultWareHouse")!="0")
			{
				String WareHouseCode=this.FindControl("WareHouseCode").Text.Trim();
				if(_GridInput[iRow,"DefaultWareHouseCode"]==null 
					|| _GridInput[iRow,"DefaultWareHouseCode"].ToString()==""
					|| _GridInput[iRow,"DefaultWareHouseCode"].ToString().Trim()!=WareHouseCode.Trim())
				if(MessageBox.Show(sMessageHead+"物料默认仓库与单据录入仓库不一致,是否继续？",StaticVariable.MessageBoxTitle,MessageBoxButtons.YesNo,MessageBoxIcon.Question)!=DialogResult.Yes)
				{
					_GridInput.Focus();
					_GridInput.Select(iRow,_GridInput.Cols["MaterialCode"].Index);
					System.Windows.Forms.SendKeys.Send(" ");
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 控制表格的可操作状况
		/// </summary>
		/// <param name="_GridInput"></param>
		private bool EditGridRowCol(GridInput _GridInput,int iRow,string sColName)
		{
			// Sets AllowEditing for a whole column from the current row's flags. Because it runs
			// on every cell move, the column setting always follows the row being edited. It
			// returns false for the columns it handles and true otherwise; the callers shown
			// ignore the return value.
			bool IsBatchManage=false;
			//货区
			if(sColName == "MaterialAreaName" || sColName == "MaterialAreaCode")
			{
				// Area columns become editable only when the header flag is "True"; only the name
				// column is switched on or off.
				if(this.FindControl("IsMaterialAreaManage").Text.Trim()=="True")
					_GridInput.Cols["MaterialAreaName"].AllowEditing=true;
				else
					_GridInput.Cols["MaterialAreaName"].AllowEditing=false;
				return false;
			}
			else if(sColName =="ProductNumber")
			{
				// A missing IsBatchManage value leaves the flag false, which locks ProductNumber.
				if(_GridInput[iRow,"IsBatchManage"]!=null)
					IsBatchManage= (_GridInput[iRow,"IsBatchManage"].ToString()=="True" ? true:false);
				if(IsBatchManage)
					_GridInput.Cols["ProductNumber"].AllowEditing=true;
				else
					_GridInput.Cols["ProductNumber"].AllowEditing=false;
				return false;
			}
			else if(sColName=="GradeCode" || sColName=="GradeName")
			{
				//判断是否存在申请单
				if(this.FindControl("ApplyIOCode").Text!=null && this.FindControl("ApplyIOCode").Text!="")
					_GridInput.Cols["GradeName"].AllowEditing=false;
				else
					_GridInput.Cols["GradeName"].AllowEditing=true;
				return false;
			}
			return true;
		}

		/// <summary>
		/// 处理GridInput输入项根据列名完成的操作
		/// </summary>
		/// <param name="_GridInput">GridInput控件</param>
		/// <param name="iRow">行数</param>
		/// <param name="sColName">列名</param>
		private void ChangeGridRowCol(GridInput _GridInput,int iRow,string sColName)
		{
			//在数量发生变化时
			if (sColName.Trim()=="FactInQuantity")						//处理实际数量栏
			{
				//进行计算
				decimal m_FactInQuantity=0;
				// Each column handled below has its own if block, and every null cell is read as
				// 0. Derived values of 0 are written as null so that the cell shows blank. A cell
				// whose text is not a number makes decimal.Parse throw.
				if(_GridInput[iRow,"FactInQuantity"]!=null)
					m_FactInQuantity=decimal.Parse(_GridInput[iRow,"FactInQuantity"].ToString());
				decimal m_FactPrice=0;
				if(_GridInput[iRow,"FactPrice"]!=null)
					m_FactPrice=decimal.Parse(_GridInput[iRow,"FactPrice"].ToString());
				decimal m_PlanPrice=0;
				if(_GridInput[iRow,"PlanPrice"]!=null)
					m_PlanPrice=decimal.Parse(_GridInput[iRow,"PlanPrice"].ToString());
				decimal m_ConverRate=0;
				if(_GridInput[iRow,"ConverRate"]!=null)
					m_ConverRate=decimal.Parse(_GridInput[iRow,"ConverRate"].ToString());
				decimal m_AssiQuantity=0;
				// Quantity change updates both money values and the alternate quantity. For
				// example, quantity 12, FactPrice 2.5, PlanPrice 2 and ConverRate 4 give
				// FactInMoney 30, PlanMoney 24 and AssiQuantity 3, each passed through the
				// matching CommonFunction precision helper.
				decimal m_FactInMoney=CommonFunction.MoneyDeci(m_FactInQuantity*m_FactPrice);
				if(m_FactInMoney!=0)
					_GridInput[iRow,"FactInMoney"] = m_FactInMoney;
				else
					_GridInput[iRow,"FactInMoney"] =null;
				decimal m_PlanMoney=CommonFunction.MoneyDeci(m_FactInQuantity*m_PlanPrice);
				if(m_PlanMoney!=0)
					_GridInput[iRow,"PlanMoney"] = m_PlanMoney;
				else
					_GridInput[iRow,"PlanMoney"] =null;
				// A zero conversion rate blanks AssiQuantity instead of dividing by zero.
				if(m_ConverRate==0)
					_GridInput[iRow,"AssiQuantity"] =null;
				else
				{
					m_AssiQuantity=CommonFunction.NumberDeci(m_FactInQuantity/m_ConverRate);
					if(m_AssiQuantity!=0)
						_GridInput[iRow,"AssiQuantity"] = m_AssiQuantity;
					else
						_GridInput[iRow,"AssiQuantity"] =null;
				}
			}
			// A price change only recalculates FactInMoney from quantity times price; quantity and
			// the alternate quantity stay as they are.
			if (sColName.Trim()=="FactPrice")			//处理实际单价栏
			{
				//进行计算
				decimal m_FactInQuantity=0;
				if(_GridInput[iRow,"FactInQuantity"]!=null)
					m_FactInQuantity=decimal.Parse(_GridInput[iRow,"FactInQuantity"].ToString());
				decimal m_FactPrice=0;
				if(_GridInput[iRow,"FactPrice"]!=null)
					m_FactPrice=decimal.Parse(_GridInput[iRow,"FactPrice"].ToString());
				decimal m_FactInMoney=CommonFunction.MoneyDeci(m_FactInQuantity*m_FactPrice);
				if(m_FactInMoney!=0)
					_GridInput[iRow,"FactInMoney"] = m_FactInMoney;
				else
					_GridInput[iRow,"FactInMoney"] =null;
			}
			// A money change works out the price backwards: 30 money on 12 quantity gives
			// FactPrice 2.5. With quantity 0 the price is blanked, which avoids dividing by zero.
			if (sColName.Trim()=="FactInMoney")			//处理实际金额栏
			{
				//进行计算
				decimal m_FactInQuantity=0;
				if(_GridInput[iRow,"FactInQuantity"]!=null)
					m_FactInQuantity=decimal.Parse(_GridInput[iRow,"FactInQuantity"].ToString());
				decimal m_FactInMoney=0;
				if(_GridInput[iRow,"FactInMoney"]!=null)
					m_FactInMoney=decimal.Parse(_GridInput[iRow,"FactInMoney"].ToString());
				if(m_FactInQuantity==0)
					_GridInput[iRow,"FactPrice"] =null;
				else
				{
					decimal m_FactPrice=CommonFunction.UnitPriceDeci(m_FactInMoney/m_FactInQuantity);
					if(m_FactPrice!=0)
						_GridInput[iRow,"FactPrice"] = m_FactPrice;
					else
						_GridInput[iRow,"FactPrice"] =null;
				}
			}
			//当发生改变的列是换算数量时
			if (sColName.Trim()=="AssiQuantity")		//处理换算数量栏
			{
				//获取是否允许换算调整
				string strIsFloat="";
				// IsFloat is matched as the text "False" or "True"; any other value, including a
				// null cell read as "", skips the switch and changes nothing.
				if(_GridInput[iRow,"IsFloat"]!=null)
					strIsFloat=_GridInput[iRow,"IsFloat"].ToString().Trim();
				decimal m_AssiQuantity=0;
				if(_GridInput[iRow,"AssiQuantity"]!=null)
					m_AssiQuantity=decimal.Parse(_GridInput[iRow,"AssiQuantity"].ToString());
				decimal m_ConverRate=0;
				if(_GridInput[iRow,"ConverRate"]!=null)
					m_ConverRate=decimal.Parse(_GridInput[iRow,"ConverRate"].ToString());
				decimal m_FactPrice=0;
				if(_GridInput[iRow,"FactPrice"]!=null)
					m_FactPrice=decimal.Parse(_GridInput[iRow,"FactPrice"].ToString());
				decimal m_PlanPrice=0;
				if(_GridInput[iRow,"PlanPrice"]!=null)
					m_PlanPrice=decimal.Parse(_GridInput[iRow,"PlanPrice"].ToString());
				decimal m_FactInMoney=0;
				decimal m_FactInQuantity=0;
				decimal m_PlanMoney=0;
					// With no conversion rate, the typed alternate quantity is discarded and the
					// method returns, because no quantity can be derived from it.
					if(m_ConverRate==0)
					{
						_GridInput[iRow,"AssiQuantity"] =null;
						return;
					}
					switch (strIsFloat)
					{
					// Fixed conversion: quantity equals AssiQuantity times ConverRate, so 3 × 4
					// gives 12, and both money values follow from the new quantity.
					case "False":	//按换算率重新计算实际数量
						m_FactInQuantity=CommonFunction.NumberDeci(m_AssiQuantity*m_ConverRate);
						if(m_FactInQuantity!=0)
							_GridInput[iRow,"FactInQuantity"] = m_FactInQuantity;
						else
							_GridInput[iRow,"FactInQuantity"] =null;
						if(m_FactInQuantity==0)
							_GridInput[iRow,"FactInMoney"] =null;
						else
						{
							m_FactInMoney=CommonFunction.MoneyDeci(m_FactInQuantity*m_FactPrice);
							if(m_FactInMoney!=0)
								_GridInput[iRow,"FactInMoney"] = m_FactInMoney;
							else
								_GridInput[iRow,"FactInMoney"] =null;
						}
						m_PlanMoney=CommonFunction.MoneyDeci(m_FactInQuantity*m_PlanPrice);
						if(m_PlanMoney!=0)
							_GridInput[iRow,"PlanMoney"] = m_PlanMoney;
						else
							_GridInput[iRow,"PlanMoney"] =null;
						break;
					// Floating conversion keeps an existing non-zero quantity and recalculates the
					// rate instead.
					case "True":		//以实际数量为准计算换算率
						if(_GridInput[iRow,"FactInQuantity"]!=null)
							m_FactInQuantity=decimal.Parse(_GridInput[iRow,"FactInQuantity"].ToString());
						// When no quantity exists yet, it is derived exactly as in the fixed case,
						// and the rate is left unchanged.
						if(m_FactInQuantity==0)	//实际数量不能为零
						{
							m_FactInQuantity=CommonFunction.NumberDeci(m_AssiQuantity*m_ConverRate);
							if(m_FactInQuantity!=0)
								_GridInput[iRow,"FactInQuantity"] = m_FactInQuantity;
							else
								_GridInput[iRow,"FactInQuantity"] =null;
							if(m_FactInQuantity==0)
								_GridInput[iRow,"FactInMoney"] =null;
							else
							{
								m_FactInMoney=CommonFunction.MoneyDeci(m_FactInQuantity*m_FactPrice);
								if(m_FactInMoney!=0)
									_GridInput[iRow,"FactInMoney"] = m_FactInMoney;
								else
									_GridInput[iRow,"FactInMoney"] =null;
							}
							m_PlanMoney=CommonFunction.MoneyDeci(m_FactInQuantity*m_PlanPrice);
							if(m_PlanMoney!=0)
								_GridInput[iRow,"PlanMoney"] = m_PlanMoney;
							else
								_GridInput[iRow,"PlanMoney"] =null;
							break;
						}
						// The new rate is quantity divided by alternate quantity and is not passed
						// through a precision helper; quantity 12 and AssiQuantity 5 store 2.4.
						if(m_AssiQuantity!=0)
							_GridInput[iRow,"ConverRate"] =m_FactInQuantity/m_AssiQuantity;
						else
							_GridInput[iRow,"ConverRate"] =null;
						break;
					}
			}
			//当发生改变的列是换算单位时
			if (sColName.Trim()=="AssiUnitCode" || sColName.Trim()=="AssiUnitName")		//处理换算单位栏
			{
				// A change of the alternate unit recalculates AssiQuantity from the row's current
				// quantity and ConverRate; quantity 12 with rate 3 gives 4.
				decimal m_FactInQuantity=0;
				if(_GridInput[iRow,"FactInQuantity"]!=null)
					m_FactInQuantity=decimal.Parse(_GridInput[iRow,"FactInQuantity"].ToString());
				decimal m_ConverRate=0;
				if(_GridInput[iRow,"ConverRate"]!=null)
					m_ConverRate=decimal.Parse(_GridInput[iRow,"ConverRate"].ToString());
				decimal m_AssiQuantity=0;
				if(m_ConverRate==0)
					_GridInput[iRow,"AssiQuantity"] =null;
				else
				{
					m_AssiQuantity=CommonFunction.NumberDeci(m_FactInQuantity/m_ConverRate);
					if(m_AssiQuantity!=0)
						_GridInput[iRow,"AssiQuantity"] = m_AssiQuantity;
					else
						_GridInput[iRow,"AssiQuantity"] =null;
				}
			}
			//当发生变化的列是物料时
			if (sColName.Trim()=="MaterialCode")
			{
				// After a material is chosen, the row is normalised: a zero plan price is blanked,
				// PlanMoney and AssiQuantity are recalculated, non-batch rows lose their batch
				// number, and the expiry date is set.
				decimal m_PlanPrice=0;
				if(_GridInput[iRow,"PlanPrice"]!=null)
					m_PlanPrice=decimal.Parse(_GridInput[iRow,"PlanPrice"].ToString());
				if(m_PlanPrice==0)
					_GridInput[iRow,"PlanPrice"] =null;
				decimal m_FactInQuantity=0;
				if(_GridInput[iRow,"FactInQuantity"]!=null)
					m_FactInQuantity=decimal.Parse(_GridInput[iRow,"FactInQuantity"].ToString());
				decimal m_ConverRate=0;
				if(_GridInput[iRow,"ConverRate"]!=null)
					m_ConverRate=decimal.Parse(_GridInput[iRow,"ConverRate"].ToString());
				decimal m_AssiQuantity=0;
				decimal m_PlanMoney=CommonFunction.MoneyDeci(m_FactInQuantity*m_PlanPrice);
				if(m_PlanMoney!=0)
					_GridInput[iRow,"PlanMoney"] = m_PlanMoney;
				else
					_GridInput[iRow,"PlanMoney"] =null;
				if(m_ConverRate==0)
					_GridInput[iRow,"AssiQuantity"] =null;
				else
				{
					m_AssiQuantity=CommonFunction.NumberDeci(m_FactInQuantity/m_ConverRate);
					if(m_AssiQuantity!=0)
						_GridInput[iRow,"AssiQuantity"] = m_AssiQuantity;
					else
						_GridInput[iRow,"AssiQuantity"] =null;
				}
				//判断是否批号管理
				bool IsBatchManage=false;
				if(_GridInput[iRow,"IsBatchManage"]!=null)
					IsBatchManage= (_GridInput[iRow,"IsBatchManage"].ToString()=="True" ? true:false);
				if(!IsBatchManage)
					_GridInput[iRow,"ProductNumber"]=null;

				//效期至
				if (_GridInput[iRow,"ValidityDay"]!=null)
				{
					// ValidityDay is a number of days. A ProductDate plus 30 gives the date 30
					// days later, written in the current culture's short date format.
					double dValidityDay=double.Parse(_GridInput[iRow,"ValidityDay"].ToString());
					//处理0天有效期
					if (dValidityDay==0)
					{
						// A validity of 0 days is treated as no validity, so both the day count
						// and the expiry date are blanked.
						_GridInput[iRow,"ValidityDay"]=null;
						_GridInput[iRow,"InValidityDate"]=null;
					}
					else if (_GridInput[iRow,"ProductDate"]!=null && _GridInput[iRow,"ProductDate"].ToString()!="")
					{
						DateTime pDate=System.DateTime.Parse(_GridInput[iRow,"ProductDate"].ToString());
						_GridInput[iRow,"InValidityDate"]= pDate.AddDays(dValidityDay).ToShortDateString();
					}
				}
				else
				{
					_GridInput[iRow,"ValidityDay"]=null;
					_GridInput[iRow,"InValidityDate"]=null;
				}
				//清除零值
				if(_GridInput[iRow,"Proportion"]==null || decimal.Parse(_GridInput[iRow,"Proportion"].ToString())==0)
					_GridInput[iRow,"Proportion"]=null;
				// Zero Proportion, Concentration and BaseConcentration values are blanked; the
				// null test comes first, so decimal.Parse never sees a null cell.
				if(_GridInput[iRow,"Concentration"]==null || decimal.Parse(_GridInput[iRow,"Concentration"].ToString())==0)
					_GridInput[iRow,"Concentration"]=null;
				if(_GridInput[iRow,"BaseConcentration"]==null || decimal.Parse(_GridInput[iRow,"BaseConcentration"].ToString())==0)
					_GridInput[iRow,"BaseConcentration"]=null;

			}
			//生产日期发生变化，存在有效期，计算有效至期限
			if (sColName.Trim()=="ProductDate")
			{
				// The expiry date is recalculated only when a product date exists and the validity
				// is not zero; otherwise it is cleared. Unlike the material path, this branch
				// writes the date as invariant yyyy-MM-dd.
				double dValidityDay=0;
				if(_GridInput[iRow,"ValidityDay"]!=null)
					dValidityDay=double.Parse(_GridInput[iRow,"ValidityDay"].ToString());
				if(_GridInput[iRow,"ProductDate"]!= null && _GridInput[iRow,"ProductDate"].ToString()!="" && dValidityDay!=0)
				{
					DateTime dy=System.DateTime.Parse(_GridInput[iRow,"ProductDate"].ToString());
					DateTime dy1=dy.AddDays(dValidityDay);
					_GridInput[iRow,"InValidityDate"] =dy1.ToString("yyyy-MM-dd",System.Globalization.DateTimeFormatInfo.InvariantInfo);
				}
				else
					_GridInput[iRow,"InValidityDate"] =null;
			}

			//当发生改变的列是浓度,剂量和比例时
			if (sColName.Trim()=="Concentration" || sColName.Trim()=="Volume" || sColName.Trim()=="Proportion")
			{
				//获取物料的基准浓度、浓度、剂量和比例
				decimal o_Baseconcentration=0;		//物料的基准浓度
				// A zero or missing BaseConcentration stays 0 and so counts as different from 100.
				if(_GridInput[iRow,"BaseConcentration"]!=null && decimal.Parse(_GridInput[iRow,"BaseConcentration"].ToString())!=0 )
					o_Baseconcentration=decimal.Parse(_GridInput[iRow,"BaseConcentration"].ToString());
				decimal o_concentration=0;			//物料的浓度
				if(_GridInput[iRow,"Concentration"]!=null)
					o_concentration=decimal.Parse(_GridInput[iRow,"Concentration"].ToString());
				decimal o_Volume=0;				//物料的剂量
				if(_GridInput[iRow,"Volume"]!=null)
					o_Volume=decimal.Parse(_GridInput[iRow,"Volume"].ToString());
				decimal o_Proportion=0;			//物料的比例
				if(_GridInput[iRow,"Proportion"]!=null)
					o_Proportion=decimal.Parse(_GridInput[iRow,"Proportion"].ToString());
				//计算物料的实际数量
				decimal t_FactInQuantity=0;
				// Only a base concentration of exactly 100 brings Concentration into the formula.
				// For example, Volume 500 and Proportion 4 give 500 × 4 / 1000 = 2; with base 100
				// and Concentration 50, the result is 50 / 100 × 500 × 4 / 1000 = 1.
				if(o_Baseconcentration!=100)
					t_FactInQuantity=CommonFunction.NumberDeci(o_Volume*o_Proportion/1000);
				else
					t_FactInQuantity=CommonFunction.NumberDeci(o_concentration/100*o_Volume*o_Proportion/1000);
				// A result of zero returns early, leaving the previous quantity, money and
				// alternate quantity as they were.
				if(t_FactInQuantity!=0)
				{
					_GridInput[iRow,"FactInQuantity"] =t_FactInQuantity.ToString();
					// Reading the value back from the grid means the money and alternate quantity
					// below use the quantity exactly as the cell stores it.
					t_FactInQuantity=decimal.Parse(_GridInput[iRow,"FactInQuantity"].ToString());
				}
				else
					return;
				//计算物料的换算数量
				decimal m_ConverRate=0;
				if(_GridInput[iRow,"ConverRate"]!=null)
					m_ConverRate=decimal.Parse(_GridInput[iRow,"ConverRate"].ToString());
				decimal m_FactPrice=0;
				if(_GridInput[iRow,"FactPrice"]!=null)
					m_FactPrice=decimal.Parse(_GridInput[iRow,"FactPrice"].ToString());
				decimal m_PlanPrice=0;
				if(_GridInput[iRow,"PlanPrice"]!=null)
					m_PlanPrice=decimal.Parse(_GridInput[iRow,"PlanPrice"].ToString());
				decimal t_FactInMoney=0;
				decimal t_PlanMoney=0;
				decimal t_AssiQuantity=0;
				if(t_FactInQuantity==0)
					_GridInput[iRow,"FactInMoney"] =null;
				else
				{
					t_FactInMoney=CommonFunction.MoneyDeci(t_FactInQuantity*m_FactPrice);
					if(t_FactInMoney!=0)
						_GridInput[iRow,"FactInMoney"] = t_FactInMoney;
					else
						_GridInput[iRow,"FactInMoney"] =null;
				}
				// The plan money and alternate quantity below use the same formulas as a direct
				// quantity edit, based on the newly derived quantity.
				t_PlanMoney=CommonFunction.MoneyDeci(t_FactInQuantity*m_PlanPrice);
				if(t_PlanMoney!=0)
					_GridInput[iRow,"PlanMoney"] = t_PlanMoney;
				else
					_GridInput[iRow,"PlanMoney"] =null;
				if(m_ConverRate==0)
					_GridInput[iRow,"AssiQuantity"] =null;
				else
				{
					t_AssiQuantity=CommonFunction.NumberDeci(t_FactInQuantity/m_ConverRate);
					if(t_AssiQuantity!=0)
						_GridInput[iRow,"AssiQuantity"] = t_AssiQuantity;
					else
						_GridInput[iRow,"AssiQuantity"] =null;
				}
			}
		}
		#endregion
	}
}
