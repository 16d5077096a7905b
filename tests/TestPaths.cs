using System;
using System.IO;

/// <summary>Where the tests find their data and put their files.</summary>
static class TestPaths
{
	public static string data
	{
		get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"); }
	}

	public static string newTempDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "anyunit-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}
}
