using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Client.Chhs;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PTMS.Tests
{
	public class BillTest
	{
		[Fact]
		public void StartOpensNewBill()
		{
			Chhs_LiquidProductBill frm = Program.Start(new string[] { "admin" });
			frm.Show();
			Application.DoEvents();
			Assert.Equal(0, frm.OperationState);
			Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), frm.FindControl("BillDate").Text);
			frm.Close();
		}
	}
}
