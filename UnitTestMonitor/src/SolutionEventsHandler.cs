using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE;
using Dalvelix;
using Dalvelix.AnyUnit.CodeGenerator;
using Microsoft.VisualStudio.VCProjectEngine;

namespace UnitTestMonitor
{
	///
	/// Handles events related to the VS.Net solution.
	///
	public partial class SolutionEventsHandler : IDisposable
	{
		private StudioEnvironment m_env;
		private TypeMap m_addin_objects;
		private SolutionEvents m_solEvents;
		private CommandEvents m_saveAllEvents;

		///
		/// Called after the solution is closed.
		///	Performs the cleanup of test.exe files if in command line mode.
		///
		public void AfterClosing()
		{
			if (m_env.commandLineMode)
			{
				// Only command-line runs have temporary files to clean up. A file that cannot be
				// deleted is skipped so that the rest are still tried.
				ArrayList filesToDelete = CommandLineRunner.filesToDelete;
				foreach(string path in filesToDelete)
				{
					try
					{
						if (File.Exists(path))
						{
							File.Delete(path);
						}
					}
					catch
					{
						// continue silently on exceptions
						continue;
					}
				}
			}
		}

		///
		/// Called before the solution is closed.
		///
		public void BeforeClosing()
		{
			try
			{
				LayoutManagerHolder manholder = m_addin_objects[typeof(LayoutManagerHolder)] as LayoutManagerHolder;
				UTMConfiguration utmconf = m_addin_objects[typeof(UTMConfiguration)] as UTMConfiguration;
				TestRunner runner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				// Nothing is saved before tests are loaded, or when no runner exists.
				if (runner != null && runner.testSetCollection != null)
				{
					// Tests are saved before the runner is removed from the object map below;
					// after that they cannot be saved.
					runner.save();
				}

				m_env.solutionOpened = false;

				if (manholder != null)
				{
					// Rebuilds the manager with only the root directory and the local layouts, so
					// solution layout directories added in initSolution do not carry over to the
					// next solution.
					manholder.manager = new LayoutManager(manholder.manager.rootDir, utmconf.localLayouts);
				}

				// The runner is dropped from the map, so saveAllExec and the project handlers find
				// no runner until one is added again.
				m_addin_objects.remove(typeof(TestRunner));
				utmconf.solutionConfiguration = null;
			}
			catch (Exception e)
			{
				VsUIHelper.exception(e,"SolutionEventsHandler.BeforeClosing()");
			}
		}

		public void saveAllExec(string guid, int id, object customIn, object customOut, ref bool handled)
		{
			try
			{
				TestRunner runner = m_addin_objects[typeof(TestRunner)] as TestRunner;
				if (runner != null && runner.testSetCollection != null)
				{
					runner.save();
				}				
			}
			catch (Exception e)
			{
				VsUIHelper.exception(e, "SolutionEventsHandler.saveAllExec()");
			}
		}

		///
		/// Invoked after the solution is opened. 
		///	Loads all tests from configuration and generates main
		///	source and other files.
		///
		public void SolutionOpened()
		{
			Tracer.detail("SolutionEventsHandler.SolutionOpened");
			try
			{
				initSolution();
			}
			catch(Exception e)
			{
				VsUIHelper.exception(e,"SolutionEventsHandler.SolutionOpened");
			}
		}

