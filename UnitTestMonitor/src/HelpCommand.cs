namespace UnitTestMonitor {
    /// <summary>
    /// Opens the help file. The command is always available, whatever the solution state.
    /// </summary>
    public class HelpCommand : UTMCommand {
        public override string name { get { return "AnyUnitHelp"; } }
        public override string shortDescription { get { return "Help"; } }
        public override string longDescription { get { return "Show AnyUnit Help"; } }
        public override int iconId { get { return 49; } }

        public HelpCommand(UTMConfiguration conf, Dalvelix.ILicense lc) 
            : base(conf, lc)
        {
            // Attach command UI elements to Constructor, not to the Exec method, because
            // Exec method is called ONLY when command is enabled, i.e. when this plug-in is running
            // But, when plug-in is not running, the command is not visible, and plug-in can not
            // be set to run if command is not visible.
            // This is the only command that will not add button to the toolbar, but only to the menu.
            addToCommandBar("Help", m_env.addInMenuName);
        }

        protected override EnvDTE.vsCommandStatus queryStatus() {
            return EnvDTE.vsCommandStatus.vsCommandStatusSupported | 
                   EnvDTE.vsCommandStatus.vsCommandStatusEnabled;
        }

        protected override bool exec() {
            // homeDir is joined by plain concatenation, so it must end with a path separator.
            string path = m_env.homeDir + @"AnyUnit.chm";
            // Mono starts no viewer for a document, so the desktop's opener is asked for one.
            System.Diagnostics.Process.Start("xdg-open", "\"" + path + "\"");
		    return true;
        }
    }
}
