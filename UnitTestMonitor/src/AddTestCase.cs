using System;
using System.Collections;
using System.Windows.Forms;

namespace UnitTestMonitor
{
	/// <summary>
	/// Starts "Add Test Case" dialog
	/// </summary>
	public class AddTestCase : UTMCommand	
	{		
		//
		// UTMCommand overrides and overloads
		//
		public override string	name			    { get{ return "AddTestCase"; } }
		public override string	shortDescription	{ get{ return "Add Test Case..."; } }
		public override string	longDescription		{ get{ return "Add Test Case"; } }
		public override int		iconId			    { get{ return 1005; } }
		public override bool	msOfficeIcon		{ get{ return false; } }

		private LayoutManagerHolder   m_managerHolder;

		public AddTestCase( LayoutManagerHolder manager, 
							UTMConfiguration conf,
							Dalvelix.ILicense lc, 
							ToolBar			  bar) : base(conf, lc, bar)
		{
			// context menu
			addToCommandBar(m_env.codeWindowName, 
							m_env.addInMenuName);
			
			addToCommandBar(m_env.solutionExplorerItemName, 
							m_env.addInMenuName);

			addToCommandBar(m_env.classViewProjectName, 
							m_env.addInMenuName);

			addToCommandBar(m_env.solutionExplorerProjectName, 
							m_env.addInMenuName);

			addToCommandBar(m_env.objectBrowserObjectsPaneName, 
							m_env.addInMenuName);

			addToCommandBar(m_env.objectBrowserMembersPaneName, 
							m_env.addInMenuName);

			// remember manager 
			m_managerHolder = manager;

			// toolbar
			toolBar.addCommand( m_env.addInName + "." + name, name, longDescription, iconId);

		}


		protected override EnvDTE.vsCommandStatus queryStatus()
		{
			EnvDTE.Project currenProject = m_env.currentProject;

			// check simple conditions
			if (! m_env.solutionOpened ||
				m_conf.solutionConfiguration == null ||
				! m_conf.solutionConfiguration.isEnabled ||		
				currenProject == null )
				return EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;

			// simple check: if current project is not test, and no test projects at all - ignore everything
			if (! TestProjectHelper.hasTestProjects(currenProject) && 
				! TestProjectHelper.isTestProject(currenProject) )
				return EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;

			// current project is legacy test - ignore
			if (TestProjectHelper.isLegacyTestProject(currenProject))
				return EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;  

			// Reached only for non-legacy projects that have or are test projects.
			return EnvDTE.vsCommandStatus.vsCommandStatusSupported | EnvDTE.vsCommandStatus.vsCommandStatusEnabled;
		}


		protected override bool exec()
		{
			EnvDTE.Project selectedProject = m_env.currentProject;

			// collect all test projects in the solution 
			System.Collections.ArrayList testProjects = new System.Collections.ArrayList();
			
			// default layout
			string layoutName = m_conf.solutionConfiguration.layoutSection.activeLayout;

			// default testcase name: testcasePrefix + selected word or current method or class 
			string defaultTestCaseName = m_conf.solutionConfiguration.unitTestSection.testcasePrefix;

			// create tests in test server window
			EnvDTE.OutputWindowPane pane = Dalvelix.VsUIHelper.windowPane(m_env.appObject,m_env.addInName);

			// Files are saved before project files are read and new code is generated, so unsaved
			// editor changes are not lost or ignored.
			m_env.saveModifiedFiles();

			// A test project restricts the choice to itself and uses its own layout; the name
			// stays the bare prefix because code-element detection only runs for non-test
			// projects.
			if (TestProjectHelper.isTestProject(selectedProject)) // if selected project is test project - ignore others
			{
				testProjects.Add(selectedProject.Name);
				
				layoutName = TestProjectHelper.getTestProjectLayout(selectedProject);
			}
			else  
			{
				// detect from the selected code element; only a code window's selection is a text
				// selection, so the Class View and Object Browser keep the bare prefix
				if (m_env.inClassViewWindow || m_env.inCodeWindow || m_env.inObjectBrowserWindow )
				{
					EnvDTE.TextSelection selection = m_env.appObject.ActiveWindow.Selection as EnvDTE.TextSelection;
					if (selection != null)
						defaultTestCaseName = generateTestCaseName(selection);
				}

				// show all test projects 
				ArrayList allTestProjects = TestProjectHelper.getTestProjects(m_env.currentSolution, selectedProject);
				// Legacy test projects are left out, matching queryStatus, which disables the
				// command inside them.
				foreach ( EnvDTE.Project prj in allTestProjects)
					if (! TestProjectHelper.isLegacyTestProject(prj))
						testProjects.Add(prj.Name);
			}

			AddTestCaseForm form = new AddTestCaseForm(m_conf, m_managerHolder.manager,  testProjects, defaultTestCaseName);
			form.formTitle = "Project '"+selectedProject.Name + "': Add Test Case";
			
			DialogResult result = form.ShowDialog();

			if (result == DialogResult.OK)
			{
				// retrieve stuff 
				EnvDTE.Project testProject  = Dalvelix.VsSolutionHelper.getProjectByName(m_env.currentSolution, form.testProjectName);

				// The layout picked in the dialog replaces the default or project layout chosen
				// above.
				layoutName = form.layout;

				// The default suite is read from the test project the dialog returned, which may
				// differ from the selected project.
				string defaultTestSuite = TestProjectHelper.getDefaultTestSuite(testProject);

				string suiteName = form.suiteName;

				bool setAsDefaultLayout = form.useAsDefault;

				// get layout - mode 
				Dalvelix.AnyUnit.CodeGenerator.Layout layout = m_managerHolder.manager[layoutName];

				if (layout == null)
				{
					Dalvelix.VsUIHelper.error("Failed to add test case. Can not find layout \"" + layoutName + "\". " +  
												"The layout may have been renamed or delated.");
					// Returns true even on failure, because the error was already shown to the
					// user.
					return true;
				}

				// set new layout for project
				if (setAsDefaultLayout)
				{
					// Stored only after the layout is confirmed to exist, so a project never
					// records a missing layout.
					TestProjectHelper.setTestProjectLayout(testProject,layoutName);
				}

				// make new suite & test case
				Dalvelix.AnyUnit.CodeGenerator.SuiteInformation suite = new Dalvelix.AnyUnit.CodeGenerator.SuiteInformation(suiteName);
				suite.addTestCase(new Dalvelix.AnyUnit.CodeGenerator.TestCaseInformation(form.testCaseName));
			
				// produce code 
				Dalvelix.AnyUnit.CodeGenerator.Producer producer = new Dalvelix.AnyUnit.CodeGenerator.Producer(layout);

				// set vbmarkers if needed 
				if (Dalvelix.VsProjectHelper.isVBProject(testProject))
					producer.setVbMarkers();

				// The producer receives every existing project file so it can add to files already
				// there.
				ArrayList existingFiles = Dalvelix.VsProjectHelper.getAllProjectFiles(testProject);

				Dalvelix.AnyUnit.CodeGenerator.Producer.Result res = producer.addTestCase(existingFiles, testProject.Name, 
					suite, defaultTestSuite);

				// open new or modified files 
				foreach (string fileName in res)
				{
					// open code window
					m_env.appObject.OpenFile(EnvDTE.Constants.vsViewKindCode, fileName);
				}

				// send messages 
				ArrayList msgs = res.userMessages;
				foreach(string msg in msgs)
				{
					// Each message goes to the add-in's output pane as its own line.
					pane.OutputString(msg + System.Environment.NewLine);
				}

				// status line
				string m = String.Format("Test case {0} added to the project {1}.",form.testCaseName, form.testProjectName);
				m_env.status(m);
				Dalvelix.Tracer.debug(m);
			}

			return true;
		}
		

