/*
 * Defines an abstract base for add-in commands that holds a shared configuration and an optional
 * toolbar, and a concrete command that shows an About dialog. The base passes the configuration's
 * studio environment and the license to VsAddInCommand, and fixes the icon style and menu position
 * for subclasses. The About command reports itself enabled and supported, and fills the dialog
 * from the DLL's file version and the configured owner details.
 */
using System.Diagnostics;
using System.IO;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;
using Dalvelix;

namespace UnitTestMonitor
{
    public abstract class UTMCommand : VsAddInCommand
    {
        protected ToolBar m_toolBar = null;
        protected UTMConfiguration m_conf = null;

        protected UTMCommand(UTMConfiguration conf, ILicense lc)
            : base(conf.studioEnvironment, lc)
        {
            m_conf = conf;
        }
        /// <summary>
        /// Chains to the two-argument constructor and then stores the toolbar; without this
        /// overload m_toolBar stays null.
        /// </summary>
        protected UTMCommand(UTMConfiguration conf, ILicense lc, ToolBar bar)
            : this(conf, lc)
        {
            m_toolBar = bar;
        }

        protected ToolBar toolBar { get { return m_toolBar; } }
        public override bool msOfficeIcon { get { return true; } }
        public override int menuPosition { get { return 1; } }
    }

    public class AboutCommand : UTMCommand
    {
        public override string name { get { return "AnyUnitAbout"; } }
        public override string shortDescription { get { return "About..."; } }
        public override string longDescription { get { return "Show AnyUnit About Info"; } }
        public override int iconId { get { return 487; } }

        public AboutCommand(UTMConfiguration conf, ILicense lc)
            : base(conf, lc)
        {
            addToCommandBar("Help", m_env.addInMenuName);
        }
        protected override vsCommandStatus queryStatus()
        {
            return vsCommandStatus.vsCommandStatusEnabled |
                   vsCommandStatus.vsCommandStatusSupported;
        }
        protected override bool exec()
        {
            AboutForm aboutForm = new AboutForm(m_env);
            // The build number is read from the DLL in the add-in home directory, while the
            // version number below is a fixed string.
            string filename = System.IO.Path.Combine(m_env.homeDir, "UnitTestMonitor.dll");
            System.Diagnostics.FileVersionInfo oInfo = FileVersionInfo.GetVersionInfo(filename);
            aboutForm.versionNumber = "1.3.1";
            // Appends to whatever product text the form already holds.
            aboutForm.productInfo += " Enterprise Edition";
            aboutForm.buildNumber = oInfo.FileVersion;
            aboutForm.registeredOwner = m_conf.registeredOwner;
            aboutForm.registeredOrg = m_conf.registeredOrganization;
            aboutForm.ShowDialog();
            // ShowDialog is modal, so the form is disposed only after the user closes it.
            aboutForm.Dispose();
            return true;
        }
    }
}
