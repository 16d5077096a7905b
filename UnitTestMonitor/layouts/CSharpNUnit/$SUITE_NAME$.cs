/*
 * Template for an NUnit fixture class, holding one generated method per test case.
 */
using NUnit.Framework;

namespace $PROJECT_NAME$
{
	[TestFixture]
	public class $SUITE_NAME$
	{
$ITERATE_TEST_CASE$
	}
}
