/*
 * Runs unit tests inside Visual Studio through its automation model. It keeps a collection of
 * named test sets in step with a runner tool window pane and with the solution's globals.
 * loadTestsFromSolutionConfiguration must run first, because it creates the collection and finds
 * the build output pane that the editing and run methods use. Each edit changes the collection,
 * then mirrors the change in the pane, then calls updateStorage. A run builds every selected
 * project first, then runs each one through a runner chosen for that project, reports to the pane,
 * status bar and task list, and keeps each project's output for later display.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Microsoft.Win32;
using VSLangProj;
using AnyUnitCppCOMUI;
using EnvDTE;

using Dalvelix;

namespace UnitTestMonitor {
	/// <summary>
	/// A test in a set names a project of the open solution, and the run methods look the project
	/// up by that test name.
	/// </summary>
	public class TestRunner
	{
		/// <summary>
		/// Set name given to the entries of a context run, so that _show finds them in
		/// m_contextEntries under the same key.
		/// </summary>
		private const string CONTEXT_TEST_SET = "Context Test Results";
		private const string m_testExecBeginLabel = "AnyUnit: executing test project ";
		private const string m_testExecEndLabel = "AnyUnit: executed test project ";
		private UTMConfiguration m_conf;	
		private StudioEnvironment m_env;
		private TestSetCollection m_tsCollection;
		
		/// <summary>
		/// Entries of the last run that got past building, each holding the output its runner
		/// returned; showTestResults reads them.
		/// </summary>
		private ArrayList m_testEntries = new ArrayList();
		/// <summary>
		/// Entries of the last context run that finished its loop; the list is replaced as a whole,
		/// never merged.
		/// </summary>
		private ArrayList m_contextEntries = new ArrayList();

		private OutputWindowPane m_buildPane;
		private ITestRunnerPane	m_runnerPane;
				
		/// <summary>
		/// The environment is read from the configuration once, here.
		/// </summary>
		public TestRunner(UTMConfiguration conf, ITestRunnerPane runnerPane) {
			m_conf = conf;
			m_env = m_conf.studioEnvironment;
			m_runnerPane = runnerPane;
		}
		
		/// <summary>
		/// Replaces any earlier collection with one built from the configuration, then refills the
		/// pane from scratch after Init. Tests with an empty name stay in the collection but get no
		/// pane node.
		/// </summary>
		public void loadTestsFromSolutionConfiguration() {
			m_tsCollection  = new TestSetCollection(m_conf);
				
			Window outputWindow = m_env.appObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
			object outputWindowObject = outputWindow.Object;
			// The run method reuses this pane for build messages and runner output, so it depends
			// on this call having been made.
			m_buildPane = VsUIHelper.windowPane(m_env.appObject, m_conf.buildPaneName);
	
			m_runnerPane.Init();
		
			foreach (TestSet set in m_tsCollection) {
				m_runnerPane.AddTestSet(set.name, set.description, set.isActive);
				foreach (Test test in set) {
					if (test.name.Length > 0) {
						m_runnerPane.AddTest(set.name, test.name, "", test.isActive);	
					}
				}
			}
			
			m_runnerPane.RunAvailable = true;
			m_runnerPane.StopAvailable = false;
			m_runnerPane.OptionsAvailable = true;
		}
		
		public TestSetCollection testSetCollection {
			get { return m_tsCollection; }
		}
					
		public void addTestSetForm() {
			AddTestSetForm fm = new AddTestSetForm(m_tsCollection);
			DialogResult res = fm.ShowDialog();
			if (res == DialogResult.Cancel)  return;
			m_runnerPane.AddTestSet(fm.testSetName, fm.testSetDescription, false);	// inactive by default
			updateStorage();
		}
		
		public void renameTestSet(string testSetName) {
			AddTestSetForm fm = new AddTestSetForm(m_tsCollection);
			fm.formTitle = "Rename Test Set";
			fm.testSetName = testSetName;
			DialogResult res = fm.ShowDialog();
			if (res == DialogResult.Cancel)  return;
			// Collection first, then pane, then storage: the same order every edit here follows.
			m_tsCollection.renameTestSet(testSetName, fm.testSetName);
			m_runnerPane.RenameTestSet(testSetName, fm.testSetName);
			updateStorage();
		}
		
		public void removeTestSet(string name) {
			m_tsCollection.removeTestSet(name);
			m_runnerPane.RemoveTestSet(name);
			updateStorage();
		}		
		public void removeTest(string testSetName, string testName) {
			m_tsCollection.removeTest(testSetName, testName);
			m_runnerPane.RemoveTest(testSetName, testName);
			// When the last test leaves a set, only the pane's check state for the set is cleared;
			// the set's stored state is left as it was.
			if (m_tsCollection.isEmptyTestSet(testSetName)) {
				m_runnerPane.set_TestSetState(testSetName, false);
			}
			updateStorage();
		}
	
		/// <summary>
		/// Positions are indexes into testSets. The item is removed before the insert, so
		/// newPosition counts in the shortened list: moving index 0 to 2 in [A,B,C] gives [B,C,A].
		/// Only the collection and storage change, not the pane.
		/// </summary>
		public void moveTestSet(string name, int oldPosition, int newPosition) {
			TestSet set = m_tsCollection.testSets[oldPosition] as TestSet;
			m_tsCollection.testSets.RemoveAt(oldPosition);
			m_tsCollection.testSets.Insert(newPosition, set);
			updateStorage();
		}
	
		/// <summary>
		/// Same index rule as moveTestSet, inside the first set named tSetName; if no set has that
		/// name, nothing moves but storage is still written.
		/// </summary>
		public void moveTest(string tSetName, string testName, int oldPosition, int newPosition) {
			Test test = null;
			foreach (TestSet set in m_tsCollection) {
				if (set.name == tSetName) {
					test = set.tests[oldPosition] as Test;
					set.tests.RemoveAt(oldPosition);
					set.tests.Insert(newPosition, test);
					break;
				}
			}
			updateStorage();
		}
		
		public void relocateTest(string oldTestSetName, string newTestSetName, string testName, int oldPosition, int newPosition) {
			// A set may hold a test name only once, so the move is refused before anything
			// changes.
			if (m_tsCollection.hasTest(newTestSetName, testName)) {				
				VsUIHelper.warning("Can't relocate test " + testName + ".Test set " + newTestSetName + " already has this test");
				return;
			}
			Test test = null;
			foreach (TestSet set in m_tsCollection) {
				if (set.name == oldTestSetName) {
					test = set.tests[oldPosition] as Test;
					set.tests.RemoveAt(oldPosition);
					break;
				}
			}
			if (test != null) {
				foreach (TestSet set in m_tsCollection) {
					if (set.name == newTestSetName) {
						set.tests.Insert(newPosition, test);
						break;
					}
				}			
			}
			updateStorage();
		}

		/// <summary>
		/// Removes the first test with this name from each set; the break also ends that set's
		/// enumeration right after its list has changed.
		/// </summary>
		public void removeAllTestOccurances(string testName) {
			foreach (TestSet set in m_tsCollection) {
				foreach (Test test in set) {
					if (test.name == testName) {
						m_runnerPane.RemoveTest(set.name, testName);
						set.remove(test);
						break;
					}
				}
			}
			updateStorage();
		}
		/// <summary>
		/// Only traces; it changes neither the collection nor storage.
		/// </summary>
		public void changeTestSetPosition(string name, int oldPos, int newPos) 
			{ Tracer.debug("test set {0} position changed: {1} -> {2}", name, oldPos, newPos); }
		
		/// <summary>
		/// Updates the collection alone and does not save; setTestSetStatus also pushes the state
		/// to the pane.
		/// </summary>
		public void changeTestSetStatus(string name, bool status) 
			{ m_tsCollection.setTestSetState(name, status); }
				
		public void setTestSetStatus(string name, bool status){
			m_tsCollection.setTestSetState(name, status); 
			m_runnerPane.set_TestSetState(name, status);
		}
	
		/// <summary>
		/// Collection only; the state reaches storage with the next updateStorage or save.
		/// </summary>
		public void changeTestStatus(string testSetName, string testName, bool status) 
			{ m_tsCollection.setTestState(testSetName, testName, status); }
		
		/// <summary>
		/// Entries come out grouped by set, in collection order, which the set result logic in
		/// run(ArrayList) relies on.
		/// </summary>
		public bool run() {
			// construct tests from active test sets
			ArrayList testEntries = new ArrayList();
			foreach (TestSet set in m_tsCollection) {
				if (set.isActive) {
					foreach (Test test in set) {
						if (test.isActive) 
							testEntries.Add(new TestEntry(set.name, test.name));	
					}
				}
			}	
			return run(testEntries);
		}		
		
		/// <summary>
		/// Runs the active tests of the named set even when the set itself is inactive.
		/// </summary>
		public bool run(string tSetName) {
			// construct tests from active tests
			ArrayList testEntries = new ArrayList();
			foreach (TestSet set in m_tsCollection) {
				if (set.name == tSetName) {
					foreach (Test test in set) {
						if (test.isActive) 
							testEntries.Add(new TestEntry(set.name, test.name));	
					}
				}
			}
			return run(testEntries);	
		}		
		
		/// <summary>
		/// Runs the named test whatever its own or its set's active flag.
		/// </summary>
		public bool run(string tSetName, string testName) {
			ArrayList testEntries = new ArrayList();
			foreach (TestSet set in m_tsCollection) {
				if (set.name == tSetName) {
					foreach (Test test in set) {
						if (test.name == testName) 
							testEntries.Add(new TestEntry(set.name, test.name));	
					}
				}
			}
			return run(testEntries);	
		}	
		
		/// <summary>
		/// Raises inTestRunMode; the run loops check it before each project, so clearing it while
		/// they run stops them.
		/// </summary>
		private void startPane() {
			m_conf.inTestRunMode = true;
			m_runnerPane.RunAvailable = false;
			m_runnerPane.OptionsAvailable = false;
			m_runnerPane.StopAvailable = true;
			m_runnerPane.ProgressPercentage = 0;
			m_runnerPane.ProgressSuccessful = true;
			m_runnerPane.ResetResults();
			m_runnerPane.RemoveImmediateResults();		
		}
		
		/// <summary>
		/// Ends a run early with the progress bar back at 0.
		/// </summary>
		private void stopPane(string msg) {
			stopPane(msg, 0);
		}
		
		private void stopPane(string msg, int pcts) {
			m_runnerPane.RunAvailable = true;
			m_runnerPane.StopAvailable = false;
			m_runnerPane.OptionsAvailable = true;
			m_runnerPane.ProgressPercentage = pcts;
			m_runnerPane.StatusText = msg;
			m_conf.inTestRunMode = false;			
		}
		
		/// <summary>
		/// Builds the project of every entry before running any, so one failed build stops the
		/// whole run with nothing executed. Each entry that gets results has its runResult filled
		/// in place.
		/// </summary>
		public bool run(ArrayList testEntries) {
			startPane();
			// An empty list ends the run here, which also keeps the division further down from
			// getting a zero.
			if (testEntries.Count < 1) {
				VsUIHelper.warning("Can not execute tests. No tests are enabled for execution.");
				stopPane("No Tests Enabled.");			
				return false;
			}
			
			m_runnerPane.StatusText = "Checking test build status...";
			
			activateResultsPane();
			
			m_buildPane.Clear();
			
			EnvDTE.SolutionConfiguration solutionConfiguration = m_env.appObject.Solution.SolutionBuild.ActiveConfiguration;
			
			m_env.saveModifiedFiles();
		
			foreach (TestEntry entry in testEntries) {
				// The test name is used as the project name.
				Project p = VsSolutionHelper.getProjectByName(m_env.currentSolution, entry.testName);
				m_env.appObject.Solution.SolutionBuild.BuildProject(solutionConfiguration.Name, p.UniqueName, true);
				if (! m_env.buildStatus) {
					m_buildPane.OutputString("AnyUnit: Can't run project tests - build failed, see build results for details.");					
					stopPane("Build Failed.");			
					return false;					
				}
			}
			
			// Stored before running, so a run canceled partway still replaces the old entries;
			// entries not reached keep no runResult.
			m_testEntries = testEntries;
			
			activateRunnerPane();
			m_runnerPane.StatusText = "Running...";
			int total = testEntries.Count;
		
			// Integer step: with 3 entries each test that returns results adds 33, so the bar
			// reaches 99 until stopPane sets 100 at the end.
			int pct = 100/total;
			int projectCounter = 0;
			int failedTests = 0;
			EnvDTE.StatusBar statusBar = m_env.appObject.StatusBar;
			statusBar.Animate(true, vsStatusAnimation.vsStatusAnimationGeneral);
			
			string curTestSetName = null;
			TaskList taskList = VsUIHelper.taskList(m_env.appObject);
			clearTaskList();
			
			ExecFactory execFactory = new ExecFactory();
			
			foreach (TestEntry entry in testEntries) {	
				if (! m_conf.inTestRunMode) {
					stopPane("Test Execution Canceled.");
					m_env.status("Test Execution Canceled.");
					return false;
				}
						
				projectCounter += 1;
				Project prj = VsSolutionHelper.getProjectByName(m_env.currentSolution, entry.testName);					
				statusBar.Progress(true, "Executing " + prj.Name + "...", projectCounter, total); 
				statusBar.SetLineColumnCharacter(projectCounter, total, 0);
				string testRunnerName = TestProjectHelper.getTestRunnerName(prj);
			
				string configParams = m_conf.runnerConfig(testRunnerName);
				// The factory picks the executor by the runner name read from the project, and the
				// build pane receives its output.
				IExec testRunnerExec = execFactory.create(testRunnerName, m_env.appObject, m_buildPane, configParams);
				TestResults testResults = testRunnerExec.run(prj);
				// No results counts as a failure but leaves the set result, runResult and progress
				// untouched.
				if (testResults == null) {
					failedTests += 1;
					m_runnerPane.ProgressSuccessful = false;
					continue;
				}
				// A set is marked Success when its first entry with results is reached, and
				// Failure by any failing entry. The mark is reset only when the set name changes,
				// so it holds only while entries of one set are adjacent.
				if (curTestSetName != entry.testSetName) {
					m_runnerPane.set_TestSetResult(entry.testSetName, TestResult.Success);
					curTestSetName = entry.testSetName;
				}
				entry.runResult = testResults.output;
				if (! testResults.status) {					
					failedTests += 1;
					m_runnerPane.ProgressSuccessful = false;
					m_runnerPane.set_TestSetResult(entry.testSetName, TestResult.Failure);
					m_runnerPane.set_TestResult(entry.testSetName, entry.testName, TestResult.Failure);
				}
				else {
						m_runnerPane.set_TestResult(entry.testSetName, entry.testName, TestResult.Success);
				}	
				m_runnerPane.ProgressPercentage += pct;
				// The test's old result nodes are cleared before the helper adds the new ones
				// along with task list items.
				m_runnerPane.ClearNodeTree(entry.testSetName, entry.testName);
				RunnerPaneHelper.updateTestResults(m_runnerPane, taskList, entry.testSetName, entry.testName, testResults);
		} //end project Collection
		string finalMessage = "Executed total " + total + " test projects, " + failedTests + " failed.";
		m_buildPane.OutputString(System.Environment.NewLine + finalMessage + System.Environment.NewLine);
		
		// Passing false ends the status bar progress display.
		statusBar.Progress(false, "Executed " + total + ", " + failedTests + " failed.", total, failedTests);
		statusBar.Animate(false, vsStatusAnimation.vsStatusAnimationGeneral);
		if (failedTests > 0)
			statusBar.Highlight(true);
		statusBar.Text = finalMessage;
		m_env.status(finalMessage);
		stopPane(finalMessage, 100);
		// True only when every entry returned results and passed.
		return failedTests <= 0;
	}


		/// <summary>
		/// Runs projects passed in directly instead of test sets. Build failures go to the build
		/// pane, runner output goes to the add-in pane, and results go to the pane's immediate
		/// list, keyed by project name.
		/// </summary>
		public bool runContextTests(ArrayList projects) {
			ArrayList testEntries = new ArrayList();

			startPane();

			StudioEnvironment studioEnv = m_conf.studioEnvironment;
			EnvDTE.StatusBar statusBar = studioEnv.appObject.StatusBar;
			OutputWindowPane buildPane = VsUIHelper.windowPane(studioEnv.appObject, m_conf.buildPaneName);
			buildPane.Activate();
			buildPane.Clear();
			
			EnvDTE.SolutionConfiguration solutionConfiguration = studioEnv.currentSolution.SolutionBuild.ActiveConfiguration;

			studioEnv.saveModifiedFiles();
			
			foreach (Project p in projects) {
				studioEnv.currentSolution.SolutionBuild.BuildProject(solutionConfiguration.Name, p.UniqueName, true);
				if (! studioEnv.buildStatus) {
					buildPane.OutputString("AnyUnit: Can't run project tests - build failed, see build results for details.");							
					statusBar.Text = "Can't run tests - build failed, see log for details.";
					stopPane(statusBar.Text);
					return false;					
				}
			}
		
			int projectCounter = 0;
			int totalProjects = projects.Count;
			int failedTests = 0;
			statusBar.Animate(true, vsStatusAnimation.vsStatusAnimationGeneral);
		
			OutputWindowPane addinPane = VsUIHelper.windowPane(studioEnv.appObject, m_conf.addinPaneName);
			addinPane.Activate();
			addinPane.Clear();
			
			activateRunnerPane();
			TaskList taskList = VsUIHelper.taskList(studioEnv.appObject);
			clearTaskList();
			
			ExecFactory execFactory = new ExecFactory();
			
			// An empty list gives no step and the run reports 0 test projects. With 3 projects
			// each success adds 33.
			int pct = projects.Count > 0 ? 100/projects.Count : 0;
			
			foreach (Project project in projects) {				
				// As in run, a stop request from the pane ends the loop before the next project.
				if (! m_conf.inTestRunMode) {
					stopPane("Test Execution Canceled.");
					studioEnv.status("Test Execution Canceled.");
					return false;
				}
				projectCounter += 1;
				statusBar.Progress(true, "Executing " + project.Name + "...", projectCounter, totalProjects); 
				statusBar.SetLineColumnCharacter(projectCounter, totalProjects, 0);	


				string testRunnerName = TestProjectHelper.getTestRunnerName(project);
			
				string configParams = m_conf.runnerConfig(testRunnerName);
				IExec testRunnerExec = execFactory.create(testRunnerName, studioEnv.appObject, addinPane, configParams);
				TestResults testResults = testRunnerExec.run(project);				
				// A runner that returns no results counts as a failure, as in run; nothing is shown
				// for it.
				if (testResults != null) {					
				    m_runnerPane.AddImmediateTestResult(
				    	project.Name, 
				    	testResults.status ? TestResult.Success : TestResult.Failure, 
				    	testResults.status ? " Tests completed successfully." : "Tests failed.");
				  	
					m_runnerPane.ProgressPercentage += pct;


					// Stored under CONTEXT_TEST_SET so that showContextTestResults can find it by
					// project name.
					TestEntry entry = new TestEntry(CONTEXT_TEST_SET, project.Name);			
					entry.runResult = testResults.output;
					testEntries.Add(entry);
												
					if (! testResults.status) {					
						failedTests += 1;
						m_runnerPane.ProgressSuccessful = false;
					}
					else if (failedTests == 0) {
						m_runnerPane.ProgressSuccessful = true;
					}	
					
					m_runnerPane.ClearImmediateNodeTree(project.Name);
					RunnerPaneHelper.updateImmediateTestResults(m_runnerPane, taskList, project.Name, testResults);
				}
				else {
					failedTests += 1;
					m_runnerPane.ProgressSuccessful = false;
				}
			}
			addinPane.OutputString(System.Environment.NewLine + "AnyUnit: test execution completed: " + totalProjects + " test projects, " + failedTests + " failed." + System.Environment.NewLine);
			statusBar.Progress(false, "Executed " + totalProjects + ", " + failedTests + " failed.", totalProjects, failedTests);
			statusBar.Animate(false, vsStatusAnimation.vsStatusAnimationGeneral);
			if (failedTests > 0)
				statusBar.Highlight(true);
			statusBar.Text = "Executed total " + totalProjects + " test projects, " + failedTests + " failed.";			

			// Only a run that completes its loop replaces m_contextEntries; a failed build or a
			// cancel keeps the previous entries.
			m_contextEntries = testEntries;
			stopPane(statusBar.Text, 100);
			return failedTests <= 0;
		}
	
		/// <summary>
		/// The form is given this runner along with the set name.
		/// </summary>
		public void addTestForm( string testSetName ) {
			AddTestForm addTestForm = new AddTestForm( m_conf, this, testSetName);
			addTestForm.setTitle = "Test Set '" + testSetName + "': Add/Remove Test(s)";
			addTestForm.ShowDialog();
		}
		
		/// <summary>
		/// The test is added and its state set before the pane node is created, so the node starts
		/// with the stored state.
		/// </summary>
		public void addTest(string testSetName, string testName, bool status) {
			m_tsCollection.addTest(testSetName, testName);
			m_tsCollection.setTestState(testSetName, testName, status); 
			m_runnerPane.AddTest(testSetName, testName, "", status);	
			updateStorage();
	    }
	    
		/// <summary>
		/// Only traces and saves; no set is renamed here.
		/// </summary>
		public void renameTestSet(string setName, string oldName, string newName) {
			Tracer.debug("test set {0} renaming test set {1} -> {2} ", setName, oldName, newName);
			updateStorage();
		}	
		
		/**
		 * save to storage
		 */
	    public void save() {
			// Globals are written first, then the collection's own parameterless save runs.
			updateStorage();
	        m_tsCollection.save();
	    }

	    public void updateStorage() {
			// Writes the whole collection into the solution's Globals object.
			m_tsCollection.save(m_env.appObject.Solution.Globals);				
    	}		
    	   			
		public void showTestResults( string tSetName, string testName) {
			_show(tSetName, testName, m_testEntries);
		}	
				
		public void showContextTestResults( string testName) {
			_show(CONTEXT_TEST_SET, testName, m_contextEntries);
		}	
		
		/// <summary>
		/// Searches the list in order for the first entry matching both names and writes its stored
		/// output to the add-in pane, which is cleared first. The not-found message is written
		/// without a trailing newline.
		/// </summary>
		private void _show(string tSetName, string testName, ArrayList entries) {
			activateResultsPane();
			OutputWindowPane addinPane = VsUIHelper.windowPane(m_env.appObject, m_conf.addinPaneName);
			addinPane.Activate();
			addinPane.Clear();
		
			string s;
			foreach (TestEntry entry in entries) {
				if (entry.testSetName == tSetName && entry.testName == testName) {
					s = String.Format("Test run results for test {0} in test set {1}", testName, tSetName);
					addinPane.OutputString(s + ":" + System.Environment.NewLine);
					addinPane.OutputString(entry.runResult);
					m_env.status(s + ".");
					return;
				}
			}
			addinPane.OutputString(String.Format("No run results found for test {0} in test set {1}", testName, tSetName));			
		}
	
		public ITestRunnerPane pane{ get { return m_runnerPane; } }
			
		/// <summary>
		/// Gives focus to the Output tool window.
		/// </summary>
		private void activateResultsPane() {
			Window resultsPane = m_env.appObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
			resultsPane.SetFocus();
		}
		
		private void activateRunnerPane() {
			// The runner tool window is found by its GUID.
			Window runnerPane = m_env.appObject.Windows.Item(EventHandlerHelper.RUNNER_TOOL_WINDOW_GUID);
			if (runnerPane != null)
				runnerPane.Visible = true;
			runnerPane.SetFocus();
		}
	
		/// <summary>
		/// Deletes only task items in the AnyUnit category; a delete that throws is ignored, so the
		/// remaining items are still tried.
		/// </summary>
		private void clearTaskList() {
			TaskList tasks = VsUIHelper.taskList(m_env.appObject);
			foreach (TaskItem item in tasks.TaskItems) {
				if (item.Category == "AnyUnit") {
					try {
						item.Delete();
					}
					catch {
						// do nothing
					}
				}
			}			
		}
	}
}