        public string generateTestCaseName(EnvDTE.TextSelection selection)
        {
            string testCaseName = m_conf.solutionConfiguration.unitTestSection.testcasePrefix;

            EnvDTE.EditPoint tp = selection.TopPoint.CreateEditPoint();
            EnvDTE.EditPoint bp = selection.BottomPoint.CreateEditPoint();

            // Only traces a non-empty selection; the name always comes from the code element at
            // the top point, not from the selected text.
            if (bp.AbsoluteCharOffset - tp.AbsoluteCharOffset > 0)
                Dalvelix.Tracer.info("selected: '{0}'",selection.Text);

            EnvDTE.CodeElement currentCodeElement = null;

            EnvDTE.FileCodeModel currentModel;

            // get file code model
            try
            {
                EnvDTE.Document doc = m_env.appObject.ActiveDocument;
                EnvDTE.ProjectItem projectItem = doc.ProjectItem;
                
                currentModel = projectItem.FileCodeModel;
            }
            catch (Exception e)
            {
                Dalvelix.VsUIHelper.exception(e, "AddTestCase.generateTestCaseName()");
                // Returns null when there is no active document or project item; exec then passes
                // that null to the form as the default name.
                return null;
            }

            // enumerate code element types 
            System.Type codeElementType =  typeof(EnvDTE.vsCMElement);
            if (currentModel != null)
            {
                // Walks every vsCMElement kind in enum order and keeps the first element whose
                // Kind matches the kind asked for, so the enum order decides which kind wins when
                // several enclose the caret; lookup failures for a kind are swallowed and the next
                // kind is tried.
                for (int i = 0; i < System.Enum.GetValues(codeElementType).Length; i++)
                {
                    EnvDTE.vsCMElement cet = (EnvDTE.vsCMElement) System.Enum.GetValues(codeElementType).GetValue(i);

                    // try to take the first node of each code element type that can be the parent
                    try
                    {
                        currentCodeElement = currentModel.CodeElementFromPoint(tp, cet);


                        if (currentCodeElement != null)
                        {
                            // current code element exists 
                            if (currentCodeElement.Kind == cet)
                            {
                                // Appends to the prefix, so with no matching element the result is
                                // just testcasePrefix.
                                testCaseName += currentCodeElement.FullName;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // some language featurs are unsupported - no problem 
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(
                    "Can not get code model from the project. Probably project code model is read-only", "Warning",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // A C++ destructor yields a FullName containing "::~"; everything from there on is cut
            // off, and this early return also skips name normalization.
            int dtorIndex = testCaseName.IndexOf("::~");
            if (dtorIndex != -1)
            {
                return testCaseName.Substring(0,dtorIndex);
            }

            m_conf.normalizeTestCaseName(ref testCaseName);

            return testCaseName;
        }

	}
}
