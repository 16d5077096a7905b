/*
 * Adds an IDE command that creates a unit test project for the selected project from a layout and
 * links it to that project. The constructor puts the command on three context menus and a toolbar,
 * and queryStatus decides when the command is offered. exec runs createUnitTestProject, which
 * takes a name and path from the configuration and can fill suites from the project's code model.
 * If interactive creation is set, a dialog lets the user change these values. Name clashes are
 * settled through checkTestProject and doOverwrite before a Producer and an IProjectBuilder
 * produce and add the files. doOverwrite sets the shared
 * TestProjectHelper.overwritingExistingTestProject flag only while it removes the existing
 * project.
 */
using System;
using System.IO;
using EnvDTE;
using VSLangProj;
using Dalvelix; 
using Dalvelix.AnyUnit.CodeGenerator;

namespace UnitTestMonitor
{
    public class AddUnitTestProject : UTMCommand
    {
		#region members
		public override string name {
			get { 
                return "AddUnitTestProject"; }
        }
        public override string shortDescription {
			get {
				return "Add Unit Test Project...";
			}
		}
        public override string longDescription
        {
            get
            {
                return "Add Unit Test Project";
            }
        }
        public override int iconId
        {
            get
            {
                return 1004;
			}
		}
		public override bool msOfficeIcon
		{
			get
			{
				return false;
			}
		}

        /// <summary>
        /// Its manager is indexed by layout name when the project is created, and a null entry
        /// means the chosen layout no longer exists.
        /// </summary>
        protected LayoutManagerHolder m_managerHolder = null;
		#endregion members
		#region constructor

        /// <summary>
        /// The toolbar command id is addInName + "." + name, for example
        /// "&lt;addInName&gt;.AddUnitTestProject", while the menu entries are placed under
        /// addInMenuName.
        /// </summary>
        public AddUnitTestProject(LayoutManagerHolder manager, UTMConfiguration conf, Dalvelix.ILicense lc, ToolBar bar)
            : base(conf, lc, bar)
		{
            m_managerHolder = manager;
			base.addToCommandBar(m_env.classViewProjectName,       m_env.addInMenuName);
			base.addToCommandBar(m_env.solutionExplorerProjectName, m_env.addInMenuName);
			base.addToCommandBar(m_env.crossProjectMultiProjectName, m_env.addInMenuName); 
			toolBar.addCommand(m_env.addInName + "." + name, name, longDescription, iconId);			
		}
		#endregion constructor
		#region implementation

