/*
 * Opens Calculator.cpp in a session on App, puts the caret inside multiply and queries the
 * AddTestCase status. It then reads the add-in's private environment by reflection to check the
 * file code model and the code element at the caret. Finally it expands $(SolutionDir) in a macro
 * context over the solution, and the text around the macro must come back unchanged.
 */
using System.IO;
using System.Reflection;
using Dalvelix;
using EnvDTE;
using UnitTestMonitor;
using Xunit;

/// <summary>The IDE helper library over the stand-in IDE: the editor context and macro expansion.</summary>
public class HelperLibraryTests
{
	[Fact]
	public void TheContextHoldsTheCodeAtTheCaretAndMacrosKeepTheTextAroundThem()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			Window code = session.host.dte.OpenFile(EnvDTE.Constants.vsViewKindCode, Path.Combine(session.dir, "CppLib", "Calculator.cpp"));
			((TextSelection)code.Selection).MoveToLineAndOffset(8, 20, false);
			session.status("AddTestCase");
			StudioEnvironment env = (StudioEnvironment)typeof(Connect).GetField("m_env", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session.connect);
			Assert.NotNull(env.fileCodeModel);
			Assert.Equal("Calculator::multiply", env.codeElement.FullName);

			VsMacroHelper.Context context = new VsMacroHelper.Context(session.host.dte.Solution, null);
			Assert.Equal("cd " + session.dir + " && make", VsMacroHelper.expand(context, "cd $(SolutionDir) && make"));
		}
	}
}
