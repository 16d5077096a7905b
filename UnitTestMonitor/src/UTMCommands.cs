using System.ComponentModel;
using System.Windows.Forms;

using Thread = System.Threading.Thread;

using EnvDTE;

using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Command to run unit tests for user-selected projects.
	/// </summary>
	public class RunTestSets : UTMCommand
	{
		#region Fields

		private Dalvelix.TypeMap m_addinObjects;

		#endregion

		#region Properties

		/// <summary>
		/// Internal name of the command.
		/// </summary>
		public override string name
		{
			get { return "RunTestSets"; }
		}

		/// <summary>
		/// Short description of the command. Used in the menu.
		/// </summary>
		public override string shortDescription
		{
			get { return "Run Test Sets"; }
		}

		/// <summary>
		/// Long description of the command. Used in the toolbar hint.
		/// </summary>
		public override string longDescription
		{
			get { return "Run Test Sets"; }
		}

		/// <summary>
		/// Identifier of the command icon in DevStudio icon set.
		/// </summary>
		public override int iconId
		{
			get { return 186; }
		}

		/// <summary>
		/// Is the icon from Microsoft Office (all VS.NET add-ins can use same icon set)?
		/// </summary>
		public override bool msOfficeIcon
		{
			get { return true; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="lc">License.</param>
		/// <param name="bar">Toolbar.</param>
		/// <param name="conf">Configuration.</param>
		/// <param name="addinObjects">Addin objects.</param>
		public RunTestSets(UTMConfiguration conf, Dalvelix.ILicense lc, ToolBar bar, Dalvelix.TypeMap addinObjects)
			: base(conf, lc, bar)
		{
			m_addinObjects = addinObjects;

			// Shown only in the solution node's context menu of Solution Explorer, because the
			// command acts on every test set of the solution rather than on one project.
			addToCommandBar(m_env.solutionExplorerSolutionName, m_env.addInMenuName);

			toolBar.addCommand(
				m_env.addInName + "." + name,
				name,
				longDescription,
				iconId);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Determines status of the command.
		/// Override in derived class for more specific command behaviour.
		/// NOTE: Use m_env to access environment.
		/// </summary>
		/// <returns>Correct status for the command.</returns>
		protected override vsCommandStatus queryStatus()
		{
			if ((m_env.solutionOpened) && (m_conf.solutionConfiguration != null) && (m_conf.solutionConfiguration.isEnabled))
				return vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
			else
				return vsCommandStatus.vsCommandStatusUnsupported;
		}

		/// <summary>
		/// Executes the command.
		/// Called when the command should perform work it is designated to perform (ie: open a project).
		/// Override in derived class to specialise behaviour.
		/// </summary>
		/// <returns>True if success.</returns>
		protected override bool exec()
		{
			// The test runner is looked up by its type in the add-in object map; the cast yields
			// null if the map holds no TestRunner or an object of another type under that key.
			TestRunner testRunner = m_addinObjects[typeof(TestRunner)] as TestRunner;
			
			// The run is started without checking whether a solution configuration exists;
			// queryStatus keeps the command disabled until one is present and enabled.
			testRunner.run();

			// Success is reported as soon as the run is started; failures inside the run are not
			// reflected in this return value.
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Command to set projects under test.
	/// </summary>
	public class SetProjectsUnderTest : UTMCommand
	{
		#region Properties

		/// <summary>
		/// Internal name of the command.
		/// </summary>
		public override string name
		{
			get { return "SetProjectsUnderTest"; }
		}

		/// <summary>
		/// Short description of the command. Used in the menu.
		/// </summary>
		public override string shortDescription
		{
			get { return "Set Projects Under Test"; }
		}

		/// <summary>
		/// Long description of the command. Used in the toolbar hint.
		/// </summary>
		public override string longDescription
		{
			get { return "Set Projects Under Test"; }
		}

		/// <summary>
		/// Identifier of the command icon in DevStudio icon set.
		/// </summary>
		public override int iconId
		{
			get { return 1015; }
		}

		/// <summary>
		/// Is the icon from Microsoft Office (all VS.NET add-ins can use same icon set)?
		/// </summary>
		public override bool msOfficeIcon
		{
			get { return false; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="lc">License.</param>
		/// <param name="bar">Toolbar.</param>
		/// <param name="conf">Configuration.</param>
		public SetProjectsUnderTest(UTMConfiguration conf, Dalvelix.ILicense lc, ToolBar bar)
			: base(conf, lc, bar)
		{
			// The command is offered in Class View, in Solution Explorer and for a selection
			// spanning several projects, all pointing at the add-in menu.
			addToCommandBar(m_env.classViewProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.solutionExplorerProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.crossProjectMultiProjectName, m_env.addInMenuName);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Determines status of the command.
		/// Override in derived class for more specific command behaviour.
		/// NOTE: Use m_env to access environment.
		/// </summary>
		/// <returns>Correct status for the command.</returns>
		protected override vsCommandStatus queryStatus()
		{
			// The command is hidden while the code window has focus, so it never appears in the
			// editor's context menu even if the current project is a test project.
			if ((m_env.solutionOpened) && (m_conf.solutionConfiguration != null) && (m_conf.solutionConfiguration.isEnabled) && (!m_env.inCodeWindow))
			{
				// currentProject can be null, for example when a solution node or nothing is
				// selected, so it is checked before being tested for a test project.
				Project project = m_env.currentProject;
				if ((project != null) && (TestProjectHelper.isTestProject(project)))
					return vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
			}

			// Reached both when the solution preconditions fail and when the current project is
			// missing or not a test project.
			return vsCommandStatus.vsCommandStatusUnsupported;
		}

		/// <summary>
		/// Executes the command.
		/// Called when the command should perform work it is designated to perform (ie: open a project).
		/// Override in derived class to specialise behaviour.
		/// </summary>
		/// <returns>True if success.</returns>
		protected override bool exec()
		{
			// The form receives the project that was current when the command ran; the dialog is
			// modal, so that project stays the one being edited until the dialog closes.
			SetProjectsUnderTestForm form = new SetProjectsUnderTestForm(m_conf, m_env.currentProject);
			DialogResult res = form.ShowDialog();
			form.Dispose();

			// Only Cancel counts as failure; any other dialog result, including closing the window
			// another way that yields a different result, is reported as success.
			if (res == DialogResult.Cancel)
				return false;
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Command to set the test runner for a test project (which might actually be a test DLL).
	/// </summary>
	public class SetTestRunnerCommand : UTMCommand
	{
		#region Properties

		/// <summary>
		/// Internal name of the command.
		/// </summary>
		public override string name
		{
			get { return "SetTestRunner"; }
		}

		/// <summary>
		/// Short description of the command. Used in the menu.
		/// </summary>
		public override string shortDescription
		{
			get { return "Set Test Runner..."; }
		}

		/// <summary>
		/// Long description of the command. Used in the toolbar hint.
		/// </summary>
		public override string longDescription
		{
			get { return "Set Special Test Runner For The Project"; }
		}

		/// <summary>
		/// Identifier of the command icon in DevStudio icon set.
		/// </summary>
		public override int iconId
		{
			get { return 1012; }
		}

		/// <summary>
		/// Is the icon from Microsoft Office (all VS.NET add-ins can use same icon set)?
		/// </summary>
		public override bool msOfficeIcon
		{
			get { return false; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="lc">License.</param>
		/// <param name="bar">Toolbar.</param>
		/// <param name="conf">Configuration.</param>
		public SetTestRunnerCommand(UTMConfiguration conf, Dalvelix.ILicense lc, ToolBar bar)
			: base(conf, lc, bar)
		{
			// Offered on Solution Explorer items as well as projects, since a test project may
			// actually be a test DLL item.
			addToCommandBar(m_env.solutionExplorerItemName, m_env.addInMenuName);
			addToCommandBar(m_env.solutionExplorerProjectName, m_env.addInMenuName);

			toolBar.addCommand(
				m_env.addInName + "." + name,
				name,
				longDescription,
				iconId);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Determines status of the command.
		/// Override in derived class for more specific command behaviour.
		/// NOTE: Use m_env to access environment.
		/// </summary>
		/// <returns>Correct status for the command.</returns>
		protected override vsCommandStatus queryStatus()
		{
			// Unlike the other commands, this one does not require an enabled solution
			// configuration; an open solution and a current test project are enough.
			if ((m_env.solutionOpened) && (m_env.currentProject != null) && TestProjectHelper.isTestProject(m_env.currentProject))
				return vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
			else
				return vsCommandStatus.vsCommandStatusUnsupported;
		}

		/// <summary>
		/// Executes the command.
		/// Called when the command should perform work it is designated to perform (ie: open a project).
		/// Override in derived class to specialise behaviour.
		/// </summary>
		/// <returns>True if success.</returns>
		protected override bool exec()
		{
			// The current runner name is read first so the dialog can preselect it.
			string testRunnerName = TestProjectHelper.getTestRunnerName(m_env.currentProject);

			ExecFactory execFactory = new ExecFactory();
			// Only runners registered for this project kind are offered, so the list depends on
			// the project's Kind identifier and may be empty.
			System.Collections.ArrayList testRunners = execFactory.getTestRunnersForKind(m_env.currentProject.Kind);
			
			SetTestRunnerDialog setTestRunnerDialog = new SetTestRunnerDialog(testRunnerName, testRunners);
			// The runner is stored only when the user confirms with OK; any other result leaves
			// the project's setting unchanged.
			if (setTestRunnerDialog.ShowDialog() == DialogResult.OK)
			{
				string selectedRunner = setTestRunnerDialog.selectedRunner;
				TestProjectHelper.setTestRunnerName(m_env.currentProject, selectedRunner);
				Tracer.debug("Set Test Runner:" + selectedRunner + " for project:" + m_env.currentProject.Name);
			}
			setTestRunnerDialog.Dispose();

			// Returns true even when the dialog is cancelled, because cancelling is not treated as
			// a failure here.
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Command to show solution configuration of AnyUnit.
	/// </summary>
	public class SolutionConfiguration : UTMCommand
	{
		#region Properties

		/// <summary>
		/// Internal name of the command.
		/// </summary>
		public override string name
		{
			get { return "SolutionConfiguration"; }
		}

		/// <summary>
		/// Short description of the command. Used in the menu.
		/// </summary>
		public override string shortDescription
		{
			get { return "Solution Configuration"; }
		}

		/// <summary>
		/// Long description of the command. Used in the toolbar hint.
		/// </summary>
		public override string longDescription
		{
			get { return "Show Configuration For Current Solution"; }
		}

		/// <summary>
		/// Identifier of the command icon in DevStudio icon set.
		/// </summary>
		public override int iconId
		{
			get { return 1002; }
		}

		/// <summary>
		/// Is the icon from Microsoft Office (all VS.NET add-ins can use same icon set)?
		/// </summary>
		public override bool msOfficeIcon
		{
			get { return false; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="lc">License.</param>
		/// <param name="bar">Toolbar.</param>
		/// <param name="conf">Configuration.</param>
		public SolutionConfiguration(UTMConfiguration conf, Dalvelix.ILicense lc, ToolBar bar)
			: base(conf, lc, bar)
		{
			// Like RunTestSets, it appears on the solution node and on the toolbar because it
			// concerns the whole solution.
			addToCommandBar(m_env.solutionExplorerSolutionName, m_env.addInMenuName);

			toolBar.addCommand(
				m_env.addInName + "." + name,
				name,
				longDescription,
				iconId);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Determines status of the command.
		/// Override in derived class for more specific command behaviour.
		/// NOTE: Use m_env to access environment.
		/// </summary>
		/// <returns>Correct status for the command.</returns>
		protected override vsCommandStatus queryStatus()
		{
			if ((m_env.solutionOpened) && (m_conf.solutionConfiguration != null) && (m_conf.solutionConfiguration.isEnabled))
				return vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
			else
				return vsCommandStatus.vsCommandStatusUnsupported;
		}

		/// <summary>
		/// Executes the command.
		/// Called when the command should perform work it is designated to perform (ie: open a project).
		/// Override in derived class to specialise behaviour.
		/// </summary>
		/// <returns>True if success.</returns>
		protected override bool exec()
		{
			return processForm();
		}

		/// <summary>
		/// Processes settings form for the source code studio add-in.
		/// </summary>
		/// <returns>Always true.</returns>
		public bool processForm()
		{
			// Relies on queryStatus having ensured solutionConfiguration is not null; calling
			// processForm directly without that check would dereference a null configuration.
			SolutionConfigurationForm f = new SolutionConfigurationForm(
				m_conf.solutionConfiguration.addinConf, m_conf.solutionConfiguration.storage, m_env);

			// The title uses the solution file name without folder or extension, so
			// "C:\Work\App.sln" gives "Solution 'App': Unit Test Configuration".
			f.formTitle = "Solution '" + System.IO.Path.GetFileNameWithoutExtension(m_env.appObject.Solution.FileName) + "': Unit Test Configuration";

			// The dialog result is ignored; the form itself is expected to handle saving, so the
			// method always returns true.
			f.ShowDialog();
			f.Dispose();

			return true;
		}

		#endregion
	}
}
