using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Xunit;

/// <summary>
/// The dialogs of Set Projects Under Test, Set Test Runner and Solution Configuration, run through
/// Connect.Exec and answered from the test.
/// </summary>
public class DialogTests
{
	/// <summary>
	/// App with AnyUnit enabled and VbLib a test project (as marking it leaves it), selected.
	/// </summary>
	static Project open(AddinSession session)
	{
		session.exec("EnableAnyUnit");
		Project tests = session.select("VbLib");
		tests.Globals["utm.layout"] = "VBNUnit";
		tests.Globals.set_VariablePersists("utm.layout", true);
		return tests;
	}

	/// <summary>Checks the named projects in Set Projects Under Test and unchecks the others.</summary>
	static Action<Form> check(params string[] names)
	{
		return delegate(Form form)
		{
			CheckedListBox list = (CheckedListBox)AddinSession.find(form, "m_projectListBox");
			for (int i = 0; i < list.Items.Count; i++)
				list.SetItemChecked(i, Array.IndexOf(names, list.Items[i].ToString()) != -1);
		};
	}

	[Fact]
	public void SetProjectsUnderTestStoresThemAndTheBuildDependency()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			Project tests = open(session);
			string lib = session.project("CsLib").UniqueName;
			using (AddinSession.answer("SetProjectsUnderTestForm", check("CsLib"), "ok_button"))
				session.exec("SetProjectsUnderTest");
			using (AddinSession.answer("SetProjectsUnderTestForm", check("CppLib"), "cancel_button"))
				session.exec("SetProjectsUnderTest");

			Assert.Equal(lib, tests.Globals["utm.projectUnderTest"]);
			ArrayList required = new ArrayList();
			foreach (Project prj in (IEnumerable)session.host.dte.Solution.SolutionBuild.BuildDependencies.Item(tests.UniqueName).RequiredProjects)
				required.Add(prj.UniqueName);
			Assert.Equal(new object[] { lib }, required.ToArray());
		}
	}

	[Fact]
	public void SetTestRunnerStoresTheChosenRunner()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			Project tests = open(session);
			using (AddinSession.answer("SetTestRunnerDialog",
				delegate(Form form) { ((ComboBox)AddinSession.find(form, "m_runners")).SelectedItem = "NUnit 2.2.0"; }, "ok_button"))
				session.exec("SetTestRunner");
			using (AddinSession.answer("SetTestRunnerDialog",
				delegate(Form form) { ((ComboBox)AddinSession.find(form, "m_runners")).SelectedItem = "generic"; }, "cancel_button"))
				session.exec("SetTestRunner");
			Assert.Equal("NUnit 2.2.0", tests.Globals["utm.runnername"]);
		}
	}

	/// <summary>Sets the test case prefix in the Unit Test Project group of Solution Configuration.</summary>
	static Action<Form> prefix(string value)
	{
		return delegate(Form form)
		{
			TreeView tree = (TreeView)AddinSession.find(form, "m_groupTree");
			tree.SelectedNode = tree.Nodes.Find("unit_test_project", true)[0];
			AddinSession.find(form, "testcase_prefix").Text = value;
		};
	}

	[Fact]
	public void SolutionConfigurationSavesAChangedValue()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			open(session);
			using (AddinSession.answer("SolutionConfigurationForm", prefix("check"), "ok_button"))
				session.exec("SolutionConfiguration");
			using (AddinSession.answer("SolutionConfigurationForm", prefix("other"), "cancel_button"))
				session.exec("SolutionConfiguration");
			Assert.Equal("check", session.host.dte.Solution.Globals["utm.unit_test_project.testcase_prefix"]);
			Assert.Equal("check", session.configuration.solutionConfiguration.unitTestSection.testcasePrefix);
		}
	}

	/// <summary>
	/// Options runs Solution Configuration through the IDE, which asks its status first: while
	/// the licence is refused the command is unsupported and the IDE refuses to run it.
	/// </summary>
	[Fact]
	public void OptionsAsksTheIdeForSolutionConfiguration()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			open(session);
			Command command = session.host.dte.Commands.Item(AddinSession.ADDIN_NAME + ".SolutionConfiguration", -1);
			CommandEvents events = session.host.dte.Events.get_CommandEvents(command.Guid, command.ID);
			int asked = 0;
			events.BeforeExecute += delegate(string guid, int id, object customIn, object customOut, ref bool cancel) { asked++; };
			PaneUser user = new PaneUser(session);
			((Button)user.control(typeof(Button), "Options")).PerformClick();
			Assert.Equal(1, asked);
			Assert.Null(Application.OpenForms["SolutionConfigurationForm"]);
			Assert.Contains("is not available", (string)session.messages[0]);
		}
	}

	/// <summary>
	/// Add Test Suite on the test project VbLib: a suite name typed and accepted with Enter, focus
	/// still in the name box, names the suite made.
	/// </summary>
	[Fact]
	public void AddTestSuiteTakesTheNameTypedLast()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			Project tests = open(session);
			using (AddinSession.answer("AddTestSuiteDialog", delegate(Form form)
				{
					AddinSession.find(form, "m_suiteName").Focus();
					AddinSession.find(form, "m_suiteName").Text = "TestTyped";
				}, "ok_button"))
				session.exec("AddTestSuite");
			Assert.Equal("TestTyped", tests.Globals["utm.suite"]);
			Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(tests.FullName), "TestTyped.vb")));
		}
	}

	/// <summary>
	/// Add Test Suite on CsLib, whose only test project VbLib is a legacy one (left out of the
	/// list): the dialog opens, with nothing to add to.
	/// </summary>
	[Fact]
	public void AddTestSuiteOpensWithNoTestProjectToList()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			Project tests = open(session);
			tests.Globals["utm.layout"] = UnitTestMonitor.TestProjectHelper.LEGACY_TEST_PROJECT_LAYOUT;
			tests.Globals["utm.projectUnderTest"] = session.select("CsLib").UniqueName;
			bool okEnabled = true;
			using (AddinSession.answer("AddTestSuiteDialog",
				delegate(Form form) { okEnabled = AddinSession.find(form, "ok_button").Enabled; }, "cancel_button"))
				session.exec("AddTestSuite");
			Assert.Empty(session.messages);
			Assert.False(okEnabled);
		}
	}
}
