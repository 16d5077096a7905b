namespace UnitTestMonitor {
    /// <summary>
    /// Command that switches unit testing on for the open solution. It is the counterpart of
    /// DisableUTM, so exactly one of the two is offered while a solution is open.
    /// </summary>
    public class EnableUTM : UTMCommand {
        public override string name { get { return "EnableAnyUnit"; } }
        public override string shortDescription { get { return "Enable AnyUnit"; } }
        public override string longDescription { get { return "Enable AnyUnit For This Solution"; } }
        public override int iconId { get { return 1007; } }
        public override bool msOfficeIcon { get { return false; } }

        private Dalvelix.TypeMap m_addin_objects = null;

        public EnableUTM(UTMConfiguration conf, Dalvelix.TypeMap addinObjects, Dalvelix.ILicense lc, ToolBar bar) 
            : base(conf, lc, bar)
        {
            m_addin_objects = addinObjects;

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

            toolBar.addCommand(m_env.addInName + "." + name, name, longDescription, iconId);
        }

        protected override EnvDTE.vsCommandStatus queryStatus() {
            //  If no solution, or solution already added to unit test, this command is disabled
            if (m_env.solutionOpened) {
                // A missing configuration counts as not enabled, so a solution that was never set
                // up can still be enabled.
                if (m_conf.solutionConfiguration == null ||
                    ! m_conf.solutionConfiguration.isEnabled) 
                {
                    return EnvDTE.vsCommandStatus.vsCommandStatusSupported | 
                           EnvDTE.vsCommandStatus.vsCommandStatusEnabled;
                }
                else {
                    return EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;
                }
            }
            else {
                return EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;
            }
        }

        protected override bool exec() {
            // The configuration is loaded first, so solutionConfiguration exists before the flag
            // on it is set and saved.
            m_conf.loadSolutionConfiguration(m_env.currentSolution);
            m_conf.solutionConfiguration.isEnabled = true;
            m_conf.solutionConfiguration.save();
            // The TestRunner is looked up by type in the shared object map and used without a null
            // check, so it must be registered before this command runs.
            TestRunner testRunner = m_addin_objects[typeof(TestRunner)] as TestRunner;
            // Tests are loaded only once; a collection that already exists is kept.
            if (testRunner.testSetCollection == null) {
                testRunner.loadTestsFromSolutionConfiguration();
            }
            Dalvelix.Tracer.debug("AnyUnit is now enabled.");
            return true;
        }
    }
}
