/*
 * Tests the layout-driven code generator directly on disk. A Producer built from the Simple layout
 * renders a project, then adds suites and cases to files in a new temporary folder. The tests read
 * those files back to check names, template markers and refusals. Each Producer call returns a
 * Producer.Result, which enumerates the written file paths and also carries a status flag and user
 * messages. Later calls take earlier outputs as their file lists. Other tests add a suite template
 * to a copy of the layout to check project-file edits, hold files open to force write failures,
 * and check the naming rules.
 */
using System.Collections;
using System.IO;
using System.Text;
using Dalvelix.AnyUnit.CodeGenerator;
using Xunit;

/// <summary>The code generator over the small layout in data/layouts/Simple.</summary>
public class CodeGeneratorTests
{
	/// <summary>
	/// Loads the layouts under the test data folder and returns the one named Simple. The Contains
	/// check makes a missing layout fail with a clear assertion at this point.
	/// </summary>
	static Layout simpleLayout()
	{
		LayoutManager manager = new LayoutManager(Path.Combine(TestPaths.data, "layouts"));
		Assert.Contains("Simple", manager.layouts);
		return manager["Simple"];
	}

	[Fact]
	public void ProjectThenSuiteThenCaseAreGenerated()
	{
		// The folder from newTempDir becomes projectDir, where produceProject writes, as the paths
		// checked below show.
		string dir = TestPaths.newTempDir();
		Producer producer = new Producer(simpleLayout());
		ProjectInformation project = new ProjectInformation("AppTest");
		project.projectDir = dir;
		SuiteInformation first = new SuiteInformation("FirstSuite");
		first.addTestCase(new TestCaseInformation("testOne"));
		project.addSuite(first);

		// Renders the project with its one suite. The Simple layout yields two files here, which
		// is the count checked next, and one of them is FirstSuite.cs, named after the suite.
		Producer.Result res = producer.produceProject(project);
		Assert.True(res.status);
		string firstFile = Path.Combine(dir, "FirstSuite.cs");
		Assert.Equal(2, res.Count);
		string text = File.ReadAllText(firstFile);
		Assert.Contains("namespace AppTest", text);
		Assert.Contains("void testOne()", text);
		// The marker line stays in the rendered file with the suite name filled in. Later cases
		// are placed before it, as the end of this test checks.
		Assert.Contains("TEMPLATE MARKER: ITERATE_CASE ,SUITE_NAME=FirstSuite", text);

		// A second suite adds its own file; adding it again is refused and leaves the first file.
		SuiteInformation second = new SuiteInformation("SecondSuite");
		// With an empty file list there are no project files to edit, so success depends only on
		// making SecondSuite.cs.
		res = producer.addTestSuite(dir, new ArrayList(), "AppTest", second);
		Assert.True(res.status);
		Assert.True(File.Exists(Path.Combine(dir, "SecondSuite.cs")));
		// The same suite name again is refused because SecondSuite.cs already exists, and the
		// check after it shows that the refusal does not delete that file.
		res = producer.addTestSuite(dir, new ArrayList(), "AppTest", second);
		Assert.False(res.status);
		Assert.True(File.Exists(Path.Combine(dir, "SecondSuite.cs")));

		// A test case goes only to the marker of its own suite, before a fresh marker.
		SuiteInformation caseInfo = new SuiteInformation("SecondSuite");
		// The case travels inside a SuiteInformation named SecondSuite. FirstSuite is passed as
		// the last argument, yet the assertions show that nothing lands in FirstSuite.cs.
		caseInfo.addTestCase(new TestCaseInformation("testTwo"));
		ArrayList files = new ArrayList(new string[] { firstFile, Path.Combine(dir, "SecondSuite.cs") });
		res = producer.addTestCase(files, "AppTest", caseInfo, "FirstSuite");
		// Two files are offered, but only one appears in the result.
		Assert.Single(res);
		Assert.DoesNotContain("testTwo", File.ReadAllText(firstFile));
		string second2 = File.ReadAllText(Path.Combine(dir, "SecondSuite.cs"));
		// The method text must come before its own suite's marker, so the marker stays below for
		// the next case.
		Assert.True(second2.IndexOf("void testTwo()") < second2.IndexOf("ITERATE_CASE ,SUITE_NAME=SecondSuite"));
	}

