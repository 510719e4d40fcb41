/*
 * Scenario tests covering startup modes, grid lookups and calculations, warehouse and column
 * rules, save checks, add, edit, delete, check and paging, rights, save failure, help and exit.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Win.UserControl;

namespace PTMS.Tests
{
	/// <summary>
	/// 液体产品入库单的各项操作，经真实的启动、窗体和工具栏
	/// </summary>
	public class Chhs_LiquidProductBillTest : BillTest
	{
		[Fact]
		public void StartOpensNewBillCopyOrQuery()
		{
			this.Open("admin");
			Assert.Equal(0, this.frm.OperationState);
			Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), this.Field("BillDate"));
			// A new bill in a fresh database gets a code made of YT, the current year and month,
			// and serial 0001.
			Assert.Equal("YT" + DateTime.Today.ToString("yyyyMM") + "0001", this.Field("InOutCode"));
			string sID = this.SaveNewBill();
			this.Click("CheckButton");
			// Each form is disposed before the next Open, so lookups see only the new one.
			this.frm.Dispose();

			this.Open("admin", sID);
			// A key argument without a mode opens the bill in browse mode, with its saved check
			// data.
			Assert.Equal(2, this.frm.OperationState);
			Assert.Equal("管理员", this.Field("CheckerName"));
			Assert.Equal("乙醇", this.Cell(1, "MaterialName"));
			this.frm.Dispose();

			this.Open("admin", sID, "Copy");
			Assert.Equal(0, this.frm.OperationState);
			// Copy keeps the detail lines but gives a new key and blanks the check fields.
			Assert.NotEqual(sID, this.Field("InOutMainID"));
			Assert.Equal("", this.Field("Checker"));
			Assert.Equal("", this.Field("CheckerName"));
			Assert.Equal("乙醇", this.Cell(1, "MaterialName"));
			this.frm.Dispose();

			this.Open("admin", sID, "Query");
			// Query mode hides the editing buttons and leaves Exit.
			Assert.False(this.Button("AddButton").Visible);
			Assert.True(this.Button("ExitButton").Visible);
			this.frm.Dispose();

			// An unknown user gets no form, only the user-not-found message.
			Assert.Null(this.Open("nobody"));
			Assert.Equal("用户编号不存在！", this.LastMessage);
		}

		[Fact]
		public void GridEntryFillsRowAndMoney()
		{
			this.Open("admin");
			this.Type(1, "MaterialCode", "M001");
			Assert.Equal("液碱", this.Cell(1, "MaterialName"));
			Assert.Equal("True", this.Cell(1, "IsBatchManage"));
			this.Type(1, "FactInQuantity", "400");
			this.Type(1, "FactPrice", "3");
			// Money is quantity times price: 400 × 3 = 1200.
			Assert.Equal(1200m, this.Number(1, "FactInMoney"));
			Assert.Equal(1000m, this.Number(1, "PlanMoney"));
			Assert.Equal(2m, this.Number(1, "AssiQuantity"));
			// One filled row plus the trailing empty row gives a RowCount of 2.
			Assert.Equal(1, this.Grid.AvailabilityDataRows);
			Assert.Equal(2, this.Grid.RowCount);
			this.Type(1, "MaterialCode", "X9");
			Assert.Null(this.Grid[1, "MaterialName"]);
			// An unknown code blanks the name and records Empty for row 1.
			Assert.Equal("Empty", this.Grid.Colmns["MaterialName"].ValidityValue["{1}"]);
			this.Type(1, "MaterialCode", "M003");
			// Inserting above row 1 moves row 1's recorded value to key {2}, leaving {1} unset.
			this.Grid.ContextMenu.MenuItems[0].PerformClick();
			Assert.Null(this.Grid.Colmns["MaterialName"].ValidityValue["{1}"]);
			Assert.Equal(this.Cell(2, "MaterialName"), this.Grid.Colmns["MaterialName"].ValidityValue["{2}"]);
		}

		[Fact]
		public void CalculationsOfChangeGridRowCol()
		{
			this.Open("admin");
			this.Type(1, "MaterialCode", "M001");
			this.Type(1, "FactInQuantity", "400");
			this.Type(1, "FactInMoney", "1000");
			// Price is money over quantity: 1000 / 400 = 2.5.
			Assert.Equal(2.5m, this.Number(1, "FactPrice"));
			this.Type(1, "AssiQuantity", "3");
			// An auxiliary quantity of 3 gives 600, matching 400 for 2 earlier (200 per auxiliary
			// unit); money is recomputed at the kept price, 600 × 2.5 = 1500.
			Assert.Equal(600m, this.Number(1, "FactInQuantity"));
			Assert.Equal(1500m, this.Number(1, "FactInMoney"));
			this.Type(1, "ProductDate", "2026-01-01");
			Assert.Equal("2026-06-30", this.Cell(1, "InValidityDate"));
			this.Type(1, "Concentration", "50");
			this.Type(1, "Volume", "2000");
			this.Type(1, "Proportion", "3");
			// Concentration, volume and proportion together recompute the quantity.
			Assert.Equal(3m, this.Number(1, "FactInQuantity"));

			this.Type(2, "MaterialCode", "M002");
			this.Type(2, "FactInQuantity", "500");
			this.Type(2, "AssiQuantity", "4");
			// The conversion rate is quantity over auxiliary quantity: 500 / 4 = 125.
			Assert.Equal(125m, this.Number(2, "ConverRate"));
			Assert.Null(this.Grid[2, "ValidityDay"]);
			this.Type(2, "AssiUnitName", "kg");
			// A unit typed as a code is replaced by its looked-up name, and the auxiliary quantity
			// stays 4.
			Assert.Equal("千克", this.Cell(2, "AssiUnitName"));
			Assert.Equal(4m, this.Number(2, "AssiQuantity"));
		}

		[Fact]
		public void WarehouseEntryAndClearing()
		{
			this.Open("admin");
			this.Enter("WareHouseCode", "01");
			// Warehouse 01 manages areas, so the header lookup sets the area flag.
			Assert.Equal("原料库", this.Field("WareHouseName"));
			Assert.Equal("True", this.Field("IsMaterialAreaManage"));
			this.Type(1, "MaterialCode", "M003");
			this.Type(1, "MaterialAreaName", "0102");
			// An area code typed into the name column resolves to both name and code.
			Assert.Equal("B区", this.Cell(1, "MaterialAreaName"));
			Assert.Equal("0102", this.Cell(1, "MaterialAreaCode"));
			// Clearing the warehouse clears its name and the row's area cells, and locks the area
			// column.
			this.Enter("WareHouseCode", "");
			Assert.Equal("", this.Field("WareHouseName"));
			Assert.Null(this.Grid[1, "MaterialAreaCode"]);
			Assert.Null(this.Grid[1, "MaterialAreaName"]);
			Assert.False(this.Grid.Cols["MaterialAreaName"].AllowEditing);
		}

		[Fact]
		public void ColumnEditingRules()
		{
			this.Open("admin");
			this.Enter("WareHouseCode", "02");
			this.Type(1, "MaterialCode", "M001");
			this.Type(2, "MaterialCode", "M003");
			// Batch numbers are editable only for batch-managed materials: M001 allows one, M003
			// does not.
			Assert.True(this.Type(1, "ProductNumber", "B1"));
			Assert.False(this.Type(2, "ProductNumber", "B2"));
			// Warehouse 02 does not manage areas, so the area column is locked.
			Assert.False(this.Type(1, "MaterialAreaName", "A区"));
			Assert.True(this.Type(1, "GradeName", "G1"));
			this.Enter("ApplyIOCode", "SQ01");
			// Once an application code is entered, the grade column is locked.
			Assert.False(this.Type(2, "GradeName", "G2"));
		}

		[Fact]
		public void SaveChecksHeaderAndRows()
		{
			this.Open("admin");
			this.Click("SaveButton");
			// Save checks the header first, then each row in order, showing one message per
			// attempt.
			Assert.Equal("\"仓库编号\"不能为空！", this.messages[0]);
			this.Enter("WareHouseCode", "01");
			this.Type(1, "MaterialCode", "M001");
			this.Click("SaveButton");
			Assert.Equal("第(1)行,\"批号\"不能为空！", this.messages[1]);
			this.Type(1, "ProductNumber", "B1");
			this.Click("SaveButton");
			Assert.Equal("第(1)行,\"货区\"不能为空！", this.messages[2]);
			this.Type(1, "MaterialAreaName", "A区");
			this.Type(2, "MaterialCode", "M002");
			this.Type(2, "MaterialAreaName", "A区");
			this.Click("SaveButton");
			Assert.Equal("第(2)行,\"包装形式\"不能为空！", this.messages[3]);
			this.Type(2, "PackageName", "铁桶");
			this.Click("SaveButton");
			Assert.Equal("第(2)行,\"等级\"不能为空！", this.messages[4]);
			this.Type(2, "GradeName", "一等品");
			this.answers.Enqueue("No");
			this.Click("SaveButton");
			// Answering No cancels the save and keeps new mode; answering Yes saves and switches
			// to browse mode.
			Assert.Equal("第(2)行,物料默认仓库与单据录入仓库不一致,是否继续？", this.messages[5]);
			Assert.Equal(0, this.frm.OperationState);
			this.answers.Enqueue("Yes");
			this.Click("SaveButton");
			Assert.Equal(2, this.frm.OperationState);
			string sID = this.Field("InOutMainID");
			this.frm.Dispose();
			this.Open("admin", sID);
			Assert.Equal("B1", this.Cell(1, "ProductNumber"));
			Assert.Equal("铁桶", this.Cell(2, "PackageName"));
			// The grade name lookup stored grade code G1 with the row.
			Assert.Equal("G1", this.Cell(2, "GradeCode"));
		}

		[Fact]
		public void AddUpdateQuitDelete()
		{
			this.Open("admin");
			// Update is disabled while a new bill is unsaved.
			Assert.True(this.Button("UpdateButton").Enabled == false);
			string sFirst = this.SaveNewBill();
			Assert.True(this.Button("AddButton").Enabled);
			this.Click("AddButton");
			Assert.Equal(0, this.frm.OperationState);
			Assert.Equal("", this.Field("WareHouseCode"));
			// Add clears the form down to a single empty grid row.
			Assert.Equal(1, this.Grid.RowCount);
			string sSecond = this.SaveNewBill();
			Assert.NotEqual(sFirst, sSecond);

			this.Click("UpdateButton");
			Assert.Equal(1, this.frm.OperationState);
			this.Enter("Remark", "changed");
			this.Click("QuitButton");
			Assert.Equal(2, this.frm.OperationState);
			// Quit from edit reloads the saved bill, dropping the unsaved remark.
			Assert.Equal("", this.Field("Remark"));
			this.Click("UpdateButton");
			this.Type(1, "FactInQuantity", "20");
			this.answers.Enqueue("Yes");
			this.Click("SaveButton");
			Assert.Equal(2, this.frm.OperationState);
			this.Click("QuitButton");
			// Saving an edit returns to browse mode, and the saved quantity survives Quit.
			Assert.Equal(20m, this.Number(1, "FactInQuantity"));
			Assert.Equal(1, this.Grid.AvailabilityDataRows);

			this.answers.Enqueue("No");
			this.Click("DelButton");
			// Answering No to the delete question keeps the bill.
			Assert.Equal(sSecond, this.Field("InOutMainID"));
			this.answers.Enqueue("Yes");
			this.Click("DelButton");
			// Deleting the last bill moves to the previous one, since there is no next.
			Assert.Equal(sFirst, this.Field("InOutMainID"));
			this.answers.Enqueue("Yes");
			this.Click("DelButton");
			// Deleting the only bill left leaves no current bill and blank inputs.
			Assert.Equal("", this.Field("InOutMainID"));
			this.Click("UpdateButton");
			Assert.Equal("当前无可操作的单据！", this.LastMessage);
		}

		[Fact]
		public void CheckAndAbandonCheck()
		{
			this.Open("admin");
			string sID = this.SaveNewBill();
			this.Click("CheckButton");
			Assert.Equal("管理员", this.Field("CheckerName"));
			// A checked bill disables Check and refuses both update and delete.
			Assert.False(this.Button("CheckButton").Enabled);
			this.Click("UpdateButton");
			Assert.Equal("当前单据已审核,不能修改！", this.LastMessage);
			this.Click("DelButton");
			Assert.Equal("当前单据已审核,不能删除！", this.LastMessage);
			this.frm.Dispose();
			this.Open("admin", sID);
			Assert.Equal("admin", this.Field("Checker"));
			// Abandoning the check clears the checker, and reopening shows Check enabled again.
			this.Click("AbandonCheckButton");
			Assert.Equal("", this.Field("CheckerName"));
			this.frm.Dispose();
			this.Open("admin", sID);
			Assert.Equal("", this.Field("Checker"));
			Assert.True(this.Button("CheckButton").Enabled);
		}

		[Fact]
		public void NavigationWalksSavedBills()
		{
			this.Open("admin");
			string s1 = this.SaveNewBill();
			this.Click("AddButton");
			string s2 = this.SaveNewBill();
			this.Click("AddButton");
			string s3 = this.SaveNewBill();
			this.Click("HeadRowButton");
			Assert.Equal(s1, this.Field("InOutMainID"));
			this.Click("TopRowButton");
			// Previous from the first bill stays on it.
			Assert.Equal(s1, this.Field("InOutMainID"));
			this.Click("DownRowButton");
			Assert.Equal(s2, this.Field("InOutMainID"));
			this.Click("CheckButton");
			// Checking s2 moves the form on to the next bill, s3.
			Assert.Equal(s3, this.Field("InOutMainID"));
			this.Click("DownRowButton");
			Assert.Equal(s3, this.Field("InOutMainID"));
			this.Click("TopRowButton");
			// Going back to s2 shows its checker.
			Assert.Equal("管理员", this.Field("CheckerName"));
			this.Click("EndRowButton");
			Assert.Equal(s3, this.Field("InOutMainID"));
		}

		[Fact]
		public void RightsAreRequired()
		{
			this.Open("clerk");
			string sID = this.SaveNewBill();
			this.Click("CheckButton");
			// Without the check right the check is refused, while update still works.
			Assert.Equal("您没有该功能的操作权限！", this.LastMessage);
			Assert.Equal("", this.Field("CheckerName"));
			this.Click("UpdateButton");
			Assert.Equal(1, this.frm.OperationState);
		}

		[Fact]
		public void SaveFailureShowsMessage()
		{
			this.Open("admin");
			string sCode = this.Field("InOutCode");
			this.SaveNewBill();
			this.Click("AddButton");
			this.Enter("InOutCode", sCode);
			this.SaveNewBill();
			// Reusing an existing code fails on the database's unique constraint; the error text
			// is shown and the form stays in new mode.
			Assert.Contains("UNIQUE", this.LastMessage);
			Assert.Equal(0, this.frm.OperationState);
		}

		[Fact]
		public void HelpAndExit()
		{
			this.Open("admin");
			// F1 is sent straight to OnKeyDown, and the help lists each tagged button as text, tab
			// and tooltip.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.frm, new object[] { new KeyEventArgs(Keys.F1) });
			Assert.Contains("保存\t保存单据(F6)", this.messages[0]);
			this.Click("ExitButton");
			// Exit closes and disposes the form.
			Assert.True(this.frm.IsDisposed);
		}
	}
}
