// 替代品(stand-in): ZENLEREX 应用服务器在此无法获得。
// 本类在进程内按操作代码完成服务端的工作: 传入操作代码与数据集, 返回数据集; 失败时返回的数据集只有一张
// "Exception" 表 (一列 Message, 一行)。数据保存在一个 XML 文件中 (DataFile), 首次使用时写入两个公司和
// admin、clerk、auditor 三个用户及其权限。
using System;
using System.Data;
using System.IO;

namespace ZENLEREX.Server
{
	public class ApplicationServer
	{
		/// <summary>数据文件, 默认在程序目录下</summary>
		public static string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZENLEREX.Data.xml");

		public static DataSet Execute(string OperationCode, DataSet SendDataSet)
		{
			DataSet result = new DataSet();
			try
			{
				DataSet store = Load();
				switch (OperationCode)
				{
					case "Sys_User_QueryOne":
						DataRow user = Find(store.Tables["User"], "UserCode", Value(SendDataSet, "UserCode"));
						if (user == null)
							throw new ApplicationException("用户[" + Value(SendDataSet, "UserCode") + "]不存在！");
						result.Tables.Add(user.Table.Clone());
						result.Tables[0].ImportRow(user);
						break;
					case "Sys_Security":
						string userCode = Value(SendDataSet, "UserCode"), rightCode = Value(SendDataSet, "RightCode");
						foreach (DataRow right in store.Tables["UserRight"].Rows)
							if (right["UserCode"].ToString() == userCode && right["RightCode"].ToString() == rightCode)
								return result;
						throw new ApplicationException("当前用户没有[" + rightCode + "]的操作权限！");
					case "Sys_Company_Query":
						result.Tables.Add(store.Tables["Company"].Copy());
						break;
					case "Sys_BillIdCode":
						int id = 0;
						foreach (DataRow plan in store.Tables["Prj_YearPlanMain"].Rows)
							id = Math.Max(id, int.Parse(plan["PlanMainID"].ToString()));
						id++;
						DataTable bill = result.Tables.Add("ReturnTable");
						bill.Columns.Add("BillID");
						bill.Columns.Add("BillCode");
						bill.Rows.Add(id.ToString(), Value(SendDataSet, "NumberCode") + "-" + id.ToString("00000"));
						break;
					case "Prj_YearPlanBill_ConditionQuery":
						result.Tables.Add(ConditionQuery(store.Tables["Prj_YearPlanMain"], SendDataSet.Tables[0]));
						break;
					case "Prj_YearPlanBill_QueryOne":
						DataRow head = Plan(store, Value(SendDataSet, "PlanMainID"));
						DataTable heads = head.Table.Clone();
						heads.Columns.Add("CheckerName");
						heads.ImportRow(head);
						DataRow checker = Find(store.Tables["User"], "UserCode", head["Checker"].ToString());
						heads.Rows[0]["CheckerName"] = checker == null ? "" : checker["UserName"];
						DataTable details = store.Tables["Prj_YearPlanDetail"].Clone();
						foreach (DataRow detail in Details(store, head["PlanMainID"].ToString()))
							details.ImportRow(detail);
						result.Tables.Add(heads);
						result.Tables.Add(details);
						break;
					case "Prj_YearPlanBill_Insert":
					case "Prj_YearPlanBill_Update":
						SavePlan(store, SendDataSet, OperationCode == "Prj_YearPlanBill_Insert");
						break;
					case "Prj_YearPlanBill_Delete":
						string deleteID = Value(SendDataSet, "PlanMainID");
						Plan(store, deleteID).Delete();
						foreach (DataRow detail in Details(store, deleteID))
							detail.Delete();
						break;
					case "Prj_YearPlanBill_Check":
					case "Prj_YearPlanBill_AbandonCheck":
						DataRow checkPlan = Plan(store, Value(SendDataSet, "PlanMainID"));
						checkPlan["Checker"] = Value(SendDataSet, "Checker");
						checkPlan["CheckDate"] = Value(SendDataSet, "CheckDate");
						break;
					default:
						throw new ApplicationException("未知的服务端操作: " + OperationCode);
				}
				if (store.HasChanges())
					store.WriteXml(DataFile, XmlWriteMode.WriteSchema);
				return result;
			}
			catch (Exception ex)
			{
				result = new DataSet();
				result.Tables.Add("Exception").Columns.Add("Message");
				result.Tables[0].Rows.Add(ex.Message);
				return result;
			}
		}

