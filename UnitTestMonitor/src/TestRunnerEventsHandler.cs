/*
 * Connects the test runner pane's COM events, and the IDE's task-list and next/previous-task
 * commands, to the TestRunner object kept in the shared m_addin_objects map. It also shows a
 * test's details in the Output window and the editor. Most handlers look up the TestRunner by type
 * and pass the pane's arguments on to it. Each handler catches its own exceptions and reports them
 * through VsUIHelper.exception, so no exception goes back to the pane. The TestRunner is only
 * created and registered when SolutionOpened runs initSolution. Until then, handlers that check
 * for null do nothing, and OnRun, OnOptions and OnAddTestSet warn when no solution is open.
 * showDetails is shared by the pane's detail events and by task-list navigation.
 */
using System;
using System.Runtime.InteropServices;
using AnyUnitCppCOMUI;
using EnvDTE;
using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Handles events and properties in TestRunnerToolWindow.
	/// </summary>
	public partial class TestRunnerEventsHandler : IDisposable, AnyUnitCppCOMUI._ITestRunnerPaneEvents 
	{     
		/// <summary>
		/// Map keyed by type that holds the add-in's shared objects. Handlers read TestRunner and
		/// UTMConfiguration from it with typeof(...), and initSolution registers each new
		/// TestRunner with put.
		/// </summary>
		private TypeMap m_addin_objects;
		private StudioEnvironment m_env;
		
		private Window m_runnerToolWindow;
		/// <summary>
		/// Pane whose buttons, progress and status text OnStop resets, and which initSolution
		/// passes to every new TestRunner.
		/// </summary>
		private AnyUnitCppCOMUI.ITestRunnerPane m_runnerPane;

		// advise cookie and connection point of the runner window
		private int m_runnerWindowAdviseCookie;
		private System.Runtime.InteropServices.UCOMIConnectionPoint m_runnerWindowConnectionPoint;   
			
		private EnvDTE.SolutionEvents m_solEvents;
		private EnvDTE.TaskListEvents m_taskListEvents;
		private EnvDTE.CommandEvents m_nextTaskCmdEvents;
		private EnvDTE.CommandEvents m_prevTaskCmdEvents;

		public void OnRun()
		{
			try{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				// The solution check runs before the runner is used, so the user gets a warning
				// instead of a run with no solution.
				if(!m_env.solutionOpened){
					Dalvelix.VsUIHelper.warning("Please open a solution first. No Solution Opened yet.");
					return;
				}

				testRunner.run();
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnRun()");
			}
		}

		public void OnStop()
		{
			Tracer.detail("TestRunnerEventsHandler.OnStop()");

			try
			{
				if(!m_env.solutionOpened){
					Dalvelix.VsUIHelper.warning("Please open a solution first. No Solution Opened yet.");
					return;
				}

				// Puts the pane back in its idle state: Stop is disabled, Options and Run are
				// enabled, and progress is 0 and marked successful.
				m_runnerPane.StopAvailable = false;
				m_runnerPane.OptionsAvailable = true;
				m_runnerPane.RunAvailable = true;
				m_runnerPane.ProgressPercentage = 0;
				m_runnerPane.ProgressSuccessful = true;
				m_runnerPane.StatusText = "Tests Stopped.";
				// Leaving run mode ends a run before its next test project starts.
				((UTMConfiguration)m_addin_objects[typeof(UTMConfiguration)]).inTestRunMode = false;
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnStop()");
			}
			
			return;
		}
	
		public void OnOptions()
		{
			Dalvelix.Tracer.detail("TestRunnerEventsHandler.OnOptions()");

			try
			{
				if(!m_env.solutionOpened){
					Dalvelix.VsUIHelper.warning("Please open a solution first. No Solution Opened yet.");
					return;
				}
				// Runs the add-in's own command through the IDE command system. The command name
				// is addInName plus ".SolutionConfiguration", for example
				// "MyAddIn.SolutionConfiguration", and it takes no arguments.
				m_env.appObject.ExecuteCommand( 
					m_env.addInName + ".SolutionConfiguration",
					"");
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnOptions()");
			}

		}

        public void OnAddTestSet()
        {
            try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				if(!m_env.solutionOpened){
					Dalvelix.VsUIHelper.warning("Please open a solution first. No Solution Opened yet.");
					return;
				}

                testRunner.addTestSetForm();
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnAddTestCase()");
			}
        }

        public void OnRenameTestSet(string testSetName)
        {
            try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

                testRunner.renameTestSet(testSetName);
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnRenameTestSet()");
			}
        }

		public void OnRemoveTestSet(string TestSetName)
		{
			try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				// From here on, a handler does nothing when no TestRunner is registered, which is
				// the case before any solution has been opened.
				if(testRunner != null)
				{
					testRunner.removeTestSet(TestSetName);
				}
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnRemoveTestSet()");
			}
		}

		public void OnTestSetPositionChanged(string TestSetName, int OldPosition, int NewPosition)
		{
			try{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				Tracer.debug("OnTestSetPositionChanged('" + TestSetName + "'," + OldPosition + "," + NewPosition + ")");

				if(testRunner != null){
					testRunner.moveTestSet(TestSetName, OldPosition, NewPosition);
				}
			}
			catch(Exception e){
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnTestSetPositionChanged()");
			}
		}

		public void OnTestSetStatusChanged(string TestSetName, bool Status)
		{
			try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				if(testRunner != null)
				{
					testRunner.changeTestSetStatus(TestSetName, Status);
				}
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnTestSetStatusChanged()");
			}
		}

		public void OnRunTestSet(string TestSetName)
		{
			try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				if(testRunner != null)
				{
					testRunner.run(TestSetName);
				}
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnRunTestSet()");
			}

			return;
		}

		public void OnAddTest(string ParentTestSetName)
		{
			try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				if(testRunner != null)
				{
					testRunner.addTestForm(ParentTestSetName);
				}
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnRunTestSet()");
			}

			return;
		}

		public void OnRenameTest(string ParentTestSetName, string TestName)
		{
			try
			{
				Tracer.debug("OnRenameTest('" + ParentTestSetName + "','" + TestName + "')");
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnRenameTest()");
			}

			return;
		}

		public void OnRemoveTest(string ParentTestSetName, string TestName)
		{
			try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				if(testRunner != null)
				{
					testRunner.removeTest(ParentTestSetName, TestName);
				}
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnRemoveTest()");
			}
		}

		public void OnTestPositionChanged(string ParentTestSetName, string TestName, int OldPosition, int NewPosition)
		{
			try{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				Tracer.debug("OnTestPositionChanged('" + ParentTestSetName + "','" + TestName + "'," + OldPosition + "," + NewPosition + ")");

				if(testRunner != null){
					testRunner.moveTest(ParentTestSetName, TestName, OldPosition, NewPosition);
				}
			}
			catch(Exception e){
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnTestPositionChanged()");
			}
		}

		public void OnTestStatusChanged(string ParentTestSetName, string TestName, bool Status)
		{
			try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				if(testRunner != null)
				{
					testRunner.changeTestStatus(ParentTestSetName, TestName, Status);
				}
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnTestStatusChanged()");
			}
		}

		public void OnTestMoved(string TestName, string OldTestSetName, string NewTestSetName, int OldPosition, int NewPosition)
		{
			try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				Tracer.debug("OnTestMoved('" + OldTestSetName + "','" + NewTestSetName + "','" + 
					TestName + "'," + OldPosition + "," + NewPosition + ")");

				if(testRunner != null)
				{
					// The argument order differs from the event's: relocateTest takes the old set,
					// the new set and then the test name, while the pane sends the test name
					// first.
					testRunner.relocateTest(OldTestSetName, NewTestSetName, TestName, OldPosition, NewPosition);
				}
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnTestMoved()");
			}
		}

		public void OnRunTest(string ParentTestSetName, string TestName)
		{
			try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				if(testRunner != null)
				{
					testRunner.run(ParentTestSetName, TestName);
				}
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnRunTest()");
			}

			return;
		}

		public void OnShowTest(string ParentTestSetName, string TestName)
		{
			try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				if(testRunner != null)
				{
					testRunner.showTestResults(ParentTestSetName, TestName);
				}
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnShowTest()");
			}

			return;
		}

        public void OnSelectionChanged(string TestSetName, string TestName)
        {
			try
			{
                // A selection in set "Core" gives the caption "Test Runner - Core", and an empty
                // set name gives plain "Test Runner". A null name throws, and the catch below
                // reports it.
                if(TestSetName.Length > 0)
                {
                    m_runnerToolWindow.Caption = "Test Runner - " + TestSetName;
                }
                else
                {
					m_runnerToolWindow.Caption = "Test Runner";
                }
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnSelectionChanged()");
			}
        }

		public void OnShowContextResult(string TestName, AnyUnitCppCOMUI.TestResult result)
		{
			try
			{
				TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				if(testRunner != null)
				{
					// Only the test name is passed on; the result argument is not used.
					testRunner.showContextTestResults(TestName);
				}
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnShowContextResult()");
			}
		}

		public void OnShowTestDetails(string TestSetName, string TestName, System.Array NodePath, bool success, string FileName, uint LineNumber, string Description)
		{
			try
			{
				// Only the file, line and description are used. The set name, test name, node path
				// and success flag are ignored.
				showDetails(FileName, LineNumber, Description);
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnShowTestDetails()");
			}
		}

		/// <summary>
		/// Clears the "AnyUnit - Message" Output pane and writes the description to it, then opens
		/// the file and selects the given line. The Output part has no catch of its own, so its
		/// exceptions reach the caller's handler. File-opening failures are only traced, so the
		/// description still appears even when the file cannot be opened.
		/// </summary>
		private void showDetails(string FileName, uint LineNumber, string Description)
		{
				//-- Show output window
				EnvDTE.Window window = m_env.appObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
				window.Activate();
				
				string paneName = "AnyUnit - Message";

				EnvDTE.OutputWindowPane outputPane = 
					Dalvelix.VsUIHelper.windowPane(m_env.appObject, paneName);
				outputPane.Activate();

				// Clearing first means the pane shows only the most recent details.
				outputPane.Clear();
				if(Description != null){
					outputPane.OutputString(Description);
				}

				//-- Show file in editor
				if(FileName != null && FileName.Length > 0)
				{
					try
					{
						m_env.appObject.OpenFile(EnvDTE.Constants.vsViewKindCode, FileName);
						if(LineNumber != 0)
						{
							EnvDTE.Document doc = m_env.appObject.Documents.Item(FileName);
							if(doc != null)
							{
								doc.Activate();
								EnvDTE.TextSelection selection = 
									doc.Selection as EnvDTE.TextSelection;
								if(selection != null)
								{
									// Moves the caret to the given line without extending the
									// selection, then highlights that whole line.
									selection.MoveToDisplayColumn((int)LineNumber, 0, false);
									selection.SelectLine();
								}
							}
						}
					}
					catch(Exception e)
					{
						Dalvelix.Tracer.error("Can not open file:" + FileName);
						Dalvelix.Tracer.error(e.Message);
						Dalvelix.Tracer.error(e.StackTrace);
					}
				}
		}

		public void OnShowContextTestDetails(string TestName, System.Array NodePath, bool success, string FileName, uint LineNumber, string Description)
		{
			try
			{
				showDetails(FileName, LineNumber, Description);
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.OnShowContextTestDetails()");
			}
		}
		
		/// <summary>
		/// Task list navigate handler. Items from other categories are left unhandled, so the
		/// IDE's own navigation shows them.
		/// </summary>
		public void anyunitTaskNavigated(TaskItem taskItem, ref bool handled)
		{
			// If an earlier handler already took this navigation, it is left alone.
			if(handled) return;

			if(taskItem.Category != "AnyUnit")
			{
				return;
			}
			
			try
			{
				// handled is set only after showDetails succeeds. If showDetails throws, the IDE
				// still runs its own navigation for the item.
				showDetails(taskItem.FileName, (uint)taskItem.Line, taskItem.Description);
				handled = true;
				taskItem.Select();
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.anyunitTaskNavigated()");
			}
		}
		
		/// <summary>
		/// Takes over the IDE's next-task command only when exactly one AnyUnit item is selected.
		/// It walks the task list and navigates to the item after the selected one. If the
		/// selection is the last item, nothing is navigated, but handled is still set, so the
		/// command does nothing. With any other selection, handled stays false and the IDE's own
		/// command runs.
		/// </summary>
		public void nextTaskBeforeExec(string guid, int id, object customIn, object customOut, ref bool handled)
		{
			TaskList taskList = VsUIHelper.taskList(m_env.appObject);
			TaskItem activeTaskItem = getActiveTaskItem();
			if(activeTaskItem != null)
			{
				bool foundSelected = false;
				foreach(TaskItem item in taskList.TaskItems)
				{
					if(foundSelected)
					{
						item.Navigate();
						item.Select();
						break;
					}
					if(item.Equals(activeTaskItem))
					{
						foundSelected = true;
					}
				}
				handled = true;
			}
		}
		
		/// <summary>
		/// Mirror of nextTaskBeforeExec. prevItem trails the loop by one item, so when the selected
		/// item is found, prevItem is the one before it. If the selected item is first, prevItem is
		/// null, no navigation happens, and handled is still set.
		/// </summary>
		public void prevTaskBeforeExec(string guid, int id, object customIn, object customOut, ref bool handled)
		{
			TaskList taskList = VsUIHelper.taskList(m_env.appObject);
			TaskItem activeTaskItem = getActiveTaskItem();
			if(activeTaskItem != null)
			{
				TaskItem prevItem = null;
				foreach(TaskItem item in taskList.TaskItems)
				{
					if(item.Equals(activeTaskItem))
					{
						if(prevItem != null)
						{
							prevItem.Navigate();
							prevItem.Select();
							break;
						}
					}
					prevItem = item;
				}
				handled = true;
			}
		}
		
		/// <summary>
		/// Returns the selected item only if exactly one item is selected and its category is
		/// "AnyUnit". Zero selected items, several selected items, or another category gives null.
		/// </summary>
		private TaskItem getActiveTaskItem()
		{
			TaskList taskList = VsUIHelper.taskList(m_env.appObject);
			Array selectedItems = taskList.SelectedItems as Array;
			if(selectedItems.Length == 1)
			{
				// The selection comes back as an object array, so it is cast before the first
				// element is taken.
				TaskItem item = ((object[])selectedItems)[0] as TaskItem;
				if(item != null && item.Category == "AnyUnit")
				{
					return item;
				}
			}
			return null;
		}

		public void BeforeClosing()
		{
			try
			{
				m_runnerPane.Clear();
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunnerEventsHandler.BeforeClosing()");
			}
		}

		public void SolutionOpened()
		{
			Tracer.detail("TestRunnerEventsHandler.SolutionOpened");

			try
			{
				initSolution();
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e, "TestRunner is failed to create.");
			}
		} 

		/// <summary>
		/// Creates a new TestRunner for the opened solution and puts it in the shared map, where
		/// every later handler finds it. Saved tests are loaded only when a solution configuration
		/// exists. A failure here is reported by SolutionOpened.
		/// </summary>
		private void initSolution()
		{
			UTMConfiguration configuration = m_addin_objects[typeof(UTMConfiguration)] as UTMConfiguration;
			TestRunner testRunner = new TestRunner(configuration, m_runnerPane);
			m_addin_objects.put(testRunner);
			if(configuration.solutionConfiguration != null){
				testRunner.loadTestsFromSolutionConfiguration();
			}
		}

	}
}
