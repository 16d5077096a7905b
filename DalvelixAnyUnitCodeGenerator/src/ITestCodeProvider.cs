/*
 * Produces test stub text for a code reference, chosen by stub name.
 */
namespace Dalvelix.AnyUnit.CodeGenerator
{
	public interface ITestCodeProvider
	{
		string generateStub( ICodeReference codeRef, string stubName );
  
        string[] availableStubs( ICodeReference codeRef );
        
        string[] allStubs{ get; }
	}
}
