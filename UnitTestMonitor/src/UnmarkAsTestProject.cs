using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Undo TestProject mark
	/// </summary>
	public class UnmarkAsTestProject : UTMCommand
	{

		#region UTMCommand overrides
		/// <summary>
		/// CommandName for Studio add-in catalog
		/// </summary>
		public override string name
		{
			get
			{
				return "UnmarkAsTestProject";	
			}
		}

		/// <summary>
		/// Short description
		/// </summary>
		public override string shortDescription
		{
			get
			{
				return "Unmark As Test Project";
			}
		}

		/// <summary>
		/// Long description
		/// </summary>
		public override string longDescription
		{
			get
			{
				return "Unmark As Test Project";
			}
		}

		/// <summary>
		/// Icon index OfficeIcon resource id
		/// </summary>
		public override int iconId
		{
			get
			{
				return 1014;
			}
		}

		/// <summary>
		/// Tell whether to override icon index with Microsoft Office Icons
		/// </summary>
		public override bool msOfficeIcon
		{
			get
			{
				return false;
			}
		}
		#endregion


		/// <summary>
		/// Initialize command
		/// </summary>
		/// <param name="conf">UTM configuration</param>
		/// <param name="lc">License object</param>
		/// <param name="bar">Toolbar with UTM commands</param>
		public UnmarkAsTestProject(UTMConfiguration conf, ILicense lc, ToolBar bar)
			:base(conf,lc,bar)
		{
			// The same command is added to the project context menus of class view, solution
			// explorer and multi-project selection.
			base.addToCommandBar(m_env.classViewProjectName,m_env.addInMenuName);
			base.addToCommandBar(m_env.solutionExplorerProjectName,m_env.addInMenuName);
			base.addToCommandBar(m_env.crossProjectMultiProjectName,m_env.addInMenuName);
		}

		#region CommandBaseEx overrides
		protected override EnvDTE.vsCommandStatus queryStatus()
		{
			// The command is offered only for a legacy test project, when the solution is open,
			// its configuration is loaded and enabled, and focus is outside a code window.
			if (m_env.solutionOpened &&
				m_conf.solutionConfiguration != null &&
				m_conf.solutionConfiguration.isEnabled &&
				!m_env.inCodeWindow && 
				m_env.currentProject != null &&
				TestProjectHelper.isLegacyTestProject(m_env.currentProject))
			{
				return EnvDTE.vsCommandStatus.vsCommandStatusEnabled | EnvDTE.vsCommandStatus.vsCommandStatusSupported;
			}
			// Any failed condition hides the command instead of greying it out.
			return EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;
		}

		/// <summary>
		/// Depends on queryStatus having passed, so currentProject is assumed non-null here.
		/// </summary>
		protected override bool exec()
		{
			TestProjectHelper.unmarkAsTestProject(m_env.currentProject);
			VsUIHelper.info("Project '"+m_env.currentProject.Name+"' is now unmarked as a test project.");
			return true;
		}
		#endregion

	}
}
