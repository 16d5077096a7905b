/*
 * Picks the IProjectBuilder implementation for a project by comparing its kind string against the
 * C++, C# and VB kind identifiers, and passes the DTE application object to the new builder.
 */
using EnvDTE;
using VSLangProj;


namespace Dalvelix {
	/// <summary>
	/// Factory for getting the proper implementation of IProjectBuilder
	/// </summary>
	public class BuilderFactory {
		public static IProjectBuilder createBuilder(_DTE appObject, string projectKind) {
			if (projectKind == VsProjectHelper.CPP_PROJECT_KIND) {
				return new CppProjectBuilder(appObject);
			} else if (projectKind == PrjKind.prjKindCSharpProject) {
				return new CSharpProjectBuilder(appObject);
			} else if (projectKind == PrjKind.prjKindVBProject) {
				return new VBProjectBuilder(appObject);
			} else {
				// An unrecognised project kind gives null rather than an exception, so callers
				// must check the result before using it.
				return null;
			}			
		}
	}
}
