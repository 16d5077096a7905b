/*
 * Names suites and cases; TestSuiteBuilder passes null to getSuiteName for its single shared
 * suite.
 */
namespace Dalvelix.AnyUnit.CodeGenerator
{
	public interface INameProvider
	{
		string getTestCaseName( ICodeReference cRef );

		string getSuiteName( ICodeReference cRef );
	}
}