		/// <summary>
		/// The command is offered only when a solution with an enabled configuration is open, the
		/// focus is not in a code window, and the current project is eligible and is not itself a
		/// test project. In every other case it is reported as unsupported.
		/// </summary>
		protected override vsCommandStatus queryStatus()
		{
			if (m_env.solutionOpened && m_conf.solutionConfiguration != null &&
                m_conf.solutionConfiguration.isEnabled && 
                !m_env.inCodeWindow && 
                m_env.currentProject != null && 
                TestProjectHelper.isEligible(m_env.currentProject) && 
                !TestProjectHelper.isTestProject(m_env.currentProject))
				return vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
			else
				return vsCommandStatus.vsCommandStatusUnsupported;
		}
		protected override bool exec()
		{			
            return createUnitTestProject();
        }
        /// <summary>
        /// Returns false if the project is not found, the dialog is cancelled, the project kind has
        /// no builder, creation fails or an exception is thrown. It returns true when the project
        /// is created. It also returns true when the user declines an overwrite in non-interactive
        /// mode or the layout is missing, and in those cases only a warning is shown.
        /// </summary>
        private bool createUnitTestProject()
        {
            string         projectName = m_env.currentProject.Name;
            string projectDir = Path.GetDirectoryName(m_env.currentProject.FullName);
            // The current project is looked up again by name in the solution, and a null result
            // stops the command before anything is saved or generated.
            Project        selectedProject = VsSolutionHelper.getProjectByName(m_env.currentSolution, projectName);
            OutputWindowPane pane = VsUIHelper.windowPane(m_env.appObject, m_env.addInName);
            if (selectedProject == null) {
                VsUIHelper.warning("Can not find selected project.");
                return false;
            }
            // Pending edits are saved before any test files are generated or any existing project
            // is removed.
            m_env.saveModifiedFiles();
            string testProjectName = m_conf.deduceTestProjectName(selectedProject);
            string testProjectPath = m_conf.deduceTestProjectPath(selectedProject, testProjectName);

            string layout = m_conf.solutionConfiguration.layoutSection.activeLayout;
            string testRunner = "generic";

            // Prepare project information from available information
            ProjectInformation   projectInfo = new ProjectInformation(testProjectName);
            projectInfo.projectDir = testProjectPath;
            // Suites are built from code only when at least one option is set, and
            // testcaseFromFunctions also turns on cases for global functions.
            if (m_conf.testcaseFromClassname || m_conf.testcaseFromFunctions)
            {
                ICodeInformationProvider provider = new VsCodeInformationProvider(selectedProject.CodeModel);
                TestSuiteBuilder builder = new TestSuiteBuilder(
                    new DefaultNameProvider(
                        m_conf.solutionConfiguration.unitTestSection.testcasePrefix,
                        m_conf.solutionConfiguration.unitTestSection.defaultSuiteName
                        )
                    );
                builder.caseForGlobalFunction = m_conf.testcaseFromFunctions;
                SuiteInformation[] suiteInformations = builder.build(provider);
                foreach (SuiteInformation suite in suiteInformations)
                    projectInfo.addSuite(suite);
            }

            // Ask for additional information from user
            if (m_conf.interactiveProjectCreation)
            {
                AddUnitTestProjectDialogNew dialog = new AddUnitTestProjectDialogNew(m_conf, selectedProject, m_managerHolder.manager, projectInfo);
                dialog.startDir = Path.GetDirectoryName(m_env.appObject.Solution.FullName);
                dialog.setTitle( "Project '" + selectedProject.Name + "': Adding Unit Test Project");
                // The dialog is shown again until the user cancels, which ends the method with
                // false, or until the chosen name and directory are free or the user agrees to
                // overwrite.
                while (true)
                {
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        m_env.status("Unit test project creation canceled.");
                        return false;
                    }
                    projectInfo = dialog.projectInfo;
                    layout = dialog.layout;
                    testRunner = dialog.testRunner;

                    // For C# and VB projects an existing output directory is refused outright and
                    // the dialog reopens. Other kinds may reuse a directory and go on to the clash
                    // check.
                    if ((selectedProject.Kind == PrjKind.prjKindCSharpProject || selectedProject.Kind == PrjKind.prjKindVBProject)
                     && Directory.Exists(projectInfo.projectDir))
                    {
                        VsUIHelper.warning("Cannot create C# or VB.NET test project in the existing directory. \n" + projectInfo.projectDir + "\n.Please change output directory.");
                        continue;
                    }

                    // Because of short-circuit evaluation, doOverwrite runs only when
                    // checkTestProject reports a clash.
                    if (checkTestProject(projectInfo.name, projectInfo.projectDir) ||
                        doOverwrite(projectInfo.name, projectInfo.projectDir, projectName))
                        break;
                }
            }
            // Create relevant project
            try
            {
                bool checkTest = checkTestProject(projectInfo.name, projectInfo.projectDir);
                // In interactive mode the clash was already settled inside the loop, so creation
                // goes ahead at once. In non-interactive mode it goes ahead only if the name is
                // free or doOverwrite clears the clash.
                if (m_conf.interactiveProjectCreation ||
                    (!m_conf.interactiveProjectCreation && checkTest) ||
                    (!m_conf.interactiveProjectCreation && !checkTest && doOverwrite(projectInfo.name, projectInfo.projectDir, projectName)) )
                {
                    if (m_managerHolder.manager[layout] != null)
                    {
                        // The builder is chosen by the tested project's Kind, so the test project
                        // uses the same project type.
                        IProjectBuilder builder = BuilderFactory.createBuilder(m_env.appObject, selectedProject.Kind);
                        if (builder == null)
                        {
                            VsUIHelper.warning("This kind of projects is not supported yet.");
                            return false;
                        }
                        Project   testProject = builder.createEmptyProject(projectInfo.name, projectInfo.projectDir);
                        if (testProject == null || testProject.Object == null)
                        {
                            VsUIHelper.warning("Test project can not be created.");
                            return false;
                        }
                        // The producer expands the chosen layout. For a VB test project it is
                        // switched to VB markers before producing files.
                        Producer  producer = new Producer(m_managerHolder.manager[layout]);
                        if (VsProjectHelper.isVBProject(testProject)) producer.setVbMarkers();
                        // Enumerating the result yields the generated file paths to add to the
                        // project, and its userMessages are written to the add-in's output pane.
                        Producer.Result list = producer.produceProject(projectInfo);
                        foreach (string tempFile in list)
                            builder.addFile(testProject, tempFile);                       
                        foreach(string message in list.userMessages)
                            pane.OutputString(message + Environment.NewLine);
                        // save project settings and setup project environment
                        builder.setSettings(testProject, m_conf.solutionConfiguration.projectSection(testProject.Kind));
                        TestProjectHelper.setTestRunnerName( testProject, testRunner );
                        //
                        // Make test project depend of tested project (so test project rebuild tested project at build before run tests)
                        //
                        m_env.appObject.Solution.SolutionBuild.BuildDependencies.Item(testProject.UniqueName).AddProject(selectedProject.UniqueName);
                        // The suite names are the keys of projectInfo.suites, copied into an array
                        // so the test project can be linked to them.
                        string[] suites = new string[projectInfo.suites.Count];
                        projectInfo.suites.Keys.CopyTo(suites, 0);
                        TestProjectHelper.linkTestProject(testProject, selectedProject, layout, suites);
                        m_env.status("Unit test project {0} has been created", testProject.Name);
                        // The test project cache is refreshed as the last step, after the new
                        // project has been linked to the project under test.
                        TestProjectHelper.updateTestProjectsCache();
                    }
                    else VsUIHelper.warning("Active layout does not exist anymore. Make sure that layout directory exists.");
                }                
            }
            catch (Exception ex)
            {
                // Any exception from the creation steps is reported with this method's name as
                // context, and the command returns false.
                VsUIHelper.exception(ex, "AddUnitTestProject.createUnitTestProject()");
                return false;
            }
            return true;
        }