		///
		/// Called after a new project is added to the solution.
		///	Checks for solution validity (props and configuration).
		///
		public void ProjectAdded(Project project)
		{
			try 
			{
				// Projects without an automation object, such as solution folders, are ignored.
				if (project == null || project.Object == null)
				{
					return;
				}

				UTMConfiguration utmconf= m_addin_objects[typeof(UTMConfiguration)] as UTMConfiguration;
				TestRunner runner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				// Validity and the cache are updated only while AnyUnit is enabled for this
				// solution.
				if (utmconf.solutionConfiguration != null &&
					utmconf.solutionConfiguration.isEnabled)
				{
					utmconf.checkSolutionValidity();
					TestProjectHelper.updateTestProjectsCache();

					if (TestProjectHelper.isTestProject(project))
					{
						m_env.status("Added test project: "+project.Name);
					}
					else if (TestProjectHelper.isEligible(project))
					{
						// First project with AnyUnit refs added...
						Tracer.debug("Enabling AnyUnit for project "+project.Name);
					}
				}
			}
			catch (Exception e)
			{
				VsUIHelper.exception(e,"SolutionEventsHandler.ProjectAdded");
			}
		}

		///
		/// Called after a project of the solution is removed.
		///	Reflects the change in the tests and solution config.
		///
		public void ProjectRemoved(Project project)
		{
			try 
			{
				UTMConfiguration utmconf= m_addin_objects[typeof(UTMConfiguration)] as UTMConfiguration;
				TestRunner runner = m_addin_objects[typeof(TestRunner)] as TestRunner;

				// The runner and configuration are looked up first, but nothing is touched for a
				// null project or one without an automation object.
				if (project == null || project.Object == null)
				{
					return;
				}

				if (TestProjectHelper.hasTestProjects(project))
				{
					utmconf.checkSolutionValidity();
					// prompt user, project has test projects
					MessageBoxButtons buttons = MessageBoxButtons.YesNo;
					DialogResult result = MessageBox.Show("Removed project '"+project.Name+"' hast test projects left. Remove them?", "Existing test projects found", buttons, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					if (result == DialogResult.Yes)
					{
						// Each test's occurrences are removed before its project, while the
						// project object and its name are still valid.
						ArrayList removedProjects = TestProjectHelper.getTestProjects(m_env.currentSolution, project);

						foreach (Project removeProject in removedProjects)
						{
							runner.removeAllTestOccurances(removeProject.Name);
							m_env.currentSolution.Remove(removeProject);
						}
					}
				}
				else if (TestProjectHelper.isTestProject(project))
				{
					ArrayList projectsUnderTest= TestProjectHelper.getProjectsUnderTest(project);
					
					// remove any cached TPUT entries for removed test project
					ArrayList testProjects = null;
					foreach (Project projectUnderTest in projectsUnderTest)
					{
						testProjects = TestProjectHelper.getTestProjects(projectUnderTest.DTE.Solution, projectUnderTest);
						// The cache entry is dropped only when the removed test project is the
						// only test project for that project under test.
						if (testProjects.Count == 1)
						{
							Project testProject = testProjects[0] as Project;
							if (testProject.UniqueName.Equals(project.UniqueName))
							{
								TestProjectHelper.removeTestProjectCacheEntry(projectUnderTest);
							}
						}
					}	

					// While an existing test project is being overwritten, its tests are kept
					// because its replacement uses the same name.
					if (!TestProjectHelper.overwritingExistingTestProject)
					{
						runner.removeAllTestOccurances(project.Name);
					}
				}
				m_env.status("cleanup complete for "+project.Name);

				if (utmconf.solutionConfiguration != null)
				{
					// Starts disabled and is turned back on only if another eligible project
					// remains; the removed project is skipped by name.
					utmconf.solutionConfiguration.isEnabled = false;
					foreach (Project projectInSolution in m_env.appObject.Solution)
					{
						if (project.Name != projectInSolution.Name &&
							TestProjectHelper.isEligible(projectInSolution))
						{
							utmconf.solutionConfiguration.isEnabled = true;
							break;
						}
					}

					// invalidate solution to prevent refresh dialog
					utmconf.isValidSolution = utmconf.solutionConfiguration.isEnabled;
					TestProjectHelper.updateTestProjectsCache();
				}
					
				Tracer.debug(!utmconf.isValidSolution, "No valid projects left in solution, disabling AnyUnit.");
			}
			catch (Exception e)
			{
				VsUIHelper.exception(e,"SolutionEventsHandler.ProjectRemoved()");
			}
		}

		///
		/// Called after a project of the solution is renamed.
		///	Reflects the change in the tests and solution config.
		///
		public void ProjectRenamed(Project project, string oldFullName)
		{
			try
			{
				if (project.Object == null)
				{
					return;
				}

				UTMConfiguration utmconf = m_addin_objects[typeof(UTMConfiguration)] as UTMConfiguration;

				// check if this project was tested
				// get paths
				string targetPath = project.UniqueName.Substring(0, project.UniqueName.LastIndexOf('\\')+1);
				int indexfilename = oldFullName.LastIndexOf('/')+1;
				// Puts the old file name on the new project's directory with its backslash (none
				// beside the solution), so oldPath is the project's previous unique name.
				string targetFile = oldFullName.Substring(indexfilename, oldFullName.Length - indexfilename);
				string oldPath =  targetPath + targetFile;

				Tracer.debug("Project renamed: "+project.UniqueName+" <- "+oldPath);

				// reset all test projects pointing to the old renamed project
				TestProjectHelper.updateTestProjectsCache();
				ArrayList testProjects = TestProjectHelper.getTestProjects(project, oldPath);
				if (testProjects.Count != 0)
				{
					Tracer.debug("Resetting test projects for renamed project: "+oldPath+"...");
					
					foreach (Project testProject in testProjects)
					{
						TestProjectHelper.renameProjectUnderTest(testProject, oldPath, project.UniqueName);
					}
				}				
			}
			catch (Exception e)
			{
				VsUIHelper.exception(e,"SolutionEventsHandler.ProjectRenamed()");
			}
		}

		///
		/// Invoked after a query for closing solution.
		///
		public void QueryCloseSolution(ref bool cancel)
		{
		}

		///
		/// Called after solution is renamed.
		///	UNUSED.
		///
		public void SolutionRenamed(string oldName)
		{
		}

		///
		/// This method loads the content of a solution.
		///	Reads all UnitTestMonitor xml files to populate test cases
		///	in the solution tree and generates the files. This method
		///	should be called upon open / creation of new solution.
		///
		private void initSolution()
		{
			UTMConfiguration utmconf = m_addin_objects[typeof(UTMConfiguration)] as UTMConfiguration;
			LayoutManagerHolder manholder = m_addin_objects[typeof(LayoutManagerHolder)] as LayoutManagerHolder;
			TestRunner runner = m_addin_objects[typeof(TestRunner)] as TestRunner;

			Solution vssol = m_env.currentSolution;
			m_env.solutionOpened = true;
			m_env.currentProject = null;
			
			// Settings are loaded only for a solution without unsaved changes; for a new, dirty
			// solution nothing is loaded.
			if (!vssol.IsDirty)
			{
				utmconf.loadSolutionConfiguration(vssol);
				string[] solLayoutDirs = utmconf.solutionConfiguration.layoutSection.layoutDirs;
				foreach (string dir in solLayoutDirs)
				{
					// Empty entries in the layout list are ignored. Non-empty ones are resolved
					// against the solution's directory.
					if (dir.Length > 0)
					{
						manholder.manager.addSolutionDir(dir,Path.GetDirectoryName(vssol.FullName));
					}
				}

				if (utmconf.checkSolutionValidity())
				{		
					TestProjectHelper.updateTestProjectsCache();
					if (utmconf.solutionConfiguration.isEnabled)
					{
						Tracer.debug("AnyUnit is enabled.");
					}
				}
				else
				{
					Tracer.debug("No supported projects found, AnyUnit disabled.");
					// Disables AnyUnit when no supported project is found, but tests are still
					// loaded below.
					utmconf.solutionConfiguration.isEnabled = false;
				}

				if (runner != null)
				{
					runner.loadTestsFromSolutionConfiguration();
				}
			}
		}
	}
}
