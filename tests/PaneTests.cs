/*
 * Tests the Test Runner pane in isolation: each test hosts a fresh pane in a shown form, fills it
 * through ITestRunnerPane, then drives it either through that interface or through the tree view
 * and its context menu as a user would. Events are observed by attaching delegates to an
 * _ITestRunnerPaneEvents_EventProvider built over the pane. Assertions check node names, order and
 * colors. clickMenu and indexOf find context menu items by their text, so they depend on the
 * menu's exact wording.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Xunit;
using AnyUnitCppCOMUI;

namespace AnyUnit.Tests
{
	/// <summary>
	/// The Test Runner pane on its own, hosted in a shown form: its events reach handlers
	/// subscribed through _ITestRunnerPaneEvents_EventProvider, and what the add-in sets through
	/// ITestRunnerPane shows on the tree.
	/// </summary>
	public class PaneTests : IDisposable
	{
		private Form m_form;
		private TestRunnerPane m_pane;
		private ITestRunnerPane m_api;
		private TreeView m_tree;

		/// <summary>
		/// xUnit builds a new instance for every test and calls Dispose after it, so each test
		/// starts from Set A (enabled, with T1 and T2) and Set B (disabled, with T3).
		/// </summary>
		public PaneTests()
		{
			m_form = new Form();
			m_pane = new TestRunnerPane();
			m_pane.Dock = DockStyle.Fill;
			m_form.Controls.Add(m_pane);
			// Button.PerformClick does nothing unless the button can be selected, which needs a
			// visible form, so the form is shown before any test clicks.
			m_form.Show();
			m_api = m_pane;
			m_tree = (TreeView)PaneUser.find(m_pane, typeof(TreeView), null);

			m_api.Init();
			m_api.AddTestSet("Set A", "first", true);
			m_api.AddTest("Set A", "T1", "", true);
			m_api.AddTest("Set A", "T2", "", true);
			m_api.AddTestSet("Set B", "second", false);
			m_api.AddTest("Set B", "T3", "", false);
		}

		public void Dispose()
		{
			// Disposing the form also disposes the pane and tree it hosts.
			m_form.Dispose();
		}

		/// <summary>
		/// Selects a node and clicks a context menu item the way a user does: the menu opens on
		/// the selection, then the item (or an item of its drop-down) is clicked.
		/// </summary>
		private void clickMenu(TreeNode node, string item, string subItem)
		{
			m_tree.SelectedNode = node;
			ContextMenuStrip menu = m_tree.ContextMenuStrip;
			menu.Show(m_tree, Point.Empty);
			ToolStripMenuItem menuItem = (ToolStripMenuItem)menu.Items[indexOf(menu.Items, item)];
			// The item text is the failure message, so a disabled item is named in the test
			// output.
			Assert.True(menuItem.Enabled, item);
			if (subItem == null)
				menuItem.PerformClick();
			else
				menuItem.DropDownItems[indexOf(menuItem.DropDownItems, subItem)].PerformClick();
			// Closing the menu lets the next call open it again on a new selection.
			menu.Close();
		}

		/// <summary>
		/// Returns the index of the first item whose text matches exactly; an unknown text throws
		/// instead of clicking some other item.
		/// </summary>
		private static int indexOf(ToolStripItemCollection items, string text)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].Text == text)
					return i;
			}
			throw new ArgumentException("no menu item " + text);
		}

		[Fact]
		public void RunAndSetStatusReachProviderHandlers()
		{
			_ITestRunnerPaneEvents_EventProvider provider = new _ITestRunnerPaneEvents_EventProvider(m_pane);
			int runs = 0;
			ArrayList changes = new ArrayList();
			provider.add_OnRun(delegate { runs++; });
			provider.add_OnTestSetStatusChanged(delegate(string name, bool enabled) { changes.Add(name + "=" + enabled); });

			Button run = (Button)PaneUser.find(m_pane, typeof(Button), "Run");
			// Run stays disabled until the add-in sets RunAvailable.
			Assert.False(run.Enabled);
			m_api.RunAvailable = true;
			run.PerformClick();
			Assert.Equal(1, runs);

			// The user unchecks a set; the add-in's own set_TestSetState is not raised back.
			m_tree.Nodes["Set A"].Checked = false;
			m_api.set_TestSetState("Set A", true);
			// Only the user's uncheck was recorded, and a bool concatenates as False.
			Assert.Equal(new object[] { "Set A=False" }, changes.ToArray());
			Assert.True(m_tree.Nodes["Set A"].Checked);

			// Disposing the provider unadvises its sinks.
			provider.Dispose();
			run.PerformClick();
			Assert.Equal(1, runs);
		}

		[Fact]
		public void ResultsShowOnTheRightNodes()
		{
			m_api.set_TestSetResult("Set A", TestResult.Failure);
			m_api.set_TestResult("Set A", "T1", TestResult.Success);
			m_api.set_TestResult("Set A", "T2", TestResult.Failure);
			m_api.AddNode("Set A", "T2", new string[] { "Suite" }, false, "", 0, "");
			m_api.AddNode("Set A", "T2", new string[] { "Suite", "Case" }, false, "a.cpp", 12, "expected 1");
			m_api.AddImmediateTestResult("Proj", TestResult.Failure, "Tests failed.");
			m_api.AddImmediateNode("Proj", new string[] { "Fixture" }, false, "b.cs", 3, "boom");
			m_api.AddTestSet("Set C", "", true);

			TreeNode setA = m_tree.Nodes["Set A"];
			Assert.Equal(Color.Red, setA.ForeColor);
			Assert.Equal(Color.Green, setA.Nodes["T1"].ForeColor);
			Assert.Equal(Color.Red, setA.Nodes["T2"].ForeColor);
			// Set B and T3 were given no result, so they show neither result color.
			Assert.NotEqual(Color.Red, m_tree.Nodes["Set B"].ForeColor);
			Assert.NotEqual(Color.Green, m_tree.Nodes["Set B"].Nodes["T3"].ForeColor);
			Assert.Empty(setA.Nodes["T1"].Nodes);
			// Both added nodes pass false as their ok flag, so Case shows red like T2.
			Assert.Equal(Color.Red, setA.Nodes["T2"].Nodes["Suite"].Nodes["Case"].ForeColor);

			// Sets keep their places ahead of the context results.
			Assert.Equal(new string[] { "Set A", "Set B", "Set C", "Context Test Results" },
				new string[] { m_tree.Nodes[0].Text, m_tree.Nodes[1].Text, m_tree.Nodes[2].Text, m_tree.Nodes[3].Text });
			// Index 3 is the Context Test Results node that AddImmediateTestResult placed after
			// the three sets.
			TreeNode proj = m_tree.Nodes[3].Nodes["Proj"];
			Assert.Equal(Color.Red, proj.ForeColor);
			Assert.Equal("Fixture", proj.Nodes[0].Text);

			m_api.ResetResults();
			m_api.RemoveImmediateResults();
			Assert.NotEqual(Color.Red, setA.ForeColor);
			Assert.Empty(setA.Nodes["T2"].Nodes);
			// RemoveImmediateResults drops the context node, which leaves only Set A, Set B and
			// Set C.
			Assert.Equal(3, m_tree.Nodes.Count);
		}

		[Fact]
		public void UserActionsRaiseTheirEvents()
		{
			_ITestRunnerPaneEvents_EventProvider provider = new _ITestRunnerPaneEvents_EventProvider(m_pane);
			ArrayList events = new ArrayList();
			provider.add_OnShowTestDetails(delegate(string set, string test, Array path, bool ok, string file, uint line, string message)
				{ events.Add("details " + set + "/" + test + "/" + String.Join("/", (string[])path) + " " + ok + " " + file + ":" + line + " " + message); });
			provider.add_OnTestMoved(delegate(string test, string oldSet, string newSet, int oldPosition, int newPosition)
				{ events.Add("moved " + test + " " + oldSet + "->" + newSet + " " + oldPosition + "->" + newPosition); });
			provider.add_OnTestPositionChanged(delegate(string set, string test, int oldPosition, int newPosition)
				{ events.Add("position " + set + "/" + test + " " + oldPosition + "->" + newPosition); });
			provider.add_OnRunTestSet(delegate(string set) { events.Add("run " + set); });

			m_api.AddNode("Set A", "T2", new string[] { "Suite" }, false, "a.cpp", 12, "expected 1");
			clickMenu(m_tree.Nodes["Set A"].Nodes["T2"].Nodes["Suite"], "Show", null);
			// T2 moves from position 1 to 0, so T1 is now at position 1 in Set A.
			clickMenu(m_tree.Nodes["Set A"].Nodes["T2"], "Move Up", null);
			// T1 leaves Set A from position 1 and is added after T3, so it lands at position 1 in
			// Set B, which the final assertion checks.
			clickMenu(m_tree.Nodes["Set A"].Nodes["T1"], "Move To Test Set", "Set B");
			clickMenu(m_tree.Nodes["Set B"], "Run", null);

			// Events arrive in the order of the clicks, one per action.
			Assert.Equal(new object[] {
				"details Set A/T2/Suite False a.cpp:12 expected 1",
				"position Set A/T2 1->0",
				"moved T1 Set A->Set B 1->1",
				"run Set B" }, events.ToArray());
			Assert.Equal("T1", m_tree.Nodes["Set B"].Nodes[1].Name);
		}
	}
}
