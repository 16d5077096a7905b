/*
 * Toggles the visibility of the test runner tool window. The command is registered in the add-in
 * menu and on the toolbar, and it is offered only when a solution is open and its solution
 * configuration is enabled.
 */
using EnvDTE;

namespace UnitTestMonitor
{
	/// <summary>
	/// Displays/hides Runner Window
	/// </summary>
	public class ToggleUTMRunner: UTMCommand
	{
		public override string name
		{
			get
			{
				return "ToggleTestRunner";
			}
		}

		public override string shortDescription
		{
			get
			{
				return "Toggle Test Runner";
			}
		}

		public override string longDescription
		{
			get
			{
				return "Toggle Test Runner Window";
			}
		}

		public override int iconId
		{
			get
			{
				return 1001;
			}
		}

		public override bool msOfficeIcon
		{
			get
			{
				return false;
			}
		}

		public ToggleUTMRunner(UTMConfiguration conf, Dalvelix.ILicense lc, ToolBar bar): base(conf, lc, bar)
		{
			addToCommandBar(m_env.solutionExplorerSolutionName, m_env.addInMenuName);
			toolBar.addCommand(m_env.addInName + "." + name, name, longDescription, iconId);
		}
		
		protected override vsCommandStatus queryStatus()
		{
			if(m_env.solutionOpened && (m_conf.solutionConfiguration != null) &&
				m_conf.solutionConfiguration.isEnabled)
				return vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
			else
				return vsCommandStatus.vsCommandStatusUnsupported;
		}

		/// <summary>
		/// Finds the window by its GUID and flips its visibility. The method returns true even when
		/// no window is found.
		/// </summary>
		protected override bool exec() 
		{ 
			Window w = m_env.appObject.Windows.Item(EventHandlerHelper.RUNNER_TOOL_WINDOW_GUID);
			if(w != null)
			{
				w.Visible = !(w.Visible);
			}
			return true;
		}
	}
}
