/*
 * Drives the add-in's generation commands end to end through an AddinSession opened on the App
 * solution. Commands run by name, registry options decide whether dialogs show and which names are
 * generated, and dialogs are answered by timers that find open forms by name. The assertions then
 * read the made projects: files, generated text, build settings, references, globals and build
 * dependencies. The constructor enables AnyUnit for each test's session. Dispose closes the
 * session and deletes the three option values, so options set in one test do not reach the next.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.Win32;
using Microsoft.VisualStudio.VCProjectEngine;
using VSLangProj;
using Xunit;

/// <summary>
/// Generating tests from layouts: Add Unit Test Project, Add Test Suite and Add Test Case, run
/// through Connect.Exec on the stand-in IDE over App (CsLib, CppLib, VbLib, each with a Calculator
/// class), AnyUnit enabled, dialogs answered from the test.
/// </summary>
public class GenerationTests : IDisposable
{
	/// <summary>The add-in's language settings under its installer's key.</summary>
	const string SETTINGS = Studio.Host.REGISTRY_ROOT + "\\Addins\\" + AddinSession.ADDIN_NAME + "\\AnyUnit Language Settings";

	/// <summary>
	/// xUnit makes a new instance for each test, so every test gets its own session.
	/// </summary>
	AddinSession session = new AddinSession("App");

	public GenerationTests()
	{
		// AnyUnit is switched on before any test runs a generation command.
		session.exec("EnableAnyUnit");
	}

	public void Dispose()
	{
		session.Dispose();
		// CreateSubKey also opens the key when it already exists, and DeleteValue with false
		// ignores values that are absent, so cleanup works whether or not the test called options.
		using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SETTINGS))
		{
			key.DeleteValue("InteractiveMode", false);
			key.DeleteValue("GenerateNamesForClasses", false);
			key.DeleteValue("GenerateNamesForFunctions", false);
		}
	}

	/// <summary>
	/// The registry options: the dialog shown or not, suites generated from the classes or not, cases
	/// for global functions or not.
	/// </summary>
	static void options(bool interactive, bool suitesFromClasses, bool casesFromFunctions)
	{
		// The options are written under the local machine hive as the strings 1 and 0.
		using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SETTINGS))
		{
			key.SetValue("InteractiveMode", interactive ? "1" : "0");
			key.SetValue("GenerateNamesForClasses", suitesFromClasses ? "1" : "0");
			key.SetValue("GenerateNamesForFunctions", casesFromFunctions ? "1" : "0");
		}
	}

	/// <summary>Add Unit Test Project on a project, from a layout; the test project made.</summary>
	Project addTestProject(string project, string layout)
	{
		// The active layout is set on the live configuration before the command runs. The made
		// project is then looked up as the project name plus Test, the same pattern as the
		// $(ProjectName)Test default in the configuration tests.
		session.configuration.solutionConfiguration.layoutSection.activeLayout = layout;
		session.select(project);
		session.exec("AddUnitTestProject");
		return session.project(project + "Test");
	}

	/// <summary>
	/// Answers a form each time it shows with the next of the answers, each filling it and clicking
	/// (a dialog shown again keeps its last result, so a showing is told by VisibleChanged).
	/// </summary>
	static IDisposable answerEach(string formName, params Action<Form>[] answers)
	{
		// A Windows Forms timer ticks on the UI thread, including inside a modal dialog's message
		// loop, so the answers run while exec is still waiting on the dialog.
		Timer timer = new Timer();
		timer.Interval = 50;
		int next = 0;
		bool busy = false;	// a nested dialog's loop ticks too
		// seen holds the forms already hooked, so each form gets exactly one VisibleChanged
		// handler. due holds the forms shown and not yet answered.
		ArrayList seen = new ArrayList(), due = new ArrayList();
		timer.Tick += delegate
		{
			Form form = Application.OpenForms[formName];
			// Once every answer is used, ticks do nothing, so any later showing gets no answer
			// from this timer.
			if (form == null || next == answers.Length || busy)
				return;
			// A form met for the first time counts as due at once, since its first showing may
			// come before the handler exists.
			if (!seen.Contains(form))
			{
				seen.Add(form);
				due.Add(form);
				form.VisibleChanged += delegate { if (form.Visible) due.Add(form); };
			}
			// A hidden form, or one already answered for this showing, is left alone until
			// VisibleChanged marks it visible and due again.
			if (!form.Visible || !due.Contains(form))
				return;
			due.Remove(form);
			// An answer's click can open a nested modal dialog whose loop ticks this same timer.
			// busy keeps those ticks from answering the outer form again or taking the next answer
			// early.
			busy = true;
			answers[next++](form);
			busy = false;
		};
		timer.Start();
		// The timer is returned as the IDisposable for a using block, and disposing it stops the
		// answering.
		return timer;
	}

	static void click(Form form, string button)
	{
		((Button)AddinSession.find(form, button)).PerformClick();
	}

	static string read(Project prj, string file)
	{
		// Reads a file from the folder that holds the project file.
		return File.ReadAllText(Path.Combine(Path.GetDirectoryName(prj.FullName), file));
	}

	static object[] requiredProjects(Project prj)
	{
		// RequiredProjects gives the projects this one depends on in the solution build. The tests
		// expect exactly the project under test.
		return (object[])prj.DTE.Solution.SolutionBuild.BuildDependencies.Item(prj.UniqueName).RequiredProjects;
	}

	[Fact]
	public void AddUnitTestProjectMakesTheCppAndVbTestProjectsFromTheLayoutAndTheCode()
	{
		// Suites from classes are on, while dialogs and global functions are off. The C++ project
		// gets Main.cpp plus one suite for Calculator, whose two methods become two CPPUNIT_TEST
		// lines.
		options(false, true, false);
		Project cpp = addTestProject("CppLib", "CppUnit");
		Assert.Equal(new[] { "Main.cpp", "TestCalculator.cpp", "TestCalculator.h" }, names(cpp));
		// Line endings are normalized first, and the two case lines must appear next to each
		// other, each indented with a tab.
		Assert.Contains("\tCPPUNIT_TEST(testadd);\n\tCPPUNIT_TEST(testmultiply);\n", read(cpp, "TestCalculator.h").Replace("\r\n", "\n"));
		// The first configuration of the made project must carry the C++ settings checked in the
		// configuration tests: application type and /usr/include.
		VCConfiguration debug = (VCConfiguration)((IVCCollection)((VCProject)cpp.Object).Configurations).Item(1);
		Assert.Equal(ConfigurationTypes.typeApplication, debug.ConfigurationType);
		Assert.Equal("/usr/include", ((VCCLCompilerTool)((IVCCollection)debug.Tools).Item("VCCLCompilerTool")).AdditionalIncludeDirectories);
		// The globals record the project under test as a path relative to the solution, the layout
		// used and the suite names.
		Assert.Equal("CppLib\\CppLib.vcproj", cpp.Globals["utm.projectUnderTest"]);
		Assert.Equal("CppUnit", cpp.Globals["utm.layout"]);
		Assert.Equal("TestCalculator", cpp.Globals["utm.suite"]);
		Assert.Equal(new object[] { session.project("CppLib") }, requiredProjects(cpp));

		Project vb = addTestProject("VbLib", "VBNUnit");
		Assert.Equal(new[] { "TestCalculator.vb" }, names(vb));
		Assert.Contains("Public Sub testAdd()", read(vb, "TestCalculator.vb"));
		Assert.Equal(prjOutputType.prjOutputTypeLibrary, vb.Properties.Item("OutputType").Value);
		Assert.Equal(new[] { "System", "nunit.framework" }, references(vb));
		Assert.Equal("VbLib\\VbLib.vbproj", vb.Globals["utm.projectUnderTest"]);
		Assert.Equal(new object[] { session.project("VbLib") }, requiredProjects(vb));
		// session.messages stays empty through both commands.
		Assert.Empty(session.messages);
	}

	[Fact]
	public void AddUnitTestProjectDialogRefusesAnExistingFolderForCSharpAndTakesSuitesFromTheCode()
	{
		// Interactive mode is on and suites from classes are off, so the dialog must supply both
		// the folder and the suites.
		options(true, false, false);
		string taken = Path.Combine(session.dir, "Taken");
		Directory.CreateDirectory(taken);
		// The first answer points at an existing folder, which C# refuses with one message. The
		// second answer handles the next showing: it gives a new folder, adds suites from the code
		// and confirms.
		using (answerEach("AddUnitTestProjectDialogNew",
			form =>
			{
				AddinSession.find(form, "m_folder").Text = taken;
				click(form, "ok_button");
			},
			form =>
			{
				AddinSession.find(form, "m_folder").Text = Path.Combine(session.dir, "CsLibTest");
				// The nested AddFromCodeDialog is answered by its own helper while the click on
				// fromCode_button waits. The outer timer's busy flag keeps it from acting in the
				// meantime.
				using (AddinSession.answer("AddFromCodeDialog", null, "ok_button"))
					click(form, "fromCode_button");
				click(form, "ok_button");
			}))
		{
			session.select("CsLib");
			session.exec("AddUnitTestProject");
		}
		Assert.StartsWith("Cannot create C# or VB.NET test project in the existing directory.", (string)Assert.Single(session.messages));
		Project cs = session.project("CsLibTest");
		Assert.Equal(new[] { "TestCalculator.cs" }, names(cs));
		Assert.Contains("public void testmultiply()", read(cs, "TestCalculator.cs"));
		Assert.Equal(new[] { "System", "nunit.framework" }, references(cs));
		Assert.Equal("CsLib\\CsLib.csproj", cs.Globals["utm.projectUnderTest"]);
		Assert.Equal(new object[] { session.project("CsLib") }, requiredProjects(cs));
	}

	/// <summary>
	/// CppLib's free function clampSide gets the suite TestGlobals only when cases for global
	/// functions are asked for.
	/// </summary>
	[Fact]
	public void AddUnitTestProjectMakesTheGlobalsSuiteOnlyWhenFunctionsAreAsked()
	{
		// First run without global functions. The project is then removed and its folder deleted,
		// so the second run can make CppLibTest again in the same place.
		options(false, true, false);
		Project cpp = addTestProject("CppLib", "CppUnit");
		Assert.Equal(new[] { "Main.cpp", "TestCalculator.cpp", "TestCalculator.h" }, names(cpp));
		session.host.dte.Solution.Remove(cpp);
		Directory.Delete(Path.GetDirectoryName(cpp.FullName), true);

		// With functions on, clampSide adds TestGlobals.cpp and TestGlobals.h, and utm.suite lists
		// both suites joined by a semicolon.
		options(false, true, true);
		cpp = addTestProject("CppLib", "CppUnit");
		Assert.Equal(new[] { "Main.cpp", "TestCalculator.cpp", "TestCalculator.h", "TestGlobals.cpp", "TestGlobals.h" }, names(cpp));
		Assert.Contains("CPPUNIT_TEST(testclampSide);", read(cpp, "TestGlobals.h"));
		Assert.Equal("TestCalculator;TestGlobals", cpp.Globals["utm.suite"]);
	}

	/// <summary>
	/// A C# test project made by Add Unit Test Project builds as the library it is and runs with
	/// NUnit in the same session.
	/// </summary>
	[Fact]
	public void ACSharpTestProjectRunsWithNUnitInTheSessionThatMadeIt()
	{
		options(false, true, false);
		Project cs = addTestProject("CsLib", "CSharpNUnit");
		// How the tests run is set before RunTestCases. The expected dump shows both generated
		// cases failing with Test not implemented, and no session messages.
		RunTests.useNUnitConsole();
		UnitTestMonitor.TestProjectHelper.setTestRunnerName(cs, "NUnit 2.2.0");
		session.select("CsLibTest");
		session.exec("RunTestCases");
		Assert.Equal("Context Test Results|CsLibTest-|CsLibTest-|TestCalculator-|"
			+ "CsLibTest.TestCalculator.testadd-|Failure:Test not implemented-|Stack Trace-|"
			+ "CsLibTest.TestCalculator.testmultiply-|Failure:Test not implemented-|Stack Trace-|", RunTests.dump(RunTests.contextResults(session)));
		Assert.Empty(session.messages);
	}

	[Fact]
	public void AddTestSuiteAddsTheSuiteFilesAndRefusesADuplicateName()
	{
		// With all options off, the new project has no suites, so Test.cs can come only from Add
		// Test Suite.
		options(false, false, false);
		Project cs = addTestProject("CsLib", "CSharpNUnit");
		Assert.Empty(names(cs));
		session.select("CsLibTest");
		Action<Form> ok = form => click(form, "ok_button");
		// The first two answers confirm the two commands, and the second command is refused. The
		// cancel answer closes any further showing of the dialog.
		using (answerEach("AddTestSuiteDialog", ok, ok, form => click(form, "cancel_button")))
		{
			session.exec("AddTestSuite");
			session.exec("AddTestSuite");
		}
		// Only Test.cs exists, named after the default suite name Test, and the duplicate gives
		// exactly the message checked.
		Assert.Equal(new[] { "Test.cs" }, names(cs));
		Assert.Contains("public class Test", read(cs, "Test.cs"));
		Assert.Equal("Test", cs.Globals["utm.suite"]);
		Assert.Equal("Project CsLibTest already has test suite with name Test", Assert.Single(session.messages));
	}

	[Fact]
	public void AddTestCaseInsertsTheCaseNamedFromTheCodeAtTheCursorAtTheSuiteMarker()
	{
		options(false, true, false);
		Project cpp = addTestProject("CppLib", "CppUnit");
		// The caret is placed inside Calculator::multiply, the same position at which the helper
		// library test reads that code element, so the dialog can propose a name from it.
		Window code = session.host.dte.OpenFile(EnvDTE.Constants.vsViewKindCode, Path.Combine(session.dir, "CppLib", "Calculator.cpp"));
		((TextSelection)code.Selection).MoveToLineAndOffset(8, 20, false);
		string name = null;
		using (AddinSession.answer("AddTestCaseForm", form =>
			{
				// The proposed name is read before the suite is chosen: test + Calculator + _ +
				// multiply gives testCalculator_multiply.
				name = AddinSession.find(form, "testCaseNameTextBox").Text;
				((ComboBox)AddinSession.find(form, "m_suites")).SelectedItem = "TestCalculator";
			}, "ok_button"))
			session.exec("AddTestCase");
		Assert.Equal("testCalculator_multiply", name);
		string h = read(cpp, "TestCalculator.h");
		// In the header the new case comes after the generated testmultiply and before the suite's
		// registration marker, which stays last for further cases.
		Assert.True(h.IndexOf("CPPUNIT_TEST(testmultiply);") < h.IndexOf("CPPUNIT_TEST(testCalculator_multiply);"));
		Assert.True(h.IndexOf("CPPUNIT_TEST(testCalculator_multiply);") < h.IndexOf("MARKER: ITERATE_CASE_REG ,SUITE_NAME=TestCalculator"));
		Assert.Contains("void TestCalculator::testCalculator_multiply()", read(cpp, "TestCalculator.cpp"));
		Assert.Empty(session.messages);
	}

	/// <summary>The names of a project's files, sorted.</summary>
	static string[] names(Project prj)
	{
		ArrayList list = new ArrayList();
		foreach (string f in Dalvelix.VsProjectHelper.getAllProjectFiles(prj))
			list.Add(Path.GetFileName(f));
		// Sorted, so the comparisons do not depend on the order in which the project lists its
		// files.
		list.Sort();
		return (string[])list.ToArray(typeof(string));
	}

	static string[] references(Project prj)
	{
		ArrayList list = new ArrayList();
		// References keep the project's order, which the tests expect to be System, then
		// nunit.framework.
		foreach (Reference r in ((VSProject)prj.Object).References)
			list.Add(r.Name);
		return (string[])list.ToArray(typeof(string));
	}
}
