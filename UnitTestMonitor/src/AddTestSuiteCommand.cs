/*
 * Provides an IDE command, shown as a menu entry and a toolbar button, that adds a unit test suite
 * to a test project. queryStatus enables it only when a solution is open, its configuration exists
 * and is enabled, and the current project is a non-legacy test project or has test projects. exec
 * saves modified files, gathers candidate test projects and shows a dialog until a suite is
 * generated or the user cancels. A Producer built from the chosen layout generates the files, and
 * a builder picked by project kind adds them to the project.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using EnvDTE;

using Dalvelix;
using Dalvelix.AnyUnit.CodeGenerator;

namespace UnitTestMonitor
{
	public class AddTestSuiteCommand : UTMCommand
	{
		/// <summary>
		/// Its layouts fill the dialog's choices, and exec also uses it to look up the layout
		/// chosen by name.
		/// </summary>
		private LayoutManagerHolder m_layout_manager_holder;

		public override String name
		{ 
			get { return "AddTestSuite"; }
		}

		public override String shortDescription
		{
			get { return "Add Test Suite..."; }
		}
 
		public override String longDescription
		{
			get { return "Add Test Suite to The Project"; }
		}

		public override int iconId
		{
			get { return 1011; }
		}

		public override bool msOfficeIcon
		{
			get { return false; }
		}

		/// <summary>
		/// Constructor is used to add command to IDE and setup all necessary
		/// data members inside this class.
		/// </summary>
		/// <param name="conf">UTMConfiguration interface, which allows to change/save settings.</param>
		public AddTestSuiteCommand(LayoutManagerHolder holder, UTMConfiguration conf, ILicense lc, ToolBar bar)
		: base(conf, lc, bar)
		{
			m_layout_manager_holder = holder;
			// The command is registered in the IDE menus and also on the add-in's toolbar under
			// the qualified name "addInName.AddTestSuite".
			addToCommandBar(m_env.solutionExplorerProjectName, m_env.addInMenuName);
			toolBar.addCommand(m_env.addInName + "." + name, name, longDescription, iconId);
		}

		/// <summary>
		/// Disables menu item when any project is not selected.
		/// </summary>
		/// <returns>QueryStatus for IDE.</returns>
		protected override vsCommandStatus queryStatus()
		{
			Project pr = m_env.currentProject;
			// Every check must hold; if any fails, the command falls through to the ninched status
			// below.
			if (m_env.solutionOpened && m_conf.solutionConfiguration != null && m_conf.solutionConfiguration.isEnabled && pr != null)
				if (TestProjectHelper.hasTestProjects(pr) || TestProjectHelper.isTestProject(pr))
					if (!TestProjectHelper.isLegacyTestProject(pr) ) 
						return vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
			return vsCommandStatus.vsCommandStatusNinched;
		}

		/// <summary>
		/// UI handler.
		/// </summary>
		/// <returns>true</returns>
		protected override bool exec()
		{
			Tracer.debug("AddTestSuiteCommand.exec()");
			Project pr = m_env.currentProject;
			ArrayList project_names = new ArrayList();

			OutputWindowPane pane = VsUIHelper.windowPane(m_env.appObject, m_env.addInName);

			// I asked user to save all modified files before continue, then logic will work with files
			// on disk...
			m_env.saveModifiedFiles();

			string active_layout_name = m_conf.solutionConfiguration.layoutSection.activeLayout;

			// A test project is the only choice and its stored layout replaces the solution's
			// active one; otherwise each non-legacy test project tied to it is offered.
			if (TestProjectHelper.isTestProject(pr))
			{
				project_names.Add(pr.Name);
				active_layout_name = TestProjectHelper.getTestProjectLayout(pr);
			}
			else
			{
				ArrayList test_projects = TestProjectHelper.getTestProjects(m_env.currentSolution, pr);
				foreach (Project t in test_projects)
				{
					if (TestProjectHelper.isLegacyTestProject(t) )
						continue;
					project_names.Add(t.Name);
				}
			}

			AddTestSuiteDialog dlg = new AddTestSuiteDialog(m_conf, project_names, m_layout_manager_holder.manager.layouts);
			// Each OK re-validates the input; a failed check warns and re-shows the dialog,
			// success breaks out, and cancelling ends the loop.
			while (DialogResult.OK == dlg.ShowDialog() )
			{
				SuiteInformation si = dlg.suite;
				string layout_name = dlg.layoutName;
				string project_name = dlg.projectName;
				bool use_as_default = dlg.useAsDefault;
				Project test_suite_project = VsSolutionHelper.getProjectByName(m_env.currentSolution, project_name);

				if (TestProjectHelper.hasTestSuite(test_suite_project, si.name))
				{
					VsUIHelper.warning("Project " + project_name + " already has test suite with name " + si.name);
					continue;
				}

				Layout layout = m_layout_manager_holder.manager[layout_name];
				if ( layout == null)
				{
					VsUIHelper.warning("Failed to add test suite. Can not find layout \"" + layout_name + "\". The layout may have been renamed or delated.");
					continue;
				}

				// The default layout is stored before generation, so it stays set even if
				// generation then fails.
				if (use_as_default)
				{
					TestProjectHelper.setTestProjectLayout( test_suite_project, layout_name);
				}

				Producer producer = new Producer(layout);
				if (VsProjectHelper.isVBProject(test_suite_project))
					producer.setVbMarkers();
				// Generation works on files on disk in the project's folder, which is why modified
				// files were saved first.
				Producer.Result r = producer.addTestSuite(Path.GetDirectoryName(test_suite_project.FullName), VsProjectHelper.getAllProjectFiles(test_suite_project), project_name, si);
				ArrayList mess = r.userMessages;
				// Messages go to the output pane whether or not generation succeeded.
				foreach (string m in mess)
					pane.OutputString( m + System.Environment.NewLine);
				if (!r.status)
				{
					VsUIHelper.warning("Can not to add test suite. " + String.Join("\n", (string[]) mess.ToArray(typeof(string)) ) );
					continue;
				}

				IProjectBuilder project_builder =  BuilderFactory.createBuilder(m_env.appObject,  test_suite_project.Kind);
				// The result enumerates the file names the producer created, and each one is added
				// to the project.
				foreach (string n in r)
				{
					project_builder.addFile(test_suite_project, n);
				}
				TestProjectHelper.addTestSuite(test_suite_project, si.name);
				break;
			}
			dlg.Dispose();
			return true;
		}
	}
}
