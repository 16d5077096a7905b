/*
 * NUnit fixture: Adds expects 2 + 3 to equal 5, and Fails expects 6 with message "sum".
 */
using NUnit.Framework;

[TestFixture]
public class CalcTests
{
	[Test]
	public void Adds()
	{
		Assert.AreEqual(5, 2 + 3);
	}

	[Test]
	public void Fails()
	{
		Assert.AreEqual(6, 2 + 3, "sum");
	}
}
