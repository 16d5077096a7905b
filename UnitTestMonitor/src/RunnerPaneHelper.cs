/*
 * Copies a TestResults tree into a runner pane and into the task list. Both public methods skip
 * the root node and start one recursive walk per top-level child, passing down the list of names
 * from that child to the current node. The immediate variant omits the test set name. Leaves with
 * a nonzero line number, such as failures whose stack trace gave a source line, also become
 * high-priority task items in the AnyUnit category.
 */
using System;
using System.Collections;

using EnvDTE;

namespace UnitTestMonitor
{
	public class RunnerPaneHelper
	{
		private const string ANYUNIT_CATEGORY = "AnyUnit";

		public static void updateImmediateTestResults(AnyUnitCppCOMUI.ITestRunnerPane pane, TaskList taskList,
			string testName, TestResults results)
		{
			// A result with no children adds nothing to the pane or the task list.
			if (results.root.numberOfChildren == 0) return;

			TestNode rootNode = results.root;
			foreach (TestNode node in rootNode.children)
			{
				ArrayList names = new ArrayList();
				names.Add(node.name);
				addImmediateNode(pane, taskList, names, node, testName);
			}
		}

		public static void updateTestResults(AnyUnitCppCOMUI.ITestRunnerPane pane, TaskList taskList,
			string testSetName, string testName, TestResults results)
		{
			if (results.root.numberOfChildren == 0) return;

			TestNode rootNode = results.root;
			foreach (TestNode node in rootNode.children)
			{
				ArrayList names = new ArrayList();
				names.Add(node.name);
				addNode(pane, taskList, names, node, testSetName, testName);
			}
		}

		private static void addNode(AnyUnitCppCOMUI.ITestRunnerPane pane, TaskList taskList, 
			ArrayList path, TestNode node, string testSetName, string testName)
		{
			// The path is copied into an array for the COM call. Each child gets its own clone, so
			// sibling paths never share a list; e.g. suite Calc then case Add gives Calc, Add.
			string[]	arr = new string[path.Count];
			path.CopyTo(arr);
			pane.AddNode(testSetName, testName, arr, node.status, node.filename, node.lineNumber, 
				node.description);
			foreach(TestNode n in node.children)
			{
				ArrayList clone = path.Clone() as ArrayList;
				clone.Add(n.name);
				addNode(pane, taskList, clone, n, testSetName, testName);
			}
			// Only leaves with a known line get a task item, which lets the task list jump to the
			// file and line.
			if (node.numberOfChildren == 0 && node.lineNumber != 0)
			{
				taskList.TaskItems.Add(ANYUNIT_CATEGORY, node.name, node.name + ":" + node.description,
					vsTaskPriority.vsTaskPriorityHigh, vsTaskIcon.vsTaskIconCompile,
					false, node.filename, (int)node.lineNumber, true, true);
			}
		}

		/// <summary>
		/// Same walk as addNode, but it reports through AddImmediateNode and has no test set name.
		/// </summary>
		private static void addImmediateNode(AnyUnitCppCOMUI.ITestRunnerPane pane, TaskList taskList, 
            ArrayList path, TestNode node, string testName)
		{
			string[]	arr = new string[path.Count];
			path.CopyTo(arr);
			pane.AddImmediateNode(testName, arr, node.status, node.filename, node.lineNumber, node.description);

			foreach(TestNode n in node.children)
			{
				ArrayList clone = path.Clone() as ArrayList;
				clone.Add(n.name);
				addImmediateNode(pane, taskList, clone, n, testName);
			}
			if (node.numberOfChildren == 0 && node.lineNumber != 0)
			{
				taskList.TaskItems.Add(ANYUNIT_CATEGORY, node.name, node.name + ":" + node.description,
					vsTaskPriority.vsTaskPriorityHigh, vsTaskIcon.vsTaskIconCompile,
					false, node.filename, (int)node.lineNumber, true, true);
			}
		}
	}
}
