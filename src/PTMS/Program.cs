/*
 * Starts the bill client from its command-line arguments. Start looks up the operator named by the
 * first argument, stores their code and name in StaticVariable, and builds the bill form with its
 * mode set from the optional key and mode arguments. Main runs that form only when Start did not
 * return null.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.Chhs
{
	/// <summary>
	/// 程序入口：PTMS.exe 用户编号 [单据主键 [Copy|Query]]
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Chhs_LiquidProductBill frm = Start(args);
			if (frm != null) Application.Run(frm);
		}

		/// <summary>
		/// 按用户编号登录并建立单据窗口：无单据主键时为新增状态，有则浏览该单（Copy为复制新增，Query为只读查询）；
		/// 用户编号不存在时提示并返回null
		/// </summary>
		public static Chhs_LiquidProductBill Start(string[] args)
		{
			// With no arguments the parameter is given null rather than indexing past the array.
			DataTable dt = DataBase.Query("SELECT UserCode, UserName FROM Users WHERE UserCode=@Value", name => args.Length > 0 ? args[0] : null);
			if (dt.Rows.Count == 0)
			{
				MessageBox.Show("用户编号不存在！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
			StaticVariable.OperationUserCode = dt.Rows[0]["UserCode"].ToString();
			StaticVariable.OperationUserName = dt.Rows[0]["UserName"].ToString();
			Chhs_LiquidProductBill frm = new Chhs_LiquidProductBill();
			string sMode = args.Length > 2 ? args[2] : "";
			// Example: arguments admin, 5, Copy give Copy true, QueryState 0 and OperationState 0,
			// yet the condition below is still set, so the form can load bill 5 as a copy; with
			// Query instead, OperationState becomes 2.
			frm.Copy = sMode == "Copy";
			frm.QueryState = sMode == "Query" ? 1 : 0;
			frm.OperationState = args.Length > 1 && !frm.Copy ? 2 : 0;
			if (args.Length > 1) frm.QueryCondition = DataBase.Condition(frm.QueryConditionObjectCode, args[1]);
			return frm;
		}
	}
}
