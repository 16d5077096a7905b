/*
 * Creates the test runner tool window, registers the add-in's event handlers in the shared type
 * map and later disposes them. createTestRunnerToolWindow hands the new window and pane back to
 * the caller through ref parameters, and the caller then passes both to setHandlers. setHandlers
 * stores each handler in addinObjects keyed by its type, which is how unsetHandlers finds them
 * again. In command-line mode no test runner handler is created, so unsetHandlers must cope with
 * that entry being absent.
 */
namespace UnitTestMonitor
{
    using VSLangProj;

    public class EventHandlerHelper
    {
        public const string ADDIN_TOOLWINDOW_NAME = "Test Runner";
        public const string RUNNER_TOOL_WINDOW_GUID = "{A3435A00-1A20-45d3-9546-7414708694FA}";
        private const string TEST_RUNNER_PANE = "AnyUnitCOMUI.TestRunnerPane";

        public static void createTestRunnerToolWindow(Dalvelix.StudioEnvironment env, ref EnvDTE.Window toolWindow, ref object runnerPane) {
            // runnerPane is passed by ref, so the pane object created for the window is returned
            // to the caller through the same variable.
            toolWindow = env.appObject.Windows.CreateToolWindow(
                env.addIn, 
                TEST_RUNNER_PANE, 
                ADDIN_TOOLWINDOW_NAME, 
                RUNNER_TOOL_WINDOW_GUID,
                ref runnerPane);
            // The tab picture is set only when the pane implements ITestRunnerPane; any other pane
            // object leaves the tab picture unchanged.
            AnyUnitCppCOMUI.ITestRunnerPane pane = runnerPane as AnyUnitCppCOMUI.ITestRunnerPane;
            if (pane != null) {
                toolWindow.SetTabPicture(pane.GetPicture());
            }
        }

        public static void setHandlers(Dalvelix.TypeMap addinObjects, Dalvelix.StudioEnvironment env, EnvDTE.Window toolWindow, object runnerPane) {
            // The tool-window handler is skipped in command-line mode, so the type map then holds
            // only the solution and build handlers.
            if (! env.commandLineMode) {
                TestRunnerEventsHandler testRunnerEventsHandler = new TestRunnerEventsHandler(env, addinObjects, toolWindow, runnerPane);
                addinObjects.put(testRunnerEventsHandler);
            }

            SolutionEventsHandler solutionEventsHandler = new SolutionEventsHandler(env, addinObjects);
            BuildEventsHandler buildEventsHandler = new BuildEventsHandler(addinObjects);

            addinObjects.put(solutionEventsHandler);
            addinObjects.put(buildEventsHandler);
        }

        public static void unsetHandlers(Dalvelix.TypeMap addinObjects) {
            SolutionEventsHandler solutionEventsHandler = addinObjects[typeof(SolutionEventsHandler)] as SolutionEventsHandler;
            BuildEventsHandler buildEventsHandler = addinObjects[typeof(BuildEventsHandler)] as BuildEventsHandler;
            TestRunnerEventsHandler testRunnerEventsHandler = addinObjects[typeof(TestRunnerEventsHandler)] as TestRunnerEventsHandler;

            // Each lookup can yield null, such as the test runner handler in command-line mode, so
            // each handler is disposed only when it is present.
            if (solutionEventsHandler != null) { solutionEventsHandler.Dispose(); }
            if (buildEventsHandler != null) { buildEventsHandler.Dispose(); }
            if (testRunnerEventsHandler != null) { testRunnerEventsHandler.Dispose(); }
        }

    }
}
