using System.Collections;
using System.IO;
using Dalvelix.AnyUnit.CodeGenerator;
using Xunit;

/// <summary>The code generator over the small layout in data/layouts/Simple.</summary>
public class CodeGeneratorTests
{
	static Layout simpleLayout()
	{
		LayoutManager manager = new LayoutManager(Path.Combine(TestPaths.data, "layouts"));
		Assert.Contains("Simple", manager.layouts);
		return manager["Simple"];
	}

	[Fact]
	public void ProjectThenSuiteThenCaseAreGenerated()
	{
		string dir = TestPaths.newTempDir();
		Producer producer = new Producer(simpleLayout());
		ProjectInformation project = new ProjectInformation("AppTest");
		project.projectDir = dir;
		SuiteInformation first = new SuiteInformation("FirstSuite");
		first.addTestCase(new TestCaseInformation("testOne"));
		project.addSuite(first);

		Producer.Result res = producer.produceProject(project);
		Assert.True(res.status);
		string firstFile = Path.Combine(dir, "FirstSuite.cs");
		Assert.Equal(2, res.Count);
		string text = File.ReadAllText(firstFile);
		Assert.Contains("namespace AppTest", text);
		Assert.Contains("void testOne()", text);
		Assert.Contains("TEMPLATE MARKER: ITERATE_CASE ,SUITE_NAME=FirstSuite", text);

		// A second suite adds its own file; adding it again is refused and leaves the first file.
		SuiteInformation second = new SuiteInformation("SecondSuite");
		res = producer.addTestSuite(dir, new ArrayList(), "AppTest", second);
		Assert.True(res.status);
		Assert.True(File.Exists(Path.Combine(dir, "SecondSuite.cs")));
		res = producer.addTestSuite(dir, new ArrayList(), "AppTest", second);
		Assert.False(res.status);
		Assert.True(File.Exists(Path.Combine(dir, "SecondSuite.cs")));

		// A test case goes only to the marker of its own suite, before a fresh marker.
		SuiteInformation caseInfo = new SuiteInformation("SecondSuite");
		caseInfo.addTestCase(new TestCaseInformation("testTwo"));
		ArrayList files = new ArrayList(new string[] { firstFile, Path.Combine(dir, "SecondSuite.cs") });
		res = producer.addTestCase(files, "AppTest", caseInfo, "FirstSuite");
		Assert.Single(res);
		Assert.DoesNotContain("testTwo", File.ReadAllText(firstFile));
		string second2 = File.ReadAllText(Path.Combine(dir, "SecondSuite.cs"));
		Assert.True(second2.IndexOf("void testTwo()") < second2.IndexOf("ITERATE_CASE ,SUITE_NAME=SecondSuite"));
	}
}
