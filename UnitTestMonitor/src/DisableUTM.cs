namespace UnitTestMonitor {
    /// <summary>
    /// Command that switches unit testing off for the open solution. It is offered only while the
    /// solution's configuration exists and is enabled.
    /// </summary>
    public class DisableUTM : UTMCommand {
        public override string name { get { return "DisableAnyUnit"; } }
        public override string shortDescription { get { return "Disable AnyUnit"; } }
        public override string longDescription { get { return "Disable AnyUnit"; } }
        public override int iconId { get { return 1006; } }
        public override bool msOfficeIcon { get { return false; } }

        public DisableUTM(UTMConfiguration conf, Dalvelix.ILicense lc, ToolBar bar) 
            : base(conf, lc, bar)
        {
            // Attach command UI elements to Constructor, not to the Exec method, because
            // Exec method is called ONLY when command is enabled, i.e. when this plug-in is running
            // But, when plug-in is not running, the command is not visible, and plug-in can not
            // be set to run if command is not visible.
            addToCommandBar(m_env.classViewItemName, m_env.addInMenuName);
            addToCommandBar(m_env.classViewProjectName, m_env.addInMenuName);
            addToCommandBar(m_env.codeWindowName, m_env.addInMenuName);
            addToCommandBar(m_env.objectBrowserObjectsPaneName, m_env.addInMenuName);
            addToCommandBar(m_env.objectBrowserMembersPaneName, m_env.addInMenuName);
            addToCommandBar(m_env.solutionExplorerItemName, m_env.addInMenuName);
            addToCommandBar(m_env.solutionExplorerProjectName, m_env.addInMenuName);
            addToCommandBar(m_env.solutionExplorerSolutionName, m_env.addInMenuName);

            // The toolbar command is registered under the add-in name plus the command name, the
            // same string the command bars use to find it.
            toolBar.addCommand(m_env.addInName + "." + name, name, longDescription, iconId);
        }

        /// <summary>
        /// Reports Unsupported rather than just not Enabled, so the command is hidden while testing
        /// is off for the solution.
        /// </summary>
        protected override EnvDTE.vsCommandStatus queryStatus() {
            //  If no solution, or solution not added to unit test, this command is disabled
            if (m_env.solutionOpened && m_conf.solutionConfiguration != null && 
                m_conf.solutionConfiguration.isEnabled) 
            {
                return EnvDTE.vsCommandStatus.vsCommandStatusSupported | 
                       EnvDTE.vsCommandStatus.vsCommandStatusEnabled;
            }
            else {
                return EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;
            }
        }

        protected override bool exec() {
            // Nothing changes unless the user answers Yes, because clearing the configuration
            // cannot be undone.
            if (System.Windows.Forms.MessageBox.Show("Disabling AnyUnit: all unit-testing solution configuration will be lost. Are you sure?", "AnyUnit: Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
            {
                // The flag is cleared before the configuration is emptied, and the change is not
                // saved here.
                m_conf.solutionConfiguration.isEnabled = false;
                m_conf.solutionConfiguration.clear();
                Dalvelix.Tracer.debug("AnyUnit is now disabled.");
		    }
		    
            // Returns true whether or not the user confirmed.
            return true;
        }
    }
}
