using EnvDTE;
using Xunit;

/// <summary>The start: the add-in connected in the stand-in IDE over a solution.</summary>
public class StartTests
{
	[Fact]
	public void LicensedCommandsAreUnsupportedWhileTheLicenceIsRefused()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, session.status("EnableAnyUnit"));
			Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, session.status("AnyUnitAbout"));
			Assert.True(session.configuration.studioEnvironment.solutionOpened);
			Assert.Empty(session.messages);
		}
	}
}
