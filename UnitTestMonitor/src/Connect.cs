/*
 * Hosts the add-in inside the IDE. OnConnection builds, in order, the environment, the
 * configuration and layout holder shared through a type map, the toolbar, the licence, every
 * command in one CommandManager, the Test Runner window and the event handlers. The handlers come
 * after the window because they receive it. QueryStatus and Exec refresh the environment and then
 * pass the command name to the manager, and OnDisconnection removes the handlers again. Every
 * entry point catches exceptions and reports them instead of letting them reach the IDE.
 */
namespace UnitTestMonitor
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using Extensibility;
	using EnvDTE;
	using Dalvelix;

	/// <summary>
	/// The add-in's entry class: the IDE creates it by its ProgID, connects it, and sends it the
	/// status queries and executions of its commands.
	/// </summary>
	[ProgId(Connect.ADDIN_NAME)]
	public class Connect : IDTExtensibility2, IDTCommandTarget
	{
		/// <summary>
		/// The add-in name is its ProgID: the IDE prefixes command names with it, and it names
		/// the add-in's registry key.
		/// </summary>
		public const string ADDIN_NAME = "UnitTestMonitor.Connect";
		private const string MENU_NAME = "AnyUnit";
		private const string SETTINGS_NAME = "AnyUnit Language Settings";
		private const string LAYOUTS_DIR = "layouts";

		private const string PRODUCT_NAME = "AnyUnit";
		private const int PRODUCT_MAJOR = 1;
		private const int PRODUCT_MINOR = 3;
		private const int PRODUCT_ID = 0;
		private const string PRODUCT_GUID = "{72E9548A-5573-4AA3-B5B6-CA8F00B28BF5}";

		/// <summary>
		/// Set by OnConnection; QueryStatus and Exec use m_env and m_commandManager without a null
		/// check, so they rely on OnConnection having got past their creation.
		/// </summary>
		private StudioEnvironment m_env = null;
		private TypeMap m_addinObjects = null;
		private CommandManager m_commandManager = null;

		public Connect()
		{
		}

		#region IDTExtensibility2
		/// <summary>
		/// Builds everything the commands and handlers expect: the environment, the shared
		/// objects, the toolbar, the licence, the commands, the Test Runner window and the
		/// handlers.
		/// </summary>
		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			try
			{
				m_env = new StudioEnvironment(application, addInInst, ADDIN_NAME, MENU_NAME, SETTINGS_NAME);
				// Command-line mode later decides whether the Test Runner window is created.
				m_env.commandLineMode = (connectMode == ext_ConnectMode.ext_cm_CommandLine);
				m_env.justInstalled = (connectMode == ext_ConnectMode.ext_cm_UISetup);
				// Raised for the whole setup and cleared in the finally block, even when setup
				// throws, as long as the environment was created.
				m_env.connecting = true;

				UTMConfiguration conf = new UTMConfiguration(m_env);
				LayoutManagerHolder holder = new LayoutManagerHolder(Path.Combine(m_env.homeDir, LAYOUTS_DIR), conf.localLayouts);
				m_addinObjects = new TypeMap();
				// The map holds one object per type, and the handlers are later fetched from it by
				// type.
				m_addinObjects.put(conf);
				m_addinObjects.put(holder);

				ToolBar bar = new ToolBar(m_env, MENU_NAME);
				ILicense license = new UTMLicense(m_env,
					new LicenseManager(PRODUCT_NAME, PRODUCT_MAJOR, PRODUCT_MINOR, PRODUCT_ID, PRODUCT_GUID, ""));

				m_commandManager = new CommandManager();
				m_commandManager.add(new AboutCommand(conf, license));
				m_commandManager.add(new HelpCommand(conf, license));
				m_commandManager.add(new EnableUTM(conf, m_addinObjects, license, bar));
				m_commandManager.add(new DisableUTM(conf, license, bar));
				m_commandManager.add(new ToggleUTMRunner(conf, license, bar));
				m_commandManager.add(new MarkAsTestProject(conf, license, bar));
				m_commandManager.add(new UnmarkAsTestProject(conf, license, bar));
				m_commandManager.add(new NoCommandsAvailable(conf, license));
				m_commandManager.add(new ReloadOptions(conf, holder, license));
				m_commandManager.add(new LayoutConfiguration(holder, conf, license, bar));
				m_commandManager.add(new RunTestSets(conf, license, bar, m_addinObjects));
				m_commandManager.add(new SetProjectsUnderTest(conf, license, bar));
				m_commandManager.add(new SetTestRunnerCommand(conf, license, bar));
				m_commandManager.add(new SolutionConfiguration(conf, license, bar));
				m_commandManager.add(new AddUnitTestProject(holder, conf, license, bar));
				m_commandManager.add(new AddTestSuiteCommand(holder, conf, license, bar));
				m_commandManager.add(new AddTestCase(holder, conf, license, bar));
				m_commandManager.add(new RunTestCases(conf, license, bar, m_addinObjects));
				m_commandManager.add(new RunProjectTestCases(conf, license, bar, m_addinObjects));
				m_commandManager.add(new RunSolutionTestCases(conf, license, bar, m_addinObjects));

				EnvDTE.Window toolWindow = null;
				object runnerPane = null;
				// Without a UI no window is made, and setHandlers receives null for both the
				// window and the runner pane.
				if (!m_env.commandLineMode)
				{
					EventHandlerHelper.createTestRunnerToolWindow(m_env, ref toolWindow, ref runnerPane);
					toolWindow.Visible = true;
				}
				EventHandlerHelper.setHandlers(m_addinObjects, m_env, toolWindow, runnerPane);

				// A solution that is already open gets no Opened event, so it is treated as
				// opened here.
				if (m_env.currentSolution.IsOpen)
				{
					(m_addinObjects[typeof(SolutionEventsHandler)] as SolutionEventsHandler).SolutionOpened();
					// The runner handler is checked for null before use, while the solution
					// handler above is called directly.
					TestRunnerEventsHandler runnerHandler = m_addinObjects[typeof(TestRunnerEventsHandler)] as TestRunnerEventsHandler;
					if (runnerHandler != null)
					{
						runnerHandler.SolutionOpened();
					}
				}
			}
			catch (Exception e)
			{
				// The error is reported and swallowed, so the IDE keeps the add-in loaded with
				// whatever was built before the failure.
				VsUIHelper.exception(e, "Connect.OnConnection()");
			}
			finally
			{
				if (m_env != null)
				{
					m_env.connecting = false;
				}
			}
		}

		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
			try
			{
				// Null when OnConnection failed before creating the map; then there are no
				// handlers to remove.
				if (m_addinObjects != null)
				{
					EventHandlerHelper.unsetHandlers(m_addinObjects);
				}
			}
			catch (Exception e)
			{
				VsUIHelper.exception(e, "Connect.OnDisconnection()");
			}
		}

		public void OnAddInsUpdate(ref Array custom)
		{
		}

		public void OnStartupComplete(ref Array custom)
		{
		}

		public void OnBeginShutdown(ref Array custom)
		{
		}
		#endregion

		#region IDTCommandTarget
		/// <summary>
		/// The context is refreshed first, because the commands decide from the current
		/// project, document and selection.
		/// </summary>
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			try
			{
				// Status is computed only when no name or status text is requested; for text
				// requests the status passed in is returned unchanged.
				if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
				{
					m_env.doUpdate();
					status = m_commandManager.status(commandName);
				}
			}
			catch (Exception e)
			{
				VsUIHelper.exception(e, "Connect.QueryStatus()");
			}
		}

		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			// Stays false when the option is not DoDefault or when the command throws, telling the
			// IDE the command was not handled here.
			handled = false;
			try
			{
				if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
				{
					m_env.doUpdate();
					// The manager's result says whether one of its commands took the name.
					handled = m_commandManager.exec(commandName);
				}
			}
			catch (Exception e)
			{
				VsUIHelper.exception(e, "Connect.Exec()");
			}
		}
		#endregion
	}
}
