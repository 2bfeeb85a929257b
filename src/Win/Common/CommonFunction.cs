/*
 * Wraps calls to the application server. A Name/Value condition table is built and copied into a
 * send data set, and a call counts as failed when the reply holds an "Exception" table, whose
 * first row carries the message that callers show.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZENLEREX.Server;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 公共函数
	/// </summary>
	public class CommonFunction
	{
		/// <summary>
		/// 功能权限判断: 当前操作用户没有该权限时提示并返回 false
		/// </summary>
		public static bool Security(string RightCode)
		{
			DataSet ResultDataSet = null;
			if (ServerOperation("Sys_Security", ConditionTable("UserCode", StaticVariable.OperationUserCode, "RightCode", RightCode), ref ResultDataSet))
				return true;
			MessageWindow.Show(ResultDataSet.Tables["Exception"].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		/// <summary>
		/// 调用应用服务器的操作, 返回数据集中有 Exception 表时为失败
		/// </summary>
		internal static bool ServerOperation(string OperationCode, DataSet SendDataSet, ref DataSet ResultDataSet)
		{
			ResultDataSet = ApplicationServer.Execute(OperationCode, SendDataSet);
			return !ResultDataSet.Tables.Contains("Exception");
		}

		internal static bool ServerOperation(string OperationCode, DataTable Condition, ref DataSet ResultDataSet)
		{
			DataSet SendDataSet = new DataSet();
			// A copy is added rather than the table itself, because a DataTable can belong to only
			// one DataSet and the caller may keep using its table.
			SendDataSet.Tables.Add(Condition.Copy());
			return ServerOperation(OperationCode, SendDataSet, ref ResultDataSet);
		}

		/// <summary>
		/// 条件表 (Name/Value), 参数依次为名称、值
		/// </summary>
		internal static DataTable ConditionTable(params string[] NameValue)
		{
			DataTable table = new DataTable("QueryCondition");
			table.Columns.Add("Name");
			table.Columns.Add("Value");
			// Arguments are read in pairs, so ("UserCode", "admin") gives one row Name=UserCode,
			// Value=admin; no arguments give an empty table.
			for (int i = 0; i < NameValue.Length; i += 2)
				table.Rows.Add(NameValue[i], NameValue[i + 1]);
			return table;
		}
	}
}
