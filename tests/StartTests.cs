/*
 * Starts the program as "clerk" on a fresh data file, then checks the user name it set and the
 * list toolbar's button count.
 */
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Win.Common;

public class StartTests
{
	[Fact]
	public void MainSetsTheUserFromItsArgumentAndOpensTheList()
	{
		Ui.NewData();
		Ui.Run("clerk", list =>
		{
			Assert.Equal("录入员", StaticVariable.OperationUserName);
			Assert.Equal(9, Ui.Get<ToolBar>(list, "toolBarBase").Buttons.Count);
		});
	}
}
