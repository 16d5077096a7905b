/*
 * Runs the help command in a session on App, then checks that a viewer shows the shipped help
 * file. It polls every 100 ms for up to about ten seconds for a viewer process whose command line,
 * read from /proc, contains the help file path. The process found is killed so it does not outlive
 * the test.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

/// <summary>The Help command opens the shipped help file in a help viewer.</summary>
public class HelpTests
{
	[Fact]
	public void HelpOpensTheHelpFileInAViewer()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			string helpFile = session.configuration.studioEnvironment.homeDir + "AnyUnit.chm";
			Assert.True(File.Exists(helpFile));
			Assert.True(session.exec("AnyUnitHelp"));

			Process viewer = null;
			for (int i = 0; i < 100 && viewer == null; i++)
			{
				Thread.Sleep(100);
				foreach (Process p in Process.GetProcessesByName("xchm"))
					if (File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains(helpFile))
						viewer = p;
			}
			Assert.NotNull(viewer);
			Process.GetProcessById(viewer.Id).Kill();
		}
	}
}