	/// <summary>The Simple layout with a suite template REG that a project file's marker takes.</summary>
	static Layout registeringLayout()
	{
		// Copies every file of the Simple layout into a new Registering folder, then adds
		// REG.suite, a one-line template that fills $SUITE_NAME$. A project-file line made of
		// markerSuitePrefix followed by FORSUITE_REG names this template, as the next tests write
		// it.
		string dir = Path.Combine(TestPaths.newTempDir(), "Registering");
		Directory.CreateDirectory(dir);
		foreach (string f in Directory.GetFiles(Path.Combine(TestPaths.data, "layouts", "Simple")))
			File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
		File.WriteAllText(Path.Combine(dir, "REG.suite"), "add(new $SUITE_NAME$());\n");
		return new Layout(dir);
	}

	/// <summary>
	/// A project file keeps its non-ASCII text and its BOM (or none) when a suite or case goes in, and
	/// gets no suite whose files were not made.
	/// </summary>
	[Fact]
	public void SuitesAndCasesGoIntoProjectFilesKeepingTheirTextOnlyWhenTheirFilesAreMade()
	{
		string dir = TestPaths.newTempDir();
		Producer producer = new Producer(registeringLayout());
		string main = Path.Combine(dir, "Main.cs"), withBom = Path.Combine(dir, "WithBom.cs");
		// File.WriteAllText writes UTF-8 without a BOM by default, so Main.cs starts directly with
		// a comment holding non-ASCII text, followed by the REG marker line.
		File.WriteAllText(main, "// Grüße\n" + producer.markerSuitePrefix + "FORSUITE_REG\n");
		// WithBom.cs gets the same text but with a UTF-8 BOM, so a single suite addition checks
		// that both encodings are kept.
		File.WriteAllText(withBom, File.ReadAllText(main), new UTF8Encoding(true));
		ArrayList files = new ArrayList(new string[] { main, withBom });
		Producer.Result res = producer.addTestSuite(dir, files, "AppTest", new SuiteInformation("FirstSuite"));
		Assert.True(res.status);
		Assert.Equal((byte)'/', File.ReadAllBytes(main)[0]);
		Assert.Equal(0xEF, File.ReadAllBytes(withBom)[0]);
		// Both files must read back with the umlaut intact, with the rendered line add(new
		// FirstSuite()); right after the first line, where the marker line stood.
		foreach (string f in files)
			Assert.StartsWith("// Grüße\nadd(new FirstSuite());\n", File.ReadAllText(f));

		// An empty SecondSuite.cs made beforehand makes the next addTestSuite fail. Main.cs then
		// must not mention SecondSuite, so a project file gets no line for a suite whose file was
		// not made.
		File.WriteAllText(Path.Combine(dir, "SecondSuite.cs"), "");
		res = producer.addTestSuite(dir, files, "AppTest", new SuiteInformation("SecondSuite"));
		Assert.False(res.status);
		Assert.DoesNotContain("SecondSuite", File.ReadAllText(main));

		string first = Path.Combine(dir, "FirstSuite.cs");
		// A trailing non-ASCII line appended to FirstSuite.cs must still end the file after the
		// case goes in, with its text intact.
		File.AppendAllText(first, "// Grüße\n");
		SuiteInformation caseInfo = new SuiteInformation("FirstSuite");
		caseInfo.addTestCase(new TestCaseInformation("testOne"));
		res = producer.addTestCase(new ArrayList(new string[] { first }), "AppTest", caseInfo, "FirstSuite");
		Assert.Single(res);
		// The first byte must still be 'n', so inserting the case put no BOM in front of the file.
		Assert.Equal((byte)'n', File.ReadAllBytes(first)[0]);
		Assert.Contains("void testOne() {}", File.ReadAllText(first));
		Assert.EndsWith("// Grüße\n", File.ReadAllText(first));
	}

