/*
 * Takes the operating user's code from the first argument or falls back to "admin", looks that
 * user up on the application server, then opens the year plan list; a failed lookup shows the
 * server's message and exits.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.Prj
{
	/// <summary>
	/// 启动程序: 参数为操作用户的编码 (默认 admin), 代替登录; 打开年度计划列表
	/// </summary>
	public class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			StaticVariable.OperationUserCode = args.Length > 0 ? args[0] : "admin";
			DataSet ResultDataSet = null;
			if (!CommonFunction.ServerOperation("Sys_User_QueryOne", CommonFunction.ConditionTable("UserCode", StaticVariable.OperationUserCode), ref ResultDataSet))
			{
				MessageWindow.Show(ResultDataSet.Tables["Exception"].Rows[0]["Message"].ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The lookup succeeded, so the first row of the first result table is taken as the
			// user's record.
			StaticVariable.OperationUserName = ResultDataSet.Tables[0].Rows[0]["UserName"].ToString();
			Application.Run(new Prj_YearPlanList());
		}
	}
}