        ///<summary>
        /// Check existence for test project in solution and on disk.
        ///</summary>
        /// <returns>
        /// true - if there is no project with specified name in current solution and no file in project directory
        /// false - in other case
        ///</returns>
        private bool checkTestProject(string testProjectName, string testProjectDir)
        {
            // A match in the solution ends the check first. After that, the directory is checked
            // for a .vcproj and then a .csproj file. For example, name "FooTest" in directory
            // "C:\t" checks C:\t\FooTest.vcproj and then C:\t\FooTest.csproj.
            Project project = VsSolutionHelper.getProjectByName(m_env.currentSolution, testProjectName);
            if (project != null)
                return false;
            string testProjectFile = Path.Combine(testProjectDir, testProjectName + ".vcproj");
            testProjectFile = Path.GetFullPath(testProjectFile);
            if (File.Exists(testProjectFile))
                return false;
            testProjectFile = Path.Combine(testProjectDir, testProjectName + ".csproj");
            testProjectFile = Path.GetFullPath(testProjectFile);
            return !File.Exists(testProjectFile);
        }
        /// <summary>
        /// Path.GetFullPath resolves a relative directory against the process's current directory,
        /// so "..\t" becomes an absolute path before it is used.
        /// </summary>
        private string fullTestProjectPath(string testProjectName, string testProjectDir, string ext)
        {
            string testProjectFile = Path.Combine(testProjectDir, testProjectName + "." + ext);
            return Path.GetFullPath(testProjectFile);
        }
        /// <summary>
        /// Returns true only after the user agrees and the existing project has been removed from
        /// the solution and its .vcproj or .csproj file deleted.
        /// </summary>
        private bool doOverwrite(string testProjectName, string testProjectDir, string projectUnderTestName)
        {
            // This guard runs before the prompt, so a test project named like the project under
            // test is refused without asking the user.
            if (projectUnderTestName == testProjectName)
            {
                VsUIHelper.warning("Can not create test project with the same name as project under test!");
                return false;
            }

            System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(
                "Unit Test Project '" + testProjectName + "' already exists in solution or on disk. Do you want to overwrite it?",
                "AnyUnit: Found Existing Test Project",
                System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                // complete overwrite of existing test project
                TestProjectHelper.overwritingExistingTestProject = true;
                // Both project files checkTestProject treats as a conflict are deleted.
                string testProjectFile = fullTestProjectPath(testProjectName, testProjectDir, "vcproj");
                string csTestProjectFile = fullTestProjectPath(testProjectName, testProjectDir, "csproj");

                // The finally block clears the shared flag even if removing the project or
                // deleting a file throws, and any such exception still reaches the caller.
                try
                {
                    Project testProject = VsSolutionHelper.getProjectByName(m_env.currentSolution, testProjectName);
                    // The project is removed from the solution before its project files are
                    // deleted from disk.
                    if (testProject != null)
                        m_env.appObject.Solution.Remove( testProject);
                    if ( File.Exists(testProjectFile))
                        File.Delete( testProjectFile );
                    if ( File.Exists(csTestProjectFile))
                        File.Delete( csTestProjectFile );
                }
                finally
                {
                    TestProjectHelper.overwritingExistingTestProject = false;
                }
                // Returns true once removal has been attempted, whether or not a project or file
                // was actually found.
                return true;
            }
            else 
                return false;
        }
		#endregion implementation
	}
}
