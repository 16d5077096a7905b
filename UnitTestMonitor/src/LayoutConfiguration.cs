namespace UnitTestMonitor {
    using System.IO;
    using Dalvelix.AnyUnit.CodeGenerator;

    /// <summary>
    /// Command that opens the layout dialog for the solution and saves the chosen layout into the
    /// solution configuration.
    /// </summary>
    public class LayoutConfiguration : UTMCommand {
	    private LayoutManagerHolder m_layout_manager_holder;

	    public override string name { get { return "LayoutConfiguration"; } }
	    public override string shortDescription { get { return "Layout Configuration"; } }
	    public override string longDescription { get { return "Unit Test Layout Configuration"; } }
	    public override int iconId { get { return 1008; } }
	    public override bool msOfficeIcon { get { return false; } }

	    public LayoutConfiguration(
		    LayoutManagerHolder holder,
		    UTMConfiguration conf, 
		    Dalvelix.ILicense lc, 
		    ToolBar bar) 
		    : base(conf, lc, bar)
	    {
            // Attach command UI elements to Constructor, not to the Exec method, because
            // Exec method is called ONLY when command is enabled, i.e. when this plug-in is running
            // But, when plug-in is not running, the command is not visible, and plug-in can not
            // be set to run if command is not visible.
		    addToCommandBar(m_env.solutionExplorerSolutionName, m_env.addInMenuName);

		    m_layout_manager_holder = holder;
		    toolBar.addCommand(m_env.addInName + "." + name, name, longDescription, iconId);
	    }

	    /// <summary>
	    /// Offered only while the solution is open and enabled for unit testing.
	    /// </summary>
	    protected override EnvDTE.vsCommandStatus queryStatus() {
		    //  If no solution, or solution not added to unit test, this command is disabled
            if (m_env.solutionOpened && m_conf.solutionConfiguration != null && 
                m_conf.solutionConfiguration.isEnabled) {
                return EnvDTE.vsCommandStatus.vsCommandStatusSupported | 
                        EnvDTE.vsCommandStatus.vsCommandStatusEnabled;
            }
            else {
                return EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;
            }
	    }

	    protected override bool exec() {
            Dalvelix.Tracer.detail("LayoutConfiguration has been called.");
		    LayoutConfigurationForm form_instance = 
			    new LayoutConfigurationForm(
				    m_layout_manager_holder.manager, 
				    m_conf, 
				    Path.GetDirectoryName(m_env.appObject.Solution.FullName));

		    form_instance.formTitle = 
				    "Solution '" + 
				    Path.GetFileNameWithoutExtension(m_env.appObject.Solution.FileName) +
				    "':";

		    // Nothing is stored when the dialog is cancelled.
		    if (form_instance.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // The holder gets the dialog's manager first, so the saved layout directories come
                // from the manager just chosen.
                m_layout_manager_holder.manager = form_instance.manager;
			    m_conf.solutionConfiguration.layoutSection.activeLayout = form_instance.activeLayout;
			    m_conf.solutionConfiguration.layoutSection.layoutDirs = 
				    m_layout_manager_holder.manager.solutionDirs;

			    m_conf.solutionConfiguration.save();
            }

		    return true;
	    }
    } // class LayoutConfiguration
}
