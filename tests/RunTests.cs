using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.Win32;
using Microsoft.VisualStudio.VCProjectEngine;
using Xunit;
using Dalvelix;
using UnitTestMonitor;

/// <summary>
/// Running tests: the stand-in IDE builds the test projects of data/Runs (a C# NUnit 3 project and
/// a C++ CppUnit program, each with a passing and a failing test, both testing the project Calc),
/// the add-in runs them with its runners and shows the results in the Test Runner pane, the Output
/// window, the status bar and the Task List.
/// </summary>
public class RunTests
{
	private static readonly string STUBS = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "stubs"));
	private const string SUMMARY = "Executed total {0} test projects, {1} failed.";

	/// <summary>
	/// VsProcess runs every runner through cmd.exe: its stand-in goes first on PATH.
	/// </summary>
	static RunTests()
	{
		Environment.SetEnvironmentVariable("PATH", Path.Combine(STUBS, "cmd") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
	}

	[Fact]
	public void RunTestSetsShowsEachRunnersResultsAndStepsThroughTheFailuresInTheTaskList()
	{
		using (AddinSession session = runs())
		{
			Assert.True(session.exec("RunTestSets"));

			Assert.Contains("Build started: Project: CppTests", session.host.outputText("Build"));
			Assert.Contains(String.Format(SUMMARY, 2, 2), session.host.outputText("Build"));
			Assert.Equal(String.Format(SUMMARY, 2, 2), session.host.dte.StatusBar.Text);
			Assert.Equal("Unit-|CsTests-|CalcTests-|CalcTests.Adds+|CalcTests.Fails-|Failure:  sum\n  Expected: 6\n  But was:  5\n-|Stack Trace-|"
				+ "CppTests-|Assertion:CalcTest::fails-|CalcTest::adds+|", dump(tree(session).Nodes["Unit"]));
			Assert.Equal("", dump(tree(session).Nodes["Native"]));

			TaskItems tasks = taskList(session).TaskItems;
			Assert.Equal(2, tasks.Count);
			tasks.Item(1).Select();
			session.host.executeCommand("View.NextTask");
			assertShown(session, "CppTests/CalcTest.cpp", 13);
			session.host.executeCommand("View.PreviousTask");
			assertShown(session, "CsTests/CalcTests.cs", 15);
			Assert.Empty(session.messages);
		}
	}

	[Fact]
	public void PaneRunsATestAndATestSetAndShowsATestsOutputAndAFailuresDetails()
	{
		using (AddinSession session = runs())
		{
			PaneUser pane = new PaneUser(session);
			TreeView runner = pane.tree;

			pane.click(runner.Nodes["Unit"].Nodes["CsTests"], "Run", null);
			Assert.Contains(String.Format(SUMMARY, 1, 1), session.host.outputText("Build"));
			pane.click(runner.Nodes["Unit"].Nodes["CsTests"], "Show", null);
			Assert.Contains("Test run results for test CsTests in test set Unit:", session.host.outputText("AnyUnit"));
			Assert.Contains("1) Failed : CalcTests.Fails", session.host.outputText("AnyUnit"));
			TreeNode failure = runner.Nodes["Unit"].Nodes["CsTests"].Nodes[0].Nodes[1].Nodes[0];
			pane.click(failure, "Show", null);
			assertShown(session, "CsTests/CalcTests.cs", 15);

			pane.click(runner.Nodes["Native"], "Run", null);
			Assert.Equal(String.Format(SUMMARY, 1, 1), session.host.dte.StatusBar.Text);
			Assert.Equal("Native-|CppTests-|Assertion:CalcTest::fails-|CalcTest::adds+|", dump(runner.Nodes["Native"]));
			Assert.Equal("", dump(runner.Nodes["Unit"]));
			Assert.Empty(session.messages);
		}
	}

	[Fact]
	public void ABuildFailureStopsThePanesRun()
	{
		using (AddinSession session = new AddinSession("BuildFails"))
		{
			((Button) new PaneUser(session).control(typeof(Button), "Run")).PerformClick();

			string build = session.host.outputText("Build");
			Assert.Contains("Broken.cs(4,1): error", build);
			Assert.Contains("AnyUnit: Can't run project tests - build failed", build);
			Assert.DoesNotContain("Executed", build);
			Assert.Equal("", dump(tree(session).Nodes["All"]));
			Assert.Equal(0, taskList(session).TaskItems.Count);
		}
	}

	/// <summary>
	/// The pane's Stop, clicked while the first of the two test projects builds, ends the run (of the
	/// test sets, or of Run Solution Tests) before any test project runs.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void StopDuringTheBuildsEndsTheRunBeforeAnyTestProjectRuns(bool context)
	{
		using (AddinSession session = runs())
		using (Timer timer = new Timer())
		{
			PaneUser pane = new PaneUser(session);
			Button run = (Button) pane.control(typeof(Button), "Run"), stop = (Button) pane.control(typeof(Button), "Stop");
			timer.Interval = 50;
			timer.Tick += delegate
			{
				if (!stop.Enabled)
					return;
				timer.Stop();
				stop.PerformClick();
			};
			timer.Start();
			if (context)
				session.exec("RunSolutionTestCases");
			else
				run.PerformClick();

			Assert.Contains("Build started: Project: CsTests", session.host.outputText("Build"));
			Assert.DoesNotContain("Executed", session.host.outputText("Build"));
			Assert.Equal("", dump(pane.tree.Nodes["Unit"]));
			Assert.Equal("", dump(contextResults(session)));
			Assert.Equal("Test Execution Canceled.", pane.control(typeof(Label), null).Text);
			Assert.True(run.Enabled);
		}
	}

	/// <summary>
	/// CsLib has test projects (Run Project Tests is offered) only while a test project names it;
	/// Run Project Tests over CppLib, whose one test project is no longer marked, runs nothing and
	/// ends with Run available again.
	/// </summary>
	[Fact]
	public void RunProjectTestsFollowsTheProjectsUnderTestAndEndsAnEmptyRun()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			session.exec("EnableAnyUnit");
			Project tests = session.project("VbLib");
			tests.Globals["utm.layout"] = "VBNUnit";
			foreach (string lib in new string[] { "CsLib", "CppLib" })
			{
				TestProjectHelper.setProjectsUnderTest(tests, new System.Collections.ArrayList(new object[] { session.project(lib) }));
				Assert.Equal(lib == "CsLib", TestProjectHelper.hasTestProjects(session.project("CsLib")));
			}

			tests.Globals["utm.layout"] = "";
			session.select("CppLib");
			Assert.True(session.exec("RunProjectTestCases"));
			Assert.Equal(String.Format(SUMMARY, 0, 0), session.host.dte.StatusBar.Text);
			Assert.True(new PaneUser(session).control(typeof(Button), "Run").Enabled);
			Assert.Empty(session.messages);
		}
	}

	/// <summary>
	/// Run Solution Tests, Run Tests and Run Project Tests show each test project's result under the
	/// pane's context results; the generic runner judges by the exit code alone.
	/// </summary>
	[Fact]
	public void ContextRunsShowEachTestProjectsResultUnderContextResults()
	{
		using (AddinSession session = runs())
		{
			session.exec("RunSolutionTestCases");
			Assert.Contains("AnyUnit: test execution completed: 2 test projects, 2 failed.", session.host.outputText("AnyUnit"));
			Assert.Equal("Context Test Results|CsTests-|CalcTests-|CalcTests.Adds+|CalcTests.Fails-|Failure:  sum\n  Expected: 6\n  But was:  5\n-|Stack Trace-|"
				+ "CppTests-|Assertion:CalcTest::fails-|CalcTest::adds+|", dump(contextResults(session)));
			Assert.Equal(2, taskList(session).TaskItems.Count);

			TestProjectHelper.setTestRunnerName(session.select("CppTests"), "generic");
			session.exec("RunTestCases");
			Assert.Equal("Context Test Results|CppTests-|", dump(contextResults(session)));
			Assert.Contains("Executing test project CppTests...", session.host.outputText("AnyUnit"));

			session.select("Calc");
			session.exec("RunProjectTestCases");
			Assert.Equal("Executed total 2 test projects, 2 failed.", session.host.dte.StatusBar.Text);
			Assert.Equal("Context Test Results|CsTests-|CalcTests-|CalcTests.Adds+|CalcTests.Fails-|Failure:  sum\n  Expected: 6\n  But was:  5\n-|Stack Trace-|"
				+ "CppTests-|", dump(contextResults(session)));
			Assert.Empty(session.messages);
		}
	}

	[Fact]
	public void ABuildTheUserStartsRunsTheTestSetsWhenExecuteAfterRebuildIsSet()
	{
		using (AddinSession session = runs())
		using (RegistryKey settings = addinKey().CreateSubKey("AnyUnit Language Settings"))
		{
			settings.SetValue("ExecuteAfterRebuild", "1");
			try
			{
				SolutionBuild build = session.host.dte.Solution.SolutionBuild;
				build.BuildProject(build.ActiveConfiguration.Name, session.project("Calc").UniqueName, true);
				Assert.Equal(String.Format(SUMMARY, 2, 2), session.host.dte.StatusBar.Text);
			}
			finally
			{
				settings.DeleteValue("ExecuteAfterRebuild");
			}
		}
	}

	[Fact]
	public void NUnitReportGivesSuitesCasesAndFailureLocationsAndNothingWhenMalformed()
	{
		using (AddinSession session = runs())
		{
			string console = Path.Combine(session.dir, "console.sh");
			string report = Path.Combine(session.dir, "report.xml");
			File.WriteAllText(console, "#!/bin/sh\ncp '" + report + "' \"${1#/xml=}\"\n");
			System.Diagnostics.Process.Start("chmod", "+x " + console).WaitForExit();
			NUnitExec exec = new NUnitExec((_DTE) session.host.dte, null, "<configuration><nunit_console value=\"" + console + "\"/></configuration>");

			File.WriteAllText(report, "<test-results><test-suite name='CsTests.dll'><results>"
				+ "<test-suite name='CalcTests' success='False'><results><test-case name='Adds' success='True'/>"
				+ "<test-case name='Fails' executed='True' success='False'><failure><message>sum</message>"
				+ "<stack-trace>at CalcTests.Fails () in /src/CalcTests.cs:line 15</stack-trace></failure></test-case>"
				+ "<test-case name='Ignored' executed='False'/></results></test-suite></results></test-suite></test-results>");
			TestResults results = exec.run(session.project("CsTests"));
			Assert.Equal("CsTests- CalcTests- Adds+ Fails- Failure:sum-@/src/CalcTests.cs:15 Stack Trace-@/src/CalcTests.cs:15 Ignored- ", dump(results.root));

			File.WriteAllText(report, "<test-results><test-suite name='CsTests.dll'><results><test-case name='Adds' success='True'>");
			Assert.Equal("CsTests+ ", dump(exec.run(session.project("CsTests")).root));
		}
	}

	[Fact]
	public void CppUnitReportGivesFailuresWithLocationsAndSuccessesAndStopsAtABadLine()
	{
		using (AddinSession session = runs())
		{
			string program = Path.Combine(session.dir, "program.sh");
			string report = Path.Combine(session.dir, "report.xml");
			File.WriteAllText(program, "cat '" + report + "' >&2\nexit 1\n");
			Project prj = session.project("CppTests");
			VCDebugSettings debug = (VCDebugSettings) VsProjectHelper.Cpp.activeConfiguration(prj).DebugSettings;
			debug.Command = "/bin/sh";
			debug.CommandArguments = program;
			CppUnit1_10_2Exec exec = new CppUnit1_10_2Exec((_DTE) session.host.dte, null, null);

			File.WriteAllText(report, "<TestRun><FailedTests><FailedTest id='1'><Name>CalcTest::fails</Name><FailureType>Assertion</FailureType>"
				+ "<Location><File>/src/CalcTest.cpp</File><Line>13</Line></Location><Message>expected 6</Message></FailedTest></FailedTests>"
				+ "<SuccessfulTests><Test id='2'><Name>CalcTest::adds</Name></Test></SuccessfulTests><Statistics/></TestRun>");
			TestResults results = exec.run(prj);
			Assert.Equal("CppTests- Assertion:CalcTest::fails-@/src/CalcTest.cpp:13 CalcTest::adds+ ", dump(results.root));
			Assert.Equal("expected 6", ((TestNode) results.root.children[0]).description);

			File.WriteAllText(report, "<TestRun><SuccessfulTests><Test id='1'><Name>CalcTest::adds</Name></Test></SuccessfulTests>"
				+ "<FailedTests><FailedTest id='2'><Name>CalcTest::fails</Name><Location><Line>x</Line></Location></FailedTest></FailedTests>"
				+ "<SuccessfulTests><Test id='3'><Name>CalcTest::more</Name></Test></SuccessfulTests></TestRun>");
			Assert.Equal("CppTests+ CalcTest::adds+ ", dump(exec.run(prj).root));
		}
	}

	#region helpers
	/// <summary>
	/// A session over data/Runs with the NUnit runner's console set to the nunit-console stand-in.
	/// </summary>
	private static AddinSession runs()
	{
		AddinSession session = new AddinSession("Runs");
		useNUnitConsole();
		return session;
	}

	/// <summary>
	/// The NUnit runner's console set to the nunit-console stand-in.
	/// </summary>
	internal static void useNUnitConsole()
	{
		using (RegistryKey key = addinKey())
		using (RegistryKey nunit = key.CreateSubKey("Test Runner: NUnit"))
			nunit.SetValue("ExecutablePath", Path.Combine(STUBS, "nunit-console", "nunit-console.exe"));
	}

	/// <summary>
	/// The add-in's settings key as the add-in reads it: the current user's if there is one.
	/// </summary>
	private static RegistryKey addinKey()
	{
		string key = Studio.Host.REGISTRY_ROOT + "\\Addins\\" + AddinSession.ADDIN_NAME;
		RegistryKey hive = Registry.CurrentUser.OpenSubKey(key) != null ? Registry.CurrentUser : Registry.LocalMachine;
		return hive.CreateSubKey(key);
	}

	private static TreeView tree(AddinSession session)
	{
		return new PaneUser(session).tree;
	}

	/// <summary>
	/// The pane's context results: its last root node.
	/// </summary>
	internal static TreeNode contextResults(AddinSession session)
	{
		TreeView runner = tree(session);
		return runner.Nodes[runner.Nodes.Count - 1];
	}

	private static TaskList taskList(AddinSession session)
	{
		return (TaskList) session.host.dte.Windows.Item(EnvDTE.Constants.vsWindowKindTaskList).Object;
	}

	/// <summary>
	/// The file is the active document with the line selected.
	/// </summary>
	private static void assertShown(AddinSession session, string file, int line)
	{
		Document doc = session.host.dte.ActiveDocument;
		Assert.Equal(Path.Combine(session.dir, file), doc.FullName);
		Assert.Equal(line, ((TextSelection) doc.Selection).TopLine);
	}

	/// <summary>
	/// A pane node and those below it with their result (+ passed, - failed); empty when no result
	/// was shown.
	/// </summary>
	internal static string dump(TreeNode node)
	{
		if (node.ForeColor != Color.Red && node.ForeColor != Color.Green && node.Parent == null && node.Text != "Context Test Results")
			return "";
		string s = node.Text + (node.ForeColor == Color.Red ? "-" : node.ForeColor == Color.Green ? "+" : "") + "|";
		foreach (TreeNode n in node.Nodes)
			s += dump(n);
		return s;
	}

	/// <summary>
	/// A result node and those below it: name, result and location.
	/// </summary>
	private static string dump(TestNode node)
	{
		string s = node.name + (node.status ? "+" : "-") + (node.lineNumber != 0 ? "@" + node.filename + ":" + node.lineNumber : "") + " ";
		foreach (TestNode n in node.children)
			s += dump(n);
		return s;
	}
	#endregion
}
