/*
 * xUnit facts that open a year-plan bill from the list window and drive it with function keys and
 * toolbar clicks. They check OperationState, the Enabled flag of toolbar buttons, the text shown
 * in fields, the message texts and the rows of the stored tables. Paging expectations follow
 * FrmBill's page methods. The ID and error texts follow ApplicationServer's Sys_BillIdCode,
 * lookups and insert check.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Client.Prj;

// 年度计划单据窗口的各项工作, 窗口都从列表窗口打开
public class BillTests
{
	/// <summary>
	/// Looks up the button by Tag. string.Equals matches only a string Tag with the same text. An
	/// unknown tag throws, naming it, so a misspelt tag fails the test instead of reading as
	/// disabled.
	/// </summary>
	static bool Enabled(Form bill, string tag)
	{
		foreach (ToolBarButton b in Ui.Get<ToolBar>(bill, "toolBarBase").Buttons)
			if (tag.Equals(b.Tag))
				return b.Enabled;
		throw new ArgumentException(tag);
	}

	[Fact]
	public void F5ThenF6StoresANewPlanThatIsListedAfterARestart()
	{
		Ui.NewData("1,01,");
		Ui.Bill("admin", "BrowseButton", 0, bill =>
		{
			Ui.Key(bill, Keys.F5);
			// Sys_BillIdCode returns one more than the largest stored PlanMainID, so "2" means the
			// largest before F5 was 1.
			Assert.Equal("2", Ui.Text(bill, "PlanMainID"));
			Ui.Rows(bill, "P1", "100", "P2", "250");
			Ui.Key(bill, Keys.F6);
			// After F6 the form is back in browse (2) and the check button is enabled for the bill
			// just stored.
			Assert.Equal(2, bill.OperationState);
			Assert.True(Enabled(bill, "CheckButton"));
			//审核作用于刚保存的单据
			Ui.Click(bill, "CheckButton");
		});
		// Rows[1] is the plan saved above, now carrying the checker.
		Assert.Equal("admin", Ui.Stored("Prj_YearPlanMain").Rows[1]["Checker"]);
		Assert.Equal("P1,P2", Ui.Stored("Prj_YearPlanDetail").Select("PlanMainID = '2'")[0]["ProjectCode"] + "," + Ui.Stored("Prj_YearPlanDetail").Select("PlanMainID = '2'")[1]["ProjectCode"]);
		Ui.Run("admin", list =>
		{
			Ui.Query(list, qc => { });
			// A later list query finds the new plan alongside the old one.
			Assert.Equal(2, list.QueryReturnTable.Rows.Count);
		});
	}

	[Fact]
	public void SaveRefusesEmptyRequiredFieldsAndRepeatedProjectCodes()
	{
		Ui.NewData();
		Ui.Bill("admin", "AddButton", -1, bill =>
		{
			Ui.Expect(Ui.Answer(DialogResult.OK), Ui.Answer(DialogResult.OK), Ui.Answer(DialogResult.OK));
			bill.FindControl("BillDate").Text = "";
			Ui.Click(bill, "SaveButton");
			bill.FindControl("BillDate").Text = "2026-12-01";
			Ui.Rows(bill, "", "100");
			Ui.Click(bill, "SaveButton");
			Ui.Rows(bill, "P1", "100", "P1", "200");
			Ui.Click(bill, "SaveButton");
			// Each refused save leaves the form in add (0), so the same new bill is corrected and
			// saved again.
			Assert.Equal(0, bill.OperationState);
		});
		// One refusal per save, in the order of the faults: empty date, empty project code,
		// repeated project code.
		Assert.Equal(new[] { "单据日期不能为空！", "项目编码不能为空！", "有重复的项目编码！" }, Ui.Messages);
		// No refused save reached the stored table.
		Assert.Equal(0, Ui.Stored("Prj_YearPlanMain").Rows.Count);
	}

	[Fact]
	public void UpdateStoresTheChangeAndIsRefusedOnACheckedPlan()
	{
		Ui.NewData("1,01,,P1", "2,01,admin");
		Ui.Bill("admin", "BrowseButton", 0, bill =>
		{
			Ui.Key(bill, Keys.F3);
			// F3 puts the first listed plan into edit (1).
			Assert.Equal(1, bill.OperationState);
			Ui.Rows(bill, "P9", "900");
			Ui.Click(bill, "SaveButton");
			Ui.Click(bill, "DownRowButton");
			Ui.Expect(Ui.Answer(DialogResult.OK));
			Ui.Key(bill, Keys.F3);
			// On the next plan F3 is refused and the state stays at browse (2).
			Assert.Equal(2, bill.OperationState);
		});
		Assert.Equal("当前单据已审核,不能修改！", Ui.Messages[0]);
		Assert.Equal("P9", Ui.Stored("Prj_YearPlanDetail").Select("PlanMainID = '1'")[0]["ProjectCode"]);
	}

	[Fact]
	public void QuitDropsTheEditAndAfterAnAddFromAnEmptyListLeavesNoPlan()
	{
		Ui.NewData("1,01,");
		Ui.Bill("admin", "BrowseButton", 0, bill =>
		{
			Ui.Click(bill, "UpdateButton");
			bill.FindControl("BillDate").Text = "2030-01-01";
			Ui.Click(bill, "QuitButton");
			// Quit brings back the date shown before editing.
			Assert.Equal("2026-01-01", Ui.Text(bill, "BillDate"));
		});
		Ui.NewData();
		Ui.Bill("admin", "AddButton", -1, bill =>
		{
			Ui.Click(bill, "QuitButton");
			// After quitting an add from an empty list no bill is shown, so the delete finds
			// nothing to act on.
			Assert.Equal("", Ui.Text(bill, "PlanMainID"));
			Ui.Expect(Ui.Answer(DialogResult.OK));
			Ui.Click(bill, "DelButton");
		});
		Assert.Equal(new[] { "当前无可操作的单据！" }, Ui.Messages);
	}

	[Fact]
	public void DeleteAsksThenRemovesThePlanAndShowsTheNextOne()
	{
		Ui.NewData("1,01,,P1", "2,01,admin");
		Ui.Bill("admin", "BrowseButton", 0, bill =>
		{
			Ui.Expect(Ui.Answer(DialogResult.No), Ui.Answer(DialogResult.Yes), Ui.Answer(DialogResult.OK));
			Ui.Click(bill, "DelButton");
			// The first confirmation was declined, so both plans remain.
			Assert.Equal(2, Ui.Stored("Prj_YearPlanMain").Rows.Count);
			Ui.Click(bill, "DelButton");
			// DeleteOperation points QueryCondition at the plan that moved into the deleted index,
			// so plan 2 is shown and QueryData drops to one row.
			Assert.Equal("2", Ui.Text(bill, "PlanMainID"));
			Assert.Equal(1, bill.QueryData.Rows.Count);
			Ui.Click(bill, "DelButton");
		});
		Assert.Equal("是否删除当前单据？|是否删除当前单据？|当前单据已审核,不能删除！", string.Join("|", Ui.Messages.ToArray()));
		Assert.Equal(1, Ui.Stored("Prj_YearPlanMain").Rows.Count);
		// Plan 1's detail rows went with it.
		Assert.Equal(0, Ui.Stored("Prj_YearPlanDetail").Rows.Count);
	}

	[Fact]
	public void CheckAndAbandonCheckStoreTheCheckerAndSwapTheButtons()
	{
		Ui.NewData("1,01,");
		Ui.Bill("admin", "BrowseButton", 0, bill =>
		{
			Ui.Click(bill, "CheckButton");
			// The server's single-bill query joins Checker to the User table, so the name is shown
			// rather than the code.
			Assert.Equal("系统管理员", Ui.Text(bill, "CheckerName"));
			Assert.Equal("admin", Ui.Stored("Prj_YearPlanMain").Rows[0]["Checker"]);
			Assert.NotEqual("", Ui.Stored("Prj_YearPlanMain").Rows[0]["CheckDate"]);
			Assert.False(Enabled(bill, "CheckButton"));
			Ui.Click(bill, "AbandonCheckButton");
			Assert.Equal("", Ui.Text(bill, "Checker") + Ui.Text(bill, "CheckDate"));
			Assert.Equal("", Ui.Stored("Prj_YearPlanMain").Rows[0]["Checker"]);
			Assert.False(Enabled(bill, "AbandonCheckButton"));
		});
	}

	[Fact]
	public void PageButtonsMoveThroughTheListAndStayAtEitherEnd()
	{
		Ui.NewData("1,01,", "2,01,", "3,01,");
		Ui.Bill("admin", "BrowseButton", 1, bill =>
		{
			string seen = "";
			foreach (string tag in new[] { "HeadRowButton", "TopRowButton", "EndRowButton", "DownRowButton", "TopRowButton" })
			{
				Ui.Click(bill, tag);
				seen += Ui.Text(bill, "PlanMainID");
			}
			// Trace: Head goes to 1; Top at index 0 is refused and stays 1; End goes to 3; Down at
			// the last row is refused and stays 3; Top goes to 2.
			Assert.Equal("11332", seen);
		});
	}

	[Fact]
	public void RightsAreAskedForEditAndCheck()
	{
		Ui.NewData("1,01,");
		Ui.Bill("auditor", "BrowseButton", 0, bill =>
		{
			Ui.Expect(Ui.Answer(DialogResult.OK), Ui.Answer(DialogResult.OK), Ui.Answer(DialogResult.OK));
			Ui.Click(bill, "AddButton");
			Ui.Key(bill, Keys.F3);
			Ui.Click(bill, "DelButton");
			Assert.Equal(2, bill.OperationState);
		});
		// Sys_Security puts the right code into its refusal text. Add, edit and delete each ask
		// for Prj_YearPlanBill_Edit, giving three refusals.
		Assert.Equal(3, Ui.Messages.FindAll(m => m.Contains("Prj_YearPlanBill_Edit")).Count);
		Ui.Bill("clerk", "BrowseButton", 0, bill =>
		{
			Ui.Expect(Ui.Answer(DialogResult.OK), Ui.Answer(DialogResult.OK));
			Ui.Click(bill, "CheckButton");
			Ui.Click(bill, "AbandonCheckButton");
		});
		Assert.Equal(2, Ui.Messages.FindAll(m => m.Contains("Prj_YearPlanBill_Check")).Count);
		// Both check operations were refused for clerk, so no checker was stored.
		Assert.Equal("", Ui.Stored("Prj_YearPlanMain").Rows[0]["Checker"]);
	}

	[Fact]
	public void F1ShowsTheHelpAndExitClosesTheWindow()
	{
		Ui.NewData("1,01,");
		Ui.Bill("admin", "BrowseButton", 0, bill =>
		{
			Ui.Expect(Ui.Answer(DialogResult.OK));
			Ui.Key(bill, Keys.F1);
			Ui.Click(bill, "ExitButton");
			Assert.False(bill.Visible);
		});
		// The help text lists the page buttons with their shortcuts.
		Assert.Contains("首张：定位首张单据(Ctrl+Home)", Ui.Messages[0]);
	}

	[Fact]
	public void ServerFailuresComeBackAsMessages()
	{
		Ui.NewData("1,01,", "2,01,");
		Ui.Run("admin", list =>
		{
			Ui.Query(list, qc => { });
			Ui.Select(list, 1, "PlanCode");
			//另一用户删除了单据 2, 之后又存了 ID 为 2 的单据
			Ui.NewData("1,01,");
			Ui.Expect(Ui.Answer(DialogResult.OK), f =>
			{
				Assert.Equal("", Ui.Text(f, "PlanCode"));
				Ui.Key(f, Keys.F5);
				Ui.Store("2,02,");
				Ui.Click(f, "SaveButton");
				f.Close();
			}, Ui.Answer(DialogResult.OK));
			Ui.Click(list, "BrowseButton");
		});
		// The first text is the server's lookup failure for a plan no longer stored. The second is
		// its insert check on an existing PlanMainID. Execute returns each as the message of an
		// Exception table.
		Assert.Equal("单据[2]不存在或已被删除！|单据[2]已存在,不能重复新增！", string.Join("|", Ui.Messages.ToArray()));
		// The second stored plan still has company 02, so the refused insert changed nothing.
		Assert.Equal("02", Ui.Stored("Prj_YearPlanMain").Rows[1]["CompanyID"]);
	}
}
