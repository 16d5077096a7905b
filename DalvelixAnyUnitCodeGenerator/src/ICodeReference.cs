/*
 * Identifies code by kind, name and namespace; TestSuiteBuilder switches on refType to turn each
 * reference into suites or cases.
 */
namespace Dalvelix.AnyUnit.CodeGenerator
{
	public enum RefType
	{
		refClass,
		refMethod,
		refProperty,
		refOperator,
		refConstructor,
		refGlobalFunction
	}

	public enum classAccess
	{
		caPublic,
		caPrivate,
		caProtected,
		caInternal,
		caDefault
	}

	public interface ICodeReference
	{
		RefType refType();

		string name 	{get;}
		string nsName	{get;}
	}
}
