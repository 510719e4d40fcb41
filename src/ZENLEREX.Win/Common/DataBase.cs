/*
 * Opens the SQLite file named by the DataBase app setting in the application folder, and runs
 * PTMS.sql once if that file did not exist yet. Query and Operation each open their own
 * connection. Both build commands through Command, which binds every @name in the SQL by asking a
 * callback for its value. Operation reads the steps for an operation code from ServerOperation in
 * Sort order and runs all of them in one transaction. It gathers SELECT results into a new DataSet
 * and turns any exception into an Exception table.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 数据库访问：SQLite 数据库（App.config 的 DataBase），不存在时按 PTMS.sql 建立；
	/// 服务器操作按编号取 ServerOperation 中的语句，在一个事务中执行
	/// </summary>
	public class DataBase
	{
		private static SqliteConnection Open()
		{
			string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataBase"]);
			// The existence check must come before conn.Open, because opening creates the file and
			// it would then look as if it already existed.
			bool bNew = !File.Exists(sPath);
			SqliteConnection conn = new SqliteConnection("Data Source=" + sPath);
			conn.Open();
			if (bNew)
				new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PTMS.sql")), conn).ExecuteNonQuery();
			return conn;
		}

		/// <summary>
		/// 建立语句，参数@Name的值由param按名取得
		/// </summary>
		private static SqliteCommand Command(SqliteConnection conn, string sSql, Func<string, object> param)
		{
			SqliteCommand cmd = new SqliteCommand(sSql, conn);
			// Each distinct @name is added once. The parameter keeps its @, while the callback
			// gets the bare name, so @Code asks param for "Code". A null param or a null answer
			// binds DBNull.
			foreach (Match m in Regex.Matches(sSql, @"@(\w+)"))
				if (!cmd.Parameters.Contains(m.Value))
					cmd.Parameters.AddWithValue(m.Value, (param == null ? null : param(m.Groups[1].Value)) ?? DBNull.Value);
			return cmd;
		}

		private static DataTable Fill(SqliteCommand cmd, string sTableName)
		{
			DataTable dt = new DataTable(sTableName);
			new SqliteDataAdapter(cmd).Fill(dt);
			return dt;
		}

		/// <summary>
		/// 查询
		/// </summary>
		public static DataTable Query(string sSql, Func<string, object> param)
		{
			using (SqliteConnection conn = Open())
				return Fill(Command(conn, sSql, param), "Table");
		}

		/// <summary>
		/// 条件表（Name, Value）
		/// </summary>
		public static DataTable Condition(string sName, object oValue)
		{
			DataTable dt = new DataTable("Condition");
			dt.Columns.Add("Name");
			dt.Columns.Add("Value");
			dt.Rows.Add(sName, oValue);
			return dt;
		}

		/// <summary>
		/// 执行服务器操作：绑定到ds中某表的语句逐行执行，以该行各列为参数；
		/// 条件表（Name, Value）给出其余参数；SELECT 的结果以该表名返回。
		/// 失败时返回false，结果的首表"Exception"含列"Message"
		/// </summary>
		public static bool Operation(string sOperationCode, DataSet ds, ref DataSet dsResult)
		{
			dsResult = new DataSet();
			Func<string, object> condition = name =>
			{
				// Conditions can come from any table in ds that has both Name and Value columns.
				// The first matching row wins, and no match gives null, which is bound as DBNull.
				foreach (DataTable dt in ds.Tables)
					if (dt.Columns.Contains("Name") && dt.Columns.Contains("Value"))
						foreach (DataRow dr in dt.Rows)
							if (dr["Name"].ToString() == name) return dr["Value"];
				return null;
			};
			using (SqliteConnection conn = Open())
			using (SqliteTransaction tran = conn.BeginTransaction())
			{
				try
				{
					// The callback ignores the name it is asked for, so @Code gets the operation
					// code.
					DataTable dtStep = Fill(Command(conn, "SELECT TableName, SqlText FROM ServerOperation WHERE OperationCode=@Code ORDER BY Sort", name => sOperationCode), "Step");
					// Non-SELECT steps run once per row of the ds table named by TableName, and a
					// column of that row wins over a condition of the same name. If ds has no such
					// table, the step runs once with condition values only.
					foreach (DataRow step in dtStep.Rows)
					{
						string sTable = step["TableName"].ToString();
						string sSql = step["SqlText"].ToString();
						// A step whose text starts with SELECT only reads, with values from the
						// conditions. Its result is added to dsResult under the step's TableName.
						if (sSql.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
							dsResult.Tables.Add(Fill(Command(conn, sSql, condition), sTable));
						else if (ds.Tables.Contains(sTable))
							foreach (DataRow dr in ds.Tables[sTable].Rows)
								Command(conn, sSql, name => dr.Table.Columns.Contains(name) ? dr[name] : condition(name)).ExecuteNonQuery();
						else
							Command(conn, sSql, condition).ExecuteNonQuery();
					}
					// Commit is reached only when every step succeeded. On an exception the
					// transaction is disposed without a commit, so no step's changes are kept.
					tran.Commit();
					return true;
				}
				catch (Exception ex)
				{
					// Results from earlier SELECT steps are dropped, and the caller gets only an
					// Exception table holding the message.
					dsResult = new DataSet();
					DataTable dtException = dsResult.Tables.Add("Exception");
					dtException.Columns.Add("Message");
					dtException.Rows.Add(ex.Message);
					return false;
				}
			}
		}
	}
}
