using EnvDTE;


namespace Dalvelix {
	/// <summary>
	/// Factory for getting the proper implementation of IProjectBuilder
	/// </summary>
	public class BuilderFactory {
		public static IProjectBuilder createBuilder(_DTE appObject, string projectKind) {
			// Project kinds are matched by exact string comparison of the GUID, so case or brace
			// differences fall through to null.
			if (projectKind == "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}") {
				return new CppProjectBuilder(appObject);
			} else if (projectKind == "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}") {
				return new CSharpProjectBuilder(appObject);
			} else if (projectKind == "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}") {
				return new VBProjectBuilder(appObject);
			} else {
				// Callers must handle null for any project language without a builder.
				return null;
			}			
		}
	}
}
