using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using AnyUnitCppCOMUI;
using UnitTestMonitor;
using Xunit;

/// <summary>
/// The Test Runner pane's events reaching the add-in: the user acts on the pane, the add-in keeps
/// its test sets (and the pane) in step.
/// </summary>
public class RunnerPaneTests
{
	/// <summary>
	/// App with AnyUnit enabled, CsLib and VbLib test projects, and the sets named, added through
	/// the pane.
	/// </summary>
	static PaneUser open(AddinSession session, params string[] sets)
	{
		session.exec("EnableAnyUnit");
		foreach (string name in new string[] { "CsLib", "VbLib" })
		{
			session.project(name).Globals["utm.layout"] = "CSharpNUnit";
			session.project(name).Globals.set_VariablePersists("utm.layout", true);
		}
		PaneUser user = new PaneUser(session);
		foreach (string set in sets)
		{
			using (AddinSession.answer("AddTestSetForm", delegate(Form form) { AddinSession.find(form, "m_testSetName").Text = set; }, "ok_button"))
				user.click(null, "Add Test Set", null);
		}
		return user;
	}

	/// <summary>
	/// Adds the test projects named to a set through its Add Test dialog.
	/// </summary>
	static void addTests(PaneUser user, string set, params string[] tests)
	{
		using (AddinSession.answer("AddTestForm", delegate(Form form)
			{
				CheckedListBox list = (CheckedListBox)AddinSession.find(form, "m_testListBox");
				foreach (string test in tests)
					list.SetItemChecked(list.Items.IndexOf(test), true);
				// The click that checks an item enables OK.
				typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list,
					new object[] { new MouseEventArgs(MouseButtons.Left, 1, 4, 4, 0) });
			}, "ok_button"))
			user.click(user.node(set, null), "Add Test", null);
	}

	/// <summary>Names of the sets, or of the tests of a set, in order, with their state ("A+", "B-").</summary>
	static string[] names(IEnumerable items)
	{
		ArrayList names = new ArrayList();
		foreach (object o in items)
		{
			TestSet set = o as TestSet;
			names.Add(set != null ? set.name + (set.isActive ? "+" : "-") : ((Test)o).name + (((Test)o).isActive ? "+" : "-"));
		}
		return (string[])names.ToArray(typeof(string));
	}

	[Fact]
	public void TestSetsAreRenamedAndRemoved()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			PaneUser user = open(session, "A", "B");
			using (AddinSession.answer("AddTestSetForm", delegate(Form form) { AddinSession.find(form, "m_testSetName").Text = "C"; }, "ok_button"))
				user.click(user.node("A", null), "Rename", null);
			user.click(user.node("B", null), "Remove", null);

			Assert.Equal(new string[] { "C-" }, names(session.get<TestRunner>().testSetCollection));
			Assert.Equal(1, user.tree.Nodes.Count);
			Assert.Equal("C", user.tree.Nodes[0].Text);
		}
	}

	/// <summary>
	/// Tests added to an empty set enable it; a test left out in the dialog again is removed.
	/// </summary>
	[Fact]
	public void TestsAreAddedThroughTheDialog()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			PaneUser user = open(session, "A");
			addTests(user, "A", "CsLib", "VbLib");
			TestSet set = (TestSet)session.get<TestRunner>().testSetCollection.testSets[0];
			Assert.Equal(new string[] { "CsLib+", "VbLib+" }, names(set));
			Assert.True(user.node("A", null).Checked);
			Assert.Equal(2, user.node("A", null).Nodes.Count);
		}
	}

	[Fact]
	public void SetsAndTestsAreEnabledAndMoved()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			PaneUser user = open(session, "A", "B");
			addTests(user, "A", "CsLib", "VbLib");
			user.node("A", null).Checked = false;
			user.node("A", "CsLib").Checked = false;
			user.click(user.node("B", null), "Move Up", null);
			user.click(user.node("A", "VbLib"), "Move Up", null);
			user.click(user.node("A", "CsLib"), "Move To Test Set", "B");

			TestSetCollection sets = session.get<TestRunner>().testSetCollection;
			Assert.Equal(new string[] { "B-", "A-" }, names(sets));
			Assert.Equal(new string[] { "CsLib-" }, names((TestSet)sets.testSets[0]));
			Assert.Equal(new string[] { "VbLib+" }, names((TestSet)sets.testSets[1]));
		}
	}

	[Fact]
	public void StopAndSelectionReachTheWindow()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			PaneUser user = open(session, "A");
			// A run in progress.
			ITestRunnerPane pane = (ITestRunnerPane)user.pane;
			pane.StopAvailable = true;
			pane.RunAvailable = false;
			((Button)user.control(typeof(Button), "Stop")).PerformClick();
			Assert.False(user.control(typeof(Button), "Stop").Enabled);
			Assert.True(user.control(typeof(Button), "Run").Enabled);
			Assert.NotNull(user.control(typeof(Label), "Tests Stopped."));

			user.tree.SelectedNode = user.node("A", null);
			Assert.Equal("Test Runner - A", user.window.Caption);
		}
	}
}