		private static DataSet Load()
		{
			DataSet store = new DataSet("ZENLEREX");
			if (File.Exists(DataFile))
			{
				store.ReadXml(DataFile, XmlReadMode.ReadSchema);
				store.AcceptChanges();
				return store;
			}
			AddTable(store, "Company", "CompanyID", "CompanyName").Rows.Add("01", "总公司");
			store.Tables["Company"].Rows.Add("02", "分公司");
			DataTable users = AddTable(store, "User", "UserCode", "UserName");
			users.Rows.Add("admin", "系统管理员");
			users.Rows.Add("clerk", "录入员");
			users.Rows.Add("auditor", "审核员");
			DataTable rights = AddTable(store, "UserRight", "UserCode", "RightCode");
			rights.Rows.Add("admin", "Prj_YearPlanBill_Edit");
			rights.Rows.Add("admin", "Prj_YearPlanBill_Check");
			rights.Rows.Add("clerk", "Prj_YearPlanBill_Edit");
			rights.Rows.Add("auditor", "Prj_YearPlanBill_Check");
			AddTable(store, "Prj_YearPlanMain", "PlanMainID", "PlanCode", "CompanyID", "BillDate", "Checker", "CheckDate");
			AddTable(store, "Prj_YearPlanDetail", "PlanMainID", "ProjectCode", "PlanAmount");
			return store;
		}

		private static DataTable AddTable(DataSet store, string name, params string[] columns)
		{
			DataTable table = store.Tables.Add(name);
			foreach (string column in columns)
				table.Columns.Add(column);
			return table;
		}

		// 条件表 (Name/Value) 中某个条件的值, 没有时为 ""
		private static string Value(DataSet SendDataSet, string name)
		{
			DataRow row = Find(SendDataSet.Tables[0], "Name", name);
			return row == null ? "" : row["Value"].ToString();
		}

		private static DataRow Find(DataTable table, string column, string value)
		{
			foreach (DataRow row in table.Rows)
				if (row.RowState != DataRowState.Deleted && row[column].ToString() == value)
					return row;
			return null;
		}

		private static DataRow Plan(DataSet store, string id)
		{
			DataRow plan = Find(store.Tables["Prj_YearPlanMain"], "PlanMainID", id);
			if (plan == null)
				throw new ApplicationException("单据[" + id + "]不存在或已被删除！");
			return plan;
		}

		// 每个非空条件都是字段等于该值
		private static DataTable ConditionQuery(DataTable plans, DataTable condition)
		{
			DataTable table = new DataTable("ReturnTable");
			table.Columns.Add("Select", typeof(bool));
			foreach (DataColumn column in plans.Columns)
				table.Columns.Add(column.ColumnName);
			foreach (DataRow plan in plans.Rows)
			{
				bool match = true;
				foreach (DataRow c in condition.Rows)
					if (c["Value"].ToString() != "" && plan[c["Name"].ToString()].ToString() != c["Value"].ToString())
						match = false;
				if (!match)
					continue;
				object[] values = new object[table.Columns.Count];
				values[0] = false;
				plan.ItemArray.CopyTo(values, 1);
				table.Rows.Add(values);
			}
			return table;
		}

		// 第一张表是单据头, 第二张表是明细; 修改时替换单据头与全部明细
		private static void SavePlan(DataSet store, DataSet bill, bool insert)
		{
			DataTable plans = store.Tables["Prj_YearPlanMain"];
			DataRow head = bill.Tables[0].Rows[0];
			string id = head["PlanMainID"].ToString();
			DataRow plan;
			if (insert)
			{
				if (Find(plans, "PlanMainID", id) != null)
					throw new ApplicationException("单据[" + id + "]已存在,不能重复新增！");
				plan = plans.Rows.Add();
			}
			else
				plan = Plan(store, id);
			CopyFields(head, plan);
			foreach (DataRow detail in Details(store, id))
				detail.Delete();
			foreach (DataRow row in bill.Tables[1].Rows)
			{
				DataRow detail = store.Tables["Prj_YearPlanDetail"].Rows.Add();
				CopyFields(row, detail);
				detail["PlanMainID"] = id;
			}
		}

		private static void CopyFields(DataRow from, DataRow to)
		{
			foreach (DataColumn column in to.Table.Columns)
				if (from.Table.Columns.Contains(column.ColumnName))
					to[column.ColumnName] = from[column.ColumnName];
		}

		private static DataRow[] Details(DataSet store, string id)
		{
			return store.Tables["Prj_YearPlanDetail"].Select("PlanMainID = '" + id.Replace("'", "''") + "'");
		}
	}
}
