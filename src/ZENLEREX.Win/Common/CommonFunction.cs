/*
 * Rounds amounts, quantities and unit prices to the decimal places held in the account settings,
 * and checks whether the current operator holds a given function right, warning when they do not.
 */
using System;
using System.Windows.Forms;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 公用函数：按账套设置的小数位取整，功能权限
	/// </summary>
	public class CommonFunction
	{
		public static decimal MoneyDeci(decimal d)
		{
			return Deci(d, "MoneyDeci");
		}

		public static decimal NumberDeci(decimal d)
		{
			return Deci(d, "NumberDeci");
		}

		public static decimal UnitPriceDeci(decimal d)
		{
			return Deci(d, "UnitPriceDeci");
		}

		private static decimal Deci(decimal d, string sAccCode)
		{
			// The number of places is parsed from the setting text, so a non-integer setting makes
			// int.Parse throw; midpoints round away from zero, e.g. 2.345 at 2 places gives 2.35
			// and -2.345 gives -2.35.
			return Math.Round(d, int.Parse(StaticVariable.GetAccInformation(sAccCode)), MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// 操作员是否拥有该功能权限，没有时提示
		/// </summary>
		public static bool Security(string sAppCode)
		{
			// The parameter callback returns the operator code for the UserCode parameter and the
			// function code for any other name.
			if (DataBase.Query("SELECT AppCode FROM UserRight WHERE UserCode=@UserCode AND AppCode=@AppCode",
				name => name == "UserCode" ? StaticVariable.OperationUserCode : sAppCode).Rows.Count > 0)
				return true;
			MessageBox.Show("您没有该功能的操作权限！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}
	}
}