	/// <summary>A project file another program holds open is not listed as updated, and the user is told.</summary>
	[Fact]
	public void AProjectFileThatCanNotBeWrittenIsReportedNotListed()
	{
		string dir = TestPaths.newTempDir();
		Producer producer = new Producer(registeringLayout());
		string main = Path.Combine(dir, "Main.cs");
		File.WriteAllText(main, producer.markerSuitePrefix + "FORSUITE_REG\n");
		SuiteInformation suite = new SuiteInformation("FirstSuite");
		suite.addTestCase(new TestCaseInformation("testOne"));
		// Opening Main.cs with FileShare.Read lets others read it but makes any open for writing
		// fail, so the marker can be read but the edit cannot be saved.
		using (new FileStream(main, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			Producer.Result res = producer.addTestSuite(dir, new ArrayList(new string[] { main }), "AppTest", suite);
			// The result lists only FirstSuite.cs: the suite file was made, while the locked
			// project file is left out and instead named in exactly one user message.
			Assert.Equal(new string[] { Path.Combine(dir, "FirstSuite.cs") }, (string[])new ArrayList(res).ToArray(typeof(string)));
			Assert.Contains(main, (string)Assert.Single(res.userMessages));
		}
		string first = Path.Combine(dir, "FirstSuite.cs");
		// Locking the suite file itself means addTestCase lists no file, and exactly one message
		// names the file.
		using (new FileStream(first, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			Producer.Result res = producer.addTestCase(new ArrayList(new string[] { first }), "AppTest", suite, "FirstSuite");
			Assert.Empty(res);
			Assert.Contains(first, (string)Assert.Single(res.userMessages));
		}
	}

	/// <summary>
	/// Renaming a suite or case to a name in use is refused and loses nothing; an overloaded property
	/// (an indexer) gets one case.
	/// </summary>
	[Fact]
	public void NamesInUseAreNotTakenTwice()
	{
		ProjectInformation project = new ProjectInformation("App");
		project.addSuite(new SuiteInformation("A"));
		project.addSuite(new SuiteInformation("B"));
		// Renaming A to the taken name B is refused, and both suites keep their names and can
		// still be looked up.
		project.renameSuite("A", "B");
		Assert.Equal("A", project["A"].name);
		Assert.Equal("B", project["B"].name);

		SuiteInformation suite = new SuiteInformation("S");
		// The second addTestCase is called on what the first returned, and the names checked below
		// show that both cases landed in S.
		suite.addTestCase(new TestCaseInformation("one")).addTestCase(new TestCaseInformation("two"));
		// Renaming one to the taken name two is refused. The order one, two shows that nothing was
		// renamed, dropped or duplicated.
		suite.renameCase("one", "two");
		Assert.True(suite.hasTestCase("one"));
		Assert.Equal(new object[] { "one", "two" }, names(suite));

		ClassInformation calc = new ClassInformation("Calculator");
		// Two properties named Item make an overloaded indexer. Building suites from this code
		// must give a single case, whose name testItemProperty starts with the prefix test given
		// to DefaultNameProvider.
		calc.addProperty(new PropertyInformation("Item", calc));
		calc.addProperty(new PropertyInformation("Item", calc));
		CodeInformation code = new CodeInformation();
		code.addRef(calc);
		SuiteInformation[] suites = new TestSuiteBuilder(new DefaultNameProvider("test", "Test")).build(code);
		Assert.Equal(new object[] { "testItemProperty" }, names(Assert.Single(suites)));
	}

	/// <summary>
	/// Lists a suite's case names in the order allTestCases yields them, as objects, so they
	/// compare with the object arrays used in Assert.Equal.
	/// </summary>
	static object[] names(SuiteInformation suite)
	{
		ArrayList list = new ArrayList();
		foreach (TestCaseInformation tci in suite.allTestCases)
			list.Add(tci.name);
		return list.ToArray();
	}
}
