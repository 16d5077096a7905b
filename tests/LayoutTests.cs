/*
 * Runs each shipped layout from the add-in's layouts folder through the code generator, the way
 * the three generation commands do, using a new temporary folder per run. generate renders suite
 * TestLib with case testOne, then adds suite TestOther with the files made so far as project
 * files, then adds testTwo to TestOther. It checks results and messages at each step. The facts
 * then check layout-specific text in the files left behind.
 */
using System;
using System.Collections;
using System.IO;
using Dalvelix.AnyUnit.CodeGenerator;
using Xunit;

/// <summary>
/// The layouts shipped in the add-in's folder, driven through the code generator as the three
/// generation commands drive it.
/// </summary>
public class LayoutTests
{
	/// <summary>
	/// Renders a project with one suite and one case, adds a second suite and then a case to it;
	/// returns the project folder. projectFiles are the sorted names produceProject gives, SUITE
	/// standing for the suite name.
	/// </summary>
	static string generate(string layoutName, bool vb, string[] projectFiles, string suiteFile)
	{
		LayoutManager manager = new LayoutManager(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layouts"));
		Assert.Contains(layoutName, manager.layouts);
		Producer producer = new Producer(manager[layoutName]);
		// The VB layout needs the VB marker form, whose comment lines start with an apostrophe, as
		// the VB test checks.
		if (vb)
			producer.setVbMarkers();

		string dir = TestPaths.newTempDir();
		ProjectInformation project = new ProjectInformation("LibTest");
		project.projectDir = dir;
		SuiteInformation first = new SuiteInformation("TestLib");
		first.addTestCase(new TestCaseInformation("testOne"));
		project.addSuite(first);
		Producer.Result res = producer.produceProject(project);
		Assert.True(res.status);
		Assert.Empty(res.userMessages);
		ArrayList expected = new ArrayList();
		foreach (string name in projectFiles)
			expected.Add(Path.Combine(dir, name.Replace("SUITE", "TestLib")));
		ArrayList produced = new ArrayList(res);
		produced.Sort();
		Assert.Equal(expected.ToArray(), produced.ToArray());

		// The files from produceProject become the project files offered to addTestSuite, as in a
		// project the command has just made.
		res = producer.addTestSuite(dir, new ArrayList(res), "LibTest", new SuiteInformation("TestOther"));
		Assert.True(res.status);
		Assert.Empty(res.userMessages);

		SuiteInformation caseInfo = new SuiteInformation("TestOther");
		caseInfo.addTestCase(new TestCaseInformation("testTwo"));
		// Every file in the folder is offered to addTestCase. The later check that TestLib files
		// lack testTwo therefore shows the case goes only to the suite named in caseInfo.
		res = producer.addTestCase(new ArrayList(Directory.GetFiles(dir)), "LibTest", caseInfo, "TestLib");
		Assert.Empty(res.userMessages);
		// Contains is used rather than Equal, because a layout may also rewrite other files; the
		// C++ header gets the case too.
		Assert.Contains(Path.Combine(dir, suiteFile.Replace("SUITE", "TestOther")), new ArrayList(res).ToArray());

		// Every variable was substituted, and the case went to its own suite only.
		foreach (string file in Directory.GetFiles(dir))
		{
			string text = File.ReadAllText(file);
			// No $ may remain in any file. This catches any template variable left unsubstituted,
			// and would also catch a literal $ in a layout.
			Assert.DoesNotContain("$", text);
			if (Path.GetFileName(file).StartsWith("TestLib"))
				Assert.DoesNotContain("testTwo", text);
		}
		return dir;
	}

	[Fact]
	public void CppUnitLayoutGeneratesAConsoleTestProgram()
	{
		string dir = generate("CppUnit", false, new string[] { "Main.cpp", "SUITE.cpp", "SUITE.h" }, "SUITE.cpp");
		// Main.cpp writes CppUnit's XML results to standard error.
		Assert.Contains("XmlOutputter(&runner.result(), std::cerr)", File.ReadAllText(Path.Combine(dir, "Main.cpp")));
		string header = File.ReadAllText(Path.Combine(dir, "TestOther.h"));
		Assert.Contains("CPPUNIT_TEST(testTwo);", header);
		Assert.Contains("void testTwo();", header);
		Assert.Contains("// ! DO NOT MODIFY OR MOVE - DALVELIX ANYUNIT TEST CASE TEMPLATE MARKER: ITERATE_CASE_REG ,SUITE_NAME=TestOther", header);
		Assert.Contains("void TestOther::testTwo()", File.ReadAllText(Path.Combine(dir, "TestOther.cpp")));
		Assert.Contains("CPPUNIT_TEST(testOne);", File.ReadAllText(Path.Combine(dir, "TestLib.h")));
	}

	[Fact]
	public void CSharpAndVBNUnitLayoutsGenerateFixtures()
	{
		string dir = generate("CSharpNUnit", false, new string[] { "SUITE.cs" }, "SUITE.cs");
		string text = File.ReadAllText(Path.Combine(dir, "TestOther.cs"));
		Assert.Contains("namespace LibTest", text);
		Assert.Contains("public class TestOther", text);
		// In C# and VB the new case comes before the ITERATE_TEST_CASE marker, not before the
		// ITERATE_CASE_REG form used in the C++ header.
		Assert.True(text.IndexOf("public void testTwo()") < text.IndexOf("// ! DO NOT MODIFY OR MOVE - DALVELIX ANYUNIT TEST CASE TEMPLATE MARKER: ITERATE_TEST_CASE ,SUITE_NAME=TestOther"));
		Assert.Contains("public void testOne()", File.ReadAllText(Path.Combine(dir, "TestLib.cs")));

		dir = generate("VBNUnit", true, new string[] { "SUITE.vb" }, "SUITE.vb");
		text = File.ReadAllText(Path.Combine(dir, "TestOther.vb"));
		Assert.Contains("Public Class TestOther", text);
		Assert.True(text.IndexOf("Public Sub testTwo()") < text.IndexOf("' ! DO NOT MODIFY OR MOVE - DALVELIX ANYUNIT TEST CASE TEMPLATE MARKER: ITERATE_TEST_CASE ,SUITE_NAME=TestOther"));
		Assert.Contains("Public Sub testOne()", File.ReadAllText(Path.Combine(dir, "TestLib.vb")));
	}
}
