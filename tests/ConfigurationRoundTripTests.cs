/*
 * Checks how meta.xml from the test data shapes an AddinConfiguration. Defaults and value kinds,
 * such as enum values and booleans, come from the meta-information. A Section reads and writes
 * booleans, and a file storage saves, clears and loads the configuration. Each test builds its
 * configuration fresh from the same file, so values set in one test do not reach another.
 */
using System.IO;
using System.Xml;
using Dalvelix;
using Xunit;

/// <summary>Meta-information, the configuration built from it, and its file storage.</summary>
public class ConfigurationRoundTripTests
{
	static AddinConfiguration newConfiguration()
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(Path.Combine(TestPaths.data, "config", "meta.xml"));
		return new AddinConfiguration("utm", new MetaInformation(doc));
	}

	[Fact]
	public void MetaInformationGivesDefaultsAndEnumValues()
	{
		AddinConfiguration config = newConfiguration();
		Group general = config.main.group("general");
		Assert.Equal("$(ProjectName)Test", general["name"]);
		VariableInfo kind = config.metaInfo.varInfo(new VariablePath("utm.general.kind"));
		Assert.True(kind.isEnum);
		Assert.Equal(new object[] { "exe", "dll" }, kind.enumValues.ToArray());
		Assert.True(config.metaInfo.varInfo(new VariablePath("utm.general.enabled")).isBool);
	}

	[Fact]
	public void SectionBoolsAreYesOnlyAndClearingTheFileStorageDropsSavedValues()
	{
		AddinConfiguration config = newConfiguration();
		Section general = new Section(config.main.group("general"));
		general["enabled"] = "yes";
		// Lower-case yes reads as false, and setBool(true) stores the text Yes.
		Assert.False(general.getBool("enabled"));
		general.setBool("enabled", true);
		Assert.Equal("Yes", general["enabled"]);

		IConfigurationStorage storage = StorageFactory.create(Path.Combine(TestPaths.newTempDir(), "App.utm"));
		storage.save(config);
		// Clearing after saving removes the stored values, so a fresh configuration loaded from
		// the same file reads enabled as false rather than the saved Yes.
		storage.clear(config);
		AddinConfiguration loaded = newConfiguration();
		storage.load(loaded);
		Assert.False(new Section(loaded.main.group("general")).getBool("enabled"));
	}
}
