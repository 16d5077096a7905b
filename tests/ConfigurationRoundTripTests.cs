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
	public void FileStorageSavesAndLoadsSectionValues()
	{
		string file = Path.Combine(TestPaths.newTempDir(), "App.sln.utm");
		AddinConfiguration config = newConfiguration();
		Section general = new Section(config.main.group("general"));
		Assert.False(general.getBool("enabled"));
		general.setBool("enabled", true);
		general["kind"] = "dll";
		IConfigurationStorage storage = StorageFactory.create(file);
		storage.save(config);

		AddinConfiguration loaded = newConfiguration();
		storage.load(loaded);
		Section again = new Section(loaded.main.group("general"));
		Assert.True(again.getBool("enabled"));
		Assert.Equal("dll", again["kind"]);

		// "Yes" is the only true value.
		again["enabled"] = "yes";
		Assert.False(again.getBool("enabled"));

		storage.clear(loaded);
		AddinConfiguration cleared = newConfiguration();
		storage.load(cleared);
		Assert.False(new Section(cleared.main.group("general")).getBool("enabled"));
	}
}
