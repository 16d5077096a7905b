/*
 * Supplies the CodeInformation whose references TestSuiteBuilder turns into suites.
 */
namespace Dalvelix.AnyUnit.CodeGenerator
{
	public interface ICodeInformationProvider
	{
		CodeInformation getCodeInformation();
	}
}
