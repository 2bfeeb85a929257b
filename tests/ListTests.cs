/*
 * xUnit facts for the year-plan list window and its query dialog: querying one company or all,
 * refresh, opening a bill by browse or double-click, add, copy, the Select column, rights and
 * help. Results are read from list.QueryReturnTable, the QueryCondition label in the TitleBar
 * panel, the opened bill's fields and OperationState, the message texts and the stored tables.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Client.Prj;
using ZENLEREX.Win.Frm;

// 年度计划列表与查询窗口的各项工作
public class ListTests
{
	[Fact]
	public void QueryListsTheChosenCompanyOrAllAndShowsTheCondition()
	{
		Ui.NewData("1,01,", "2,02,");
		Ui.Run("admin", list =>
		{
			Ui.Query(list, qc => ((ComboBox)((FrmBase)qc).FindControl("CompanyID")).SelectedValue = "02");
			Assert.Equal("2", list.QueryReturnTable.Rows[0]["PlanMainID"]);
			Assert.Equal(1, list.QueryReturnTable.Rows.Count);
			// The condition line shows the company by name, not by code.
			Assert.Contains("公司=分公司", Ui.Get<Panel>(list, "TitleBar").Controls["QueryCondition"].Text);
			//默认清空录入, 什么都不填时查询全部
			Ui.Query(list, qc =>
			{
				((FrmBase)qc).FindControl("PlanCode").Text = "2001-00009";
				((ComboBox)((FrmBase)qc).FindControl("CompanyID")).SelectedIndex = 0;
				Ui.Get<Button>(qc, "DefaultButton").PerformClick();
				// The default button empties both the code text and the company choice.
				Assert.Equal("", Ui.Text(qc, "PlanCode") + Ui.Text(qc, "CompanyID"));
			});
			Assert.Equal(2, list.QueryReturnTable.Rows.Count);
			//不按确定关闭查询窗口, 列表不变
			Ui.Expect(qc => qc.Close());
			Ui.Click(list, "QueryButton");
			Assert.Equal(2, list.QueryReturnTable.Rows.Count);
		});
	}

	[Fact]
	public void RefreshRunsTheLastQueryAgainAndBeforeAnyQueryDoesNothing()
	{
		Ui.NewData("1,01,");
		Ui.Run("admin", list =>
		{
			Ui.Click(list, "RefreshButton");
			// Before any query there is no result table at all, rather than an empty one.
			Assert.Null(list.QueryReturnTable);
			Ui.Query(list, qc => { });
			Ui.NewData();
			Ui.Click(list, "RefreshButton");
			// Refresh reruns the last query against the current store, which now holds no plans.
			Assert.Equal(0, list.QueryReturnTable.Rows.Count);
		});
	}

	[Fact]
	public void BrowseAndDoubleClickOpenThePlanOfTheCurrentRow()
	{
		Ui.NewData("1,01,,P1", "2,02,,P1,P2");
		Ui.Run("admin", list =>
		{
			//没有行时不打开
			Ui.Click(list, "BrowseButton");
			Ui.Query(list, qc => { });
			Ui.Select(list, 1, "PlanCode");
			Ui.Expect(f =>
			{
				Prj_YearPlanBill bill = (Prj_YearPlanBill)f;
				Assert.Equal(2, bill.OperationState);
				Assert.Equal("2001-00002", Ui.Text(bill, "PlanCode"));
				// Grid row 2 holds the second detail because the grid has one fixed row.
				Assert.Equal("P2", ((ZENLEREX.Win.UserControl.GridInput)bill.FindControl(bill.GridInputName))[2, "ProjectCode"]);
				bill.Close();
			}, f => { Assert.Equal("1", Ui.Text(f, "PlanMainID")); f.Close(); });
			Ui.Click(list, "BrowseButton");
			Ui.Select(list, 0, "BillDate");
			Ui.Call(Ui.Get<Control>(list, "gridQuery1"), "OnDoubleClick", EventArgs.Empty);
		});
	}

	[Fact]
	public void AddOpensANewBillWithANewIdAndCode()
	{
		Ui.NewData("1,01,");
		Ui.Bill("admin", "AddButton", 0, bill =>
		{
			Assert.Equal(0, bill.OperationState);
			Assert.Equal("2", Ui.Text(bill, "PlanMainID"));
			// Sys_BillIdCode builds the code as the number code, a dash and the ID padded to five
			// digits: ID 2 gives "-00002".
			Assert.Equal("2001-00002", Ui.Text(bill, "PlanCode"));
			Assert.Equal("01", ((ComboBox)bill.FindControl("CompanyID")).SelectedValue);
			// The add state fills the date field as yyyy-MM-dd.
			Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Ui.Text(bill, "BillDate"));
		});
	}

	[Fact]
	public void CopySavesASecondPlanFromTheCurrentOneWithoutItsChecker()
	{
		Ui.NewData("1,02,admin,P1,P2");
		Ui.Bill("admin", "CopyButton", 0, bill =>
		{
			Assert.Equal("2", Ui.Text(bill, "PlanMainID"));
			// Copying skips read-only fields, so the new bill keeps its own ID and an empty
			// checker.
			Assert.Equal("", Ui.Text(bill, "Checker"));
			Ui.Click(bill, "SaveButton");
			Assert.Equal(2, bill.OperationState);
		});
		DataTable plans = Ui.Stored("Prj_YearPlanMain");
		// "admin|02" is the source's checker, then the copy's company followed by its empty
		// checker.
		Assert.Equal("admin|02", plans.Rows[0]["Checker"] + "|" + plans.Rows[1]["CompanyID"] + plans.Rows[1]["Checker"]);
		// Both detail rows were copied under the new ID.
		Assert.Equal(2, Ui.Stored("Prj_YearPlanDetail").Select("PlanMainID = '2'").Length);
	}

	[Fact]
	public void DoubleClickOnSelectMarksOnlyCheckedPlans()
	{
		Ui.NewData("1,01,admin", "2,01,");
		Ui.Run("admin", list =>
		{
			Ui.Query(list, qc => { });
			Control grid = Ui.Get<Control>(list, "gridQuery1");
			Ui.Select(list, 0, "Select");
			Ui.Call(grid, "OnDoubleClick", EventArgs.Empty);
			// Double-clicking Select on a checked plan toggles it on and then off again.
			Assert.Equal(true, list.QueryReturnTable.Rows[0]["Select"]);
			Ui.Call(grid, "OnDoubleClick", EventArgs.Empty);
			Assert.Equal(false, list.QueryReturnTable.Rows[0]["Select"]);
			Ui.Select(list, 1, "Select");
			Ui.Call(grid, "OnDoubleClick", EventArgs.Empty);
			// Row 1 is not checked, so its Select stays false.
			Assert.Equal(false, list.QueryReturnTable.Rows[1]["Select"]);
		});
	}

	[Fact]
	public void AuditorMayNotAddOrCopy()
	{
		Ui.NewData("1,01,");
		Ui.Run("auditor", list =>
		{
			Ui.Query(list, qc => { });
			Ui.Select(list, 0, "PlanCode");
			Ui.Expect(Ui.Answer(DialogResult.OK), Ui.Answer(DialogResult.OK));
			Ui.Click(list, "AddButton");
			Ui.Click(list, "CopyButton");
		});
		// Both the add and the copy refusal name the edit right.
		Assert.Equal(2, Ui.Messages.FindAll(m => m.Contains("Prj_YearPlanBill_Edit")).Count);
	}

	[Fact]
	public void F1ShowsTheHelpAndExitEndsTheProgram()
	{
		Ui.NewData();
		Ui.Run("admin", list =>
		{
			Ui.Expect(Ui.Answer(DialogResult.OK));
			Ui.Key(list, Keys.F1);
			Ui.Click(list, "ExitButton");
			// Exit disposes of the list window itself.
			Assert.True(list.IsDisposed);
		});
		Assert.Contains("查询：查询(Ctrl+F)", Ui.Messages[0]);
	}
}
