/*
 * Holds process-wide values: the message box title, the operating user set at start-up, and the
 * current time read from the local clock.
 */
using System;

namespace ZENLEREX.Win.Common
{
	/// <summary>
	/// 系统全局变量
	/// </summary>
	public class StaticVariable
	{
		public static string MessageBoxTitle = "ZENLEREX";

		/// <summary>当前操作用户的编码与姓名, 由启动程序设置</summary>
		public static string OperationUserCode = "";
		public static string OperationUserName = "";

		/// <summary>当前时间 (应用服务器与客户端在同一进程中, 即本机时间)</summary>
		public static DateTime NewDateTime
		{
			get { return DateTime.Now; }
		}
	}
}
