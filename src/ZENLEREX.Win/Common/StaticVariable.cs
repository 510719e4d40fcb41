/*
 * Holds process-wide operator settings and a cached copy of the AccInformation table, which is
 * loaded on first use and reloaded only by RefreshAccInformation.
 */
using System;
using System.Data;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 系统全局变量：操作员与账套设置
	/// </summary>
	public class StaticVariable
	{
		#region 变量
		public static string MessageBoxTitle = "PTMS";
		public static string OperationUserCode = "";
		public static string OperationUserName = "";
		private static DataTable dtAccInformation = null;
		#endregion

		public static DateTime NewDateTime
		{
			get { return DateTime.Now; }
		}

		/// <summary>
		/// 重新读取账套设置
		/// </summary>
		public static void RefreshAccInformation()
		{
			dtAccInformation = DataBase.Query("SELECT AccCode, AccValue FROM AccInformation", null);
		}

		/// <summary>
		/// 取账套设置值，无此设置时为空串
		/// </summary>
		public static string GetAccInformation(string sAccCode)
		{
			// Changes made in the database are not seen until RefreshAccInformation runs again. An
			// unknown code gives an empty string.
			if (dtAccInformation == null) RefreshAccInformation();
			foreach (DataRow dr in dtAccInformation.Rows)
				if (dr["AccCode"].ToString() == sAccCode) return dr["AccValue"].ToString();
			return string.Empty;
		}
	}
}
