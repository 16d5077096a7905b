using Dalvelix;
using Xunit;

/// <summary>The licence wrapper over the licence component (here its stand-in, which refuses).</summary>
public class LicenseTests
{
	[Fact]
	public void EveryLicenceIsRefused()
	{
		LicenseManager manager = new LicenseManager("AnyUnit", 1, 3, 1, "{00000000-0000-0000-0000-000000000000}", "");
		Assert.False(manager.ValidateLicense("ANY-KEY", "Community Edition"));
		Assert.False(manager.ValidateLicense(null, null));
		Assert.False(manager.isPermanent(null));
	}
}
