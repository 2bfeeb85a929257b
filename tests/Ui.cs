/*
 * Drives the program as a user would: Run starts Program.Main, and a 30 ms timer calls Poll, which
 * hands each newly visible form to the next queued handler. Handlers are queued with Expect before
 * the action that opens their window, so the queue order must match the order in which windows
 * appear. A failing handler, an unexpected window or a one-minute timeout is kept in error, the
 * window is closed, and Run rethrows once Main returns. Click, Key, Call and Get reach non-public
 * members by reflection, while NewData and Store seed the XML data file that Stored reads back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Client.Prj;
using ZENLEREX.Server;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// 以用户的方式使用程序: 由 Main 启动, 窗口打开后依次交给测试的处理 (点击工具栏、按键、回答提示窗口)
static class Ui
{
	static Queue<Action<Form>> handlers = new Queue<Action<Form>>();
	/// <summary>
	/// Forms already handled, so a window still open on later ticks is not handled twice.
	/// </summary>
	static List<Form> seen = new List<Form>();
	static Exception error;
	static DateTime deadline;
	public static List<string> Messages = new List<string>();

	// 新的数据文件; 以 user 启动程序, 列表窗口交给 body, 之后关闭
	public static void Run(string user, Action<Prj_YearPlanList> body)
	{
		// The state is static and shared by every test, which is why parallel test runs are
		// disabled above.
		handlers.Clear(); seen.Clear(); Messages.Clear(); error = null;
		deadline = DateTime.Now.AddMinutes(1);
		// The first window to appear is treated as the list window and is closed after body unless
		// body already closed it.
		Expect(f => { body((Prj_YearPlanList)f); if (!f.IsDisposed) f.Close(); });
		Timer timer = new Timer();
		timer.Interval = 30;
		// The Windows Forms timer raises Tick through this thread's message loop, so Poll only
		// runs while messages are pumped during Main.
		timer.Tick += delegate { Poll(); };
		timer.Start();
		Program.Main(new string[] { user });
		timer.Dispose();
		if (error != null)
			throw new Exception(error.Message, error);
		// A handler left over means an expected window never opened.
		Assert.Empty(handlers);
	}

	// 以 user 启动程序, 查询全部单据, 从列表窗口用 button 打开第 row 行的单据窗口, 交给 body
	public static void Bill(string user, string button, int row, Action<Prj_YearPlanBill> body)
	{
		Run(user, list =>
		{
			Query(list, qc => { });
			// A negative row keeps the grid's current selection.
			if (row >= 0)
				Select(list, row, "PlanCode");
			// Queued only after Query has returned, so it goes to the window the button opens
			// next.
			Expect(f => { body((Prj_YearPlanBill)f); if (!f.IsDisposed) f.Close(); });
			Click(list, button);
		});
	}

	// 查询: fill 填写查询窗口后按确定
	public static void Query(Prj_YearPlanList list, Action<Form> fill)
	{
		Expect(qc => { fill(qc); Get<Button>(qc, "OkButton").PerformClick(); });
		Click(list, "QueryButton");
	}

	public static void Select(Prj_YearPlanList list, int row, string col)
	{
		DataGridView grid = Get<DataGridView>(list, "gridQuery1");
		grid.CurrentCell = grid.Rows[row].Cells[col];
	}

	// 新的数据文件, 存入单据
	public static void NewData(params string[] plans)
	{
		// A new file name per call keeps each test's data apart.
		ApplicationServer.DataFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
		foreach (string plan in plans)
			Store(plan);
	}

	// 存入单据 "ID,公司,审核人,明细项目..."
	public static void Store(string plan)
	{
		string[] v = plan.Split(',');
		DataSet bill = new DataSet();
		DataTable head = bill.Tables.Add("Head");
		foreach (string c in new string[] { "PlanMainID", "PlanCode", "CompanyID", "BillDate", "Checker", "CheckDate" })
			head.Columns.Add(c);
		// For "3,C1,,P1,P2" the code ends in 00003, and the ID also becomes the day of BillDate,
		// so it must be one digit. An empty checker leaves CheckDate empty, and fewer than three
		// fields throws on v[2].
		head.Rows.Add(v[0], "2001-0000" + v[0], v[1], "2026-01-0" + v[0], v[2], v[2] == "" ? "" : "2026-02-01");
		DataTable detail = bill.Tables.Add("Detail");
		detail.Columns.Add("ProjectCode");
		detail.Columns.Add("PlanAmount");
		// Each field after the third becomes a detail row with amount 100, for example P1 and P2
		// above.
		for (int i = 3; i < v.Length; i++)
			detail.Rows.Add(v[i], "100");
		ApplicationServer.Execute("Prj_YearPlanBill_Insert", bill);
	}

	// 在单据窗口的明细表格中录入各行的项目编码与金额
	public static void Rows(Prj_YearPlanBill bill, params string[] codeAmount)
	{
		GridInput grid = (GridInput)bill.FindControl(bill.GridInputName);
		// Resizing to the header rows plus one row per pair drops earlier detail rows, and an odd
		// last value is ignored.
		grid.Rows.Count = grid.Rows.Fixed + codeAmount.Length / 2;
		for (int i = 0; i < codeAmount.Length / 2; i++)
		{
			grid[grid.Rows.Fixed + i, "ProjectCode"] = codeAmount[2 * i];
			grid[grid.Rows.Fixed + i, "PlanAmount"] = codeAmount[2 * i + 1];
		}
	}

	public static string Text(Form form, string name)
	{
		return ((ZENLEREX.Win.Frm.FrmBase)form).FindControl(name).Text;
	}

	// 之后打开的窗口依次交给这些处理
	public static void Expect(params Action<Form>[] handler)
	{
		foreach (Action<Form> h in handler)
			handlers.Enqueue(h);
	}

	// 回答提示窗口, 记下提示内容
	public static Action<Form> Answer(DialogResult result)
	{
		// Setting DialogResult closes a modally shown form with that answer.
		return f => { Messages.Add(f.Controls["labelMessage"].Text); f.DialogResult = result; };
	}

	static void Poll()
	{
		//一分钟仍未结束时关闭所有窗口
		if (DateTime.Now > deadline)
		{
			// An earlier error is kept. The forms are copied to a list first because closing a
			// form changes OpenForms.
			error = error ?? new TimeoutException();
			foreach (Form f in new List<Form>(Application.OpenForms.Cast<Form>()))
				f.Close();
		}
		//最后打开的窗口在最上面
		for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
			if (Application.OpenForms[i].Visible && !seen.Contains(Application.OpenForms[i]))
			{
				Form f = Application.OpenForms[i];
				seen.Add(f);
				// With no handler queued, null is reported below as an unexpected window.
				Action<Form> handler = handlers.Count > 0 ? handlers.Dequeue() : null;
				// BeginInvoke defers the handler to the message loop instead of running it inside
				// Tick.
				f.BeginInvoke((MethodInvoker)delegate
				{
					try
					{
						if (handler == null)
							throw new Exception("未预期的窗口: " + f.Text + " " + (f is MessageWindow ? f.Controls["labelMessage"].Text : ""));
						handler(f);
					}
					catch (Exception ex)
					{
						if (error == null) error = ex;
						// Closing the failing window lets the run go on to its end.
						f.Close();
					}
				});
				// At most one window per tick is handled, and the others are picked up on later
				// ticks.
				return;
			}
	}

	public static void Click(Form form, string tag)
	{
		// Only the form's direct child controls are searched. Every ToolBar button whose Tag
		// equals tag is clicked, and no match does nothing.
		foreach (Control c in form.Controls)
			if (c is ToolBar)
				foreach (ToolBarButton b in ((ToolBar)c).Buttons)
					if (tag.Equals(b.Tag))
						Call(c, "OnButtonClick", new ToolBarButtonClickEventArgs(b));
	}

	public static void Key(Form form, Keys key)
	{
		Call(form, "OnKeyDown", new KeyEventArgs(key));
	}

	public static void Call(object target, string method, params object[] args)
	{
		Type type = target.GetType();
		// Walks up to the first type that declares the non-public instance method. If none does,
		// type becomes null and the loop throws.
		while (type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly) == null)
			type = type.BaseType;
		type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Invoke(target, args);
	}

	public static T Get<T>(object target, string field)
	{
		Type type = target.GetType();
		// Same walk as Call, for a non-public instance field.
		while (type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly) == null)
			type = type.BaseType;
		return (T)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).GetValue(target);
	}

	// 数据文件中的表
	public static DataTable Stored(string table)
	{
		DataSet store = new DataSet();
		store.ReadXml(ApplicationServer.DataFile);
		// The file is read again on each call, and a table that is not there gives null.
		return store.Tables[table];
	}
}
