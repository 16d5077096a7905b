/*
 * Loads the shipped metainfo.xml from the test output folder into a CurrentSolutionConfiguration
 * backed by a file storage. The tests check the solution, C++, C# and VB defaults it yields, and
 * that changed values come back after save and a fresh load from the same file. The kind constants
 * are the keys projectSection takes to hand out each language section. readAll walks every
 * section-valued property by reflection, so a getter that needs a key missing from metainfo.xml
 * fails the test. Each test uses its own storage file in a new temporary folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Dalvelix;
using UnitTestMonitor;
using Xunit;

/// <summary>
/// The shipped metainfo.xml, loaded into the solution configuration over a file storage as
/// UTMConfiguration.loadSolutionConfiguration does.
/// </summary>
public class ConfigurationTests
{
	/// <summary>
	/// Project kind keys for projectSection. The tests cast what each key returns to
	/// CppProjectSection, CSharpProjectSection or VBProjectSection and assert that the cast is not
	/// null.
	/// </summary>
	const string CPP_KIND = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
	const string CSHARP_KIND = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
	const string VB_KIND = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";

	/// <summary>
	/// Builds the meta-information from metainfo.xml beside the test binaries and calls load before
	/// returning, so values already saved in storageFile are read. Calling this twice on one file
	/// is how the round-trip tests read back what save wrote.
	/// </summary>
	static CurrentSolutionConfiguration load(string storageFile)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "metainfo.xml"));
		CurrentSolutionConfiguration conf = new CurrentSolutionConfiguration(new MetaInformation(doc), StorageFactory.create(storageFile));
		conf.load();
		return conf;
	}

	/// <summary>
	/// Reads every instance property of a section and, below it, of every section it hands out,
	/// as the builders do: a key missing from metainfo.xml that a getter needs throws here.
	/// </summary>
	static void readAll(Section section)
	{
		foreach (PropertyInfo p in section.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
		{
			// Indexed properties, such as a section's string indexer, need arguments and are
			// skipped, since GetValue with no index arguments would throw on them.
			if (p.GetIndexParameters().Length > 0)
				continue;
			// GetValue reads every property, which runs its getter. Only values that are sections
			// are walked further, so the recursion stops at strings, enums and other leaves.
			Section sub = p.GetValue(section, null) as Section;
			if (sub != null)
				readAll(sub);
		}
	}

	[Fact]
	public void SolutionSettingsDefaultAndRoundTripThroughTheFile()
	{
		string file = Path.Combine(TestPaths.newTempDir(), "App.utm");
		CurrentSolutionConfiguration conf = load(file);
		Assert.False(conf.isEnabled);
		Assert.Equal("CSharpNUnit", conf.layoutSection.activeLayout);
		// layoutDirs defaults to one empty entry, not to an empty array.
		Assert.Equal(new string[] { "" }, conf.layoutSection.layoutDirs);
		Assert.Empty(conf.testSets.parentGroup.vars);
		UnitTestSection unit = conf.unitTestSection;
		Assert.Equal("test", unit.testcasePrefix);
		Assert.Equal("Test", unit.defaultSuiteName);
		Assert.Equal("$(ProjectName)Test", unit.testProjectName);
		// The default test project folder is an unexpanded path starting with $(SolutionDir) that
		// contains $(TestProjectName).
		Assert.StartsWith("$(SolutionDir)", unit.testProjectDir);
		Assert.Contains("$(TestProjectName)", unit.testProjectDir);
		Assert.Contains("$(TestProjectName)", unit.suiteName);

		conf.isEnabled = true;
		conf.layoutSection.activeLayout = "CppUnit";
		conf.layoutSection.layoutDirs = new string[] { "layouts", "more/layouts" };
		// Test sets are stored as variables of parentGroup, and this value must read back exactly
		// as written.
		conf.testSets.parentGroup["Nightly"] = "LibTest:OtherTest";
		conf.save();

		CurrentSolutionConfiguration again = load(file);
		Assert.True(again.isEnabled);
		Assert.Equal("CppUnit", again.layoutSection.activeLayout);
		Assert.Equal(new string[] { "layouts", "more/layouts" }, again.layoutSection.layoutDirs);
		Assert.Equal("LibTest:OtherTest", again.testSets.parentGroup["Nightly"]);

		// Saving false after an earlier true must replace the stored value, as the fresh load on
		// the next line checks.
		again.isEnabled = false;
		again.save();
		Assert.False(load(file).isEnabled);
	}

	[Fact]
	public void CppSettingsMakeAConsoleCppUnitProgram()
	{
		CurrentSolutionConfiguration conf = load(Path.Combine(TestPaths.newTempDir(), "App.utm"));
		CppProjectSection cpp = conf.projectSection(CPP_KIND) as CppProjectSection;
		Assert.NotNull(cpp);
		readAll(cpp);
		// The C++ defaults describe a console application: the configuration type is application,
		// the suffix is exe and managed extensions are off.
		Assert.Equal(Microsoft.VisualStudio.VCProjectEngine.ConfigurationTypes.typeApplication, cpp.projectType);
		Assert.Equal("exe", cpp.projectTypeSuffix);
		Assert.False(cpp.useManagedExtensions);
		Assert.Equal(new string[] { "debug", "release" }, cpp.platforms);
		// The debug and release platforms carry the same compiler, linker and librarian defaults,
		// and readAll first reads each platform in full.
		foreach (string name in cpp.platforms)
		{
			PlatformSection platform = cpp.platform(name);
			readAll(platform);
			Assert.Equal("/usr/include", platform.compilerSection.general.additionalIncludeDirs);
			Assert.True(platform.compilerSection.codeGeneration.exceptionHandling);
			Assert.Equal("cppunit", platform.linkerSection.input.additionalDeps);
			Assert.Equal(Microsoft.VisualStudio.VCProjectEngine.subSystemOption.subSystemConsole, platform.linkerSection.system.subsystem);
			Assert.Equal(PlatformSection.inheritFromProjectDefaults, platform.linkerSection.general.outputFileName);
			Assert.Equal(PlatformSection.inheritFromProjectDefaults, platform.librarianSection.general.outputFileName);
		}
	}

	[Fact]
	public void CSharpAndVBSettingsMakeAClassLibraryReferencingNUnit()
	{
		CurrentSolutionConfiguration conf = load(Path.Combine(TestPaths.newTempDir(), "App.utm"));
		CSharpProjectSection cs = conf.projectSection(CSHARP_KIND) as CSharpProjectSection;
		Assert.NotNull(cs);
		readAll(cs);
		// The C# and VB sections both make a class library with nunit.framework among the
		// references. For VB the references sit under common.refPath.
		Assert.Equal(VSLangProj.prjOutputType.prjOutputTypeLibrary, cs.common.outputType);
		Assert.Contains("nunit.framework", cs.common.references);
		foreach (string name in new string[] { "debug", "release" })
			readAll(cs.platform(name));

		VBProjectSection vb = conf.projectSection(VB_KIND) as VBProjectSection;
		Assert.NotNull(vb);
		readAll(vb);
		Assert.Equal(VSLangProj.prjOutputType.prjOutputTypeLibrary, vb.common.outputType);
		Assert.Contains("nunit.framework", vb.common.refPath.references);
		foreach (string name in new string[] { "debug", "release" })
			readAll(vb.platform(name));
	}

	[Fact]
	public void CppSettingsReadBackAsSetThroughTheFile()
	{
		string file = Path.Combine(TestPaths.newTempDir(), "App.utm");
		CurrentSolutionConfiguration conf = load(file);
		PlatformSection debug = ((CppProjectSection)conf.projectSection(CPP_KIND)).platform("debug");
		// Each change goes to the debug platform through a typed setter. After save and a fresh
		// load, the typed getters must return the same values.
		debug.linkerSection.system.subsystem = Microsoft.VisualStudio.VCProjectEngine.subSystemOption.subSystemNotSet;
		debug.linkerSection.system.addressAware = Microsoft.VisualStudio.VCProjectEngine.addressAwarenessType.addrAwareLarge;
		debug.compilerSection.precompiled.pch = Microsoft.VisualStudio.VCProjectEngine.pchOption.pchCreateUsingSpecific;
		debug.compilerSection.preprocessor.preprocessorDefinitions = "_DEBUG;VERSION=2";
		conf.save();

		PlatformSection again = ((CppProjectSection)load(file).projectSection(CPP_KIND)).platform("debug");
		Assert.Equal(Microsoft.VisualStudio.VCProjectEngine.subSystemOption.subSystemNotSet, again.linkerSection.system.subsystem);
		// The raw key enable_large_addr holds addrAwareLarge as the text SupportMore2G, which the
		// typed getter on the next line turns back into addrAwareLarge.
		Assert.Equal("SupportMore2G", again.linkerSection.system["enable_large_addr"]);
		Assert.Equal(Microsoft.VisualStudio.VCProjectEngine.addressAwarenessType.addrAwareLarge, again.linkerSection.system.addressAware);
		Assert.Equal(Microsoft.VisualStudio.VCProjectEngine.pchOption.pchCreateUsingSpecific, again.compilerSection.precompiled.pch);
		Assert.Equal("_DEBUG;VERSION=2", again.compilerSection.preprocessor.preprocessorDefinitions);
	}
}
