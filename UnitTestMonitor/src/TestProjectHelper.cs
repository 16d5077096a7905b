using System;
using System.Collections.Generic;
using System.Collections;
using EnvDTE;
using Dalvelix;

namespace UnitTestMonitor
{
    /// <summary>
    /// helper class for unit test project related handling.
    /// </summary>
    public class TestProjectHelper
    {
        /// <summary>
        /// cache table for fast test project obtaining.
        /// </summary>
        static Hashtable m_testProjectsCache = new Hashtable();
        /// <summary>
        /// indicates cache needs update or not
        /// </summary>
        static bool m_needUpdateTestProjectCache = true;

        /// <summary>
        /// indicates if adding a project as test project overwritting existing 
        /// projects under test (or currently existing test projects)
        /// </summary>
        static public bool overwritingExistingTestProject
        {
            get
            {
                return m_overwritingExistingTestProject;
            }
            set
            {
                m_overwritingExistingTestProject = value;
            }
        }

        static bool m_overwritingExistingTestProject = false;
        static bool m_keepSettingsInFile = false;
        static public bool keepInFiles
        {
            get
            {
                return m_keepSettingsInFile;
            }
            set
            {
                m_keepSettingsInFile = value;
            }
        }

        #region project settings relevant constants



        /// <summary>
        /// storing test project layout for globals
        /// </summary>
        public const string TEST_PROJECT_GLOBALS_LAYOUT = "utm.layout";

        /// <summary>
        /// indicates legacy test project setting for test project layout.
        /// we do not create project with this layout anymore.
        /// </summary>
        public const string LEGACY_TEST_PROJECT_LAYOUT = "-= Legacy Unit Test Project =-";

        /// <summary>
        /// indicates the project under test for the test project
        /// </summary>
        public const string TEST_PROJECT_GLOBALS_REFERENCE = "utm.projectUnderTest";

        /// <summary>
        /// indicates the test suites in the test project
        /// </summary>
        public const string TEST_PROJECT_GLOBALS_SUITE = "utm.suite";

        /// <summary>
        /// indicates the runner name of the test project
        /// </summary>
        public const string TEST_RUNNER_NAME = "utm.runnername";

        /// <summary>
        /// runner name used when the test project specifies none
        /// </summary>
        public const string GENERIC_RUNNER_NAME = "generic";
        #endregion
        /// <summary>
        /// tentative to replace the project settings implementation
        /// </summary>
        /// <param name="prj"></param>
        /// <returns></returns>
        static IProjectSettings projectSettings(EnvDTE.Project prj)
        {
            // The storage is chosen on every call, so flipping keepInFiles switches where later
            // reads and writes go, and settings written under the other mode are not seen.
            if (keepInFiles)
            {
                return new FileProjectSettings(prj);
            }
            return new GlobalsProjectSettings(prj);
        }

        /// <summary>
        /// the default test suite is the first suite of the test project
        /// </summary>
        /// <param name="prj"></param>
        /// <returns></returns>
        static public string getDefaultTestSuite(EnvDTE.Project prj)
        {
            string[] suites = getTestSuites(prj);
            // A project with no suite setting returns null here; an empty setting would split into
            // one empty string and return that instead.
            if (suites == null || suites.Length == 0)
            {
                return null;
            }
            // return the first suite by default
            return suites[0];
        }

        static public string[] getTestSuites(EnvDTE.Project prj)
        {
            IProjectSettings projsettings = projectSettings(prj);
            // Suites are stored as one ';' separated string, e.g. "a;b" gives two suites and "a"
            // gives one.
            string suites = projsettings.getVar(TEST_PROJECT_GLOBALS_SUITE);
            if (suites != null)
            {
                return suites.Split(new char[] { ';' });
            }
            return null;
        }

        static public void addTestSuite(EnvDTE.Project prj, string testSuiteName)
        {
            IProjectSettings projsettings = projectSettings(prj);
            string suites = projsettings.getVar(TEST_PROJECT_GLOBALS_SUITE);
            // An empty or missing setting takes the name alone, so the stored string never starts
            // with ';'; a duplicate name is appended again without a check.
            if (suites == null || suites.Length == 0)
            {
                suites = "";
            }
            else
            {
                suites += ";";
            }
            projsettings.setVar(TEST_PROJECT_GLOBALS_SUITE, suites + testSuiteName);
        }

        static public bool hasTestSuite(EnvDTE.Project prj, string testSuiteName)
        {
            string[] testSuites = getTestSuites(prj);
            if (testSuites != null && Array.IndexOf(testSuites, testSuiteName) != -1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// get all the test projects in the solution.
        /// </summary>
        /// <param name="sol"></param>
        /// <returns></returns>
        static public ArrayList getAllTestProjects(EnvDTE.Solution sol)
        {
            if (sol == null)
            {
                return null;
            }
            ArrayList allProjects = new ArrayList();
            foreach (EnvDTE.Project project in sol)
            {
                // Projects whose Object is null are skipped here and in the other solution walks,
                // so they count as neither test nor non-test projects.
                if (project.Object != null && isTestProject(project))
                {
                    allProjects.Add(project);
                }
            }
            return allProjects;
        }

        /// <summary>
        /// get all the non test projects in the solution.
        /// </summary>
        /// <param name="sol"></param>
        /// <returns></returns>
        static public ArrayList getAllNonTestProjects(EnvDTE.Solution sol)
        {
            if (sol == null)
            {
                return null;
            }
            ArrayList allProjects = new ArrayList();
            foreach (EnvDTE.Project project in sol)
            {
                if (project.Object != null && !isTestProject(project))
                {
                    allProjects.Add(project);
                }
            }
            return allProjects;
        }

        #region methods related to obtaining test projects associated with a project

        /// <summary>
        /// helper method to determine if a project is a test project.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        static public bool isTestProject(EnvDTE.Project project)
        {
            if (project == null || project.Object == null)
            {
                return false;
            }
            IProjectSettings projsettings = projectSettings(project);
            string layout = projsettings.getVar(TestProjectHelper.TEST_PROJECT_GLOBALS_LAYOUT);
            // Any non-empty layout marks a test project, including the legacy layout value.
            return (layout != null && layout.Length > 0);
        }

        /// <summary>
        /// get the runner name of the test project
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        static public string getTestRunnerName(EnvDTE.Project project)
        {
            IProjectSettings projsettings = projectSettings(project);
            string name = projsettings.getVar(TestProjectHelper.TEST_RUNNER_NAME);
            // if not specified, use generic
            if (name == null)
            {
                return GENERIC_RUNNER_NAME;
            }
            return name;
        }

        static public void setTestRunnerName(EnvDTE.Project project, string runnerName)
        {
            IProjectSettings projsettings = projectSettings(project);
            projsettings.setVar(TestProjectHelper.TEST_RUNNER_NAME, runnerName);
        }

        /// <summary>
        /// helper method to determine if a project is a test project with legacy test project setting.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        static public bool isLegacyTestProject(EnvDTE.Project project)
        {
            IProjectSettings projsettings = projectSettings(project);
            string layout = projsettings.getVar(TestProjectHelper.TEST_PROJECT_GLOBALS_LAYOUT);
            return TestProjectHelper.LEGACY_TEST_PROJECT_LAYOUT == layout;
        }

        /// <summary>
        /// helper method to evaluate all the test projects associated with a project
        /// all the associated test projects are checked, whether their reference project is the given project.
        /// </summary>
        /// <param name="sol"></param>
        /// <param name="uniqueProjectName"></param>
        /// <returns></returns>
        static public ArrayList getTestProjects(EnvDTE.Solution sol, string uniqueProjectName)
        {
            if (sol == null)
            {
                return null;
            }
            ArrayList testProjects = new ArrayList();
            // The named project must be a C++, C# or VB project; otherwise the list is empty
            // without looking at any test project.
            if (isEligible(VsSolutionHelper.getProjectByUniqueName(sol, uniqueProjectName)))
            {
                foreach (EnvDTE.Project prj in sol)
                {
                    if (prj != null && prj.Object != null)
                    {
                        try
                        {
                            IProjectSettings projsettings = projectSettings(prj);
                            // A test project may reference several projects under test, e.g.
                            // "A.csproj;B.csproj"; it is added once on the first exact match.
                            if (projsettings.hasVar(TEST_PROJECT_GLOBALS_REFERENCE))
                            {
                                string reference = projsettings.getVar(TEST_PROJECT_GLOBALS_REFERENCE);
                                string[] refContent = reference.Split(new char[] { ';' });
                                foreach (string referenceProjectUniqueName in refContent)
                                {
                                    if (uniqueProjectName == referenceProjectUniqueName)
                                    {
                                        testProjects.Add(prj);
                                        break;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return testProjects;
        }
        /// <summary>
        /// helper method to evaluate all the test projects associated with a project
        /// all the associated test projects are checked, whether their reference project is the given project.
        /// </summary>
        /// <param name="sol"></param>
        /// <param name="origProject"></param>
        /// <returns></returns>
        static public ArrayList getTestProjects(EnvDTE.Solution sol, EnvDTE.Project origProject)
        {
            // A null project gives null, while a project with no test projects gives an empty
            // list.
            if (origProject == null)
            {
                return null;
            }
            return getTestProjects(sol, origProject.UniqueName);
        }

        /// <summary>
        /// update caculation for test projects
        /// note: this can be important to evaluate the test projects in the solution, whose caculation
        /// could be expensive (project settings enumeration etc) and lost people's interest.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        static public ArrayList getTestProjects(EnvDTE.Project project, string oldUniqueProjectName)
        {
            ArrayList testProjects = new ArrayList();
            foreach (EnvDTE.Project prj in project.DTE.Solution)
            {
                if (prj != null && prj.Object != null)
                {
                    try
                    {
                        IProjectSettings projsettings = projectSettings(prj);
                        if (projsettings.hasVar(TEST_PROJECT_GLOBALS_REFERENCE))
                        {
                            string reference = projsettings.getVar(TEST_PROJECT_GLOBALS_REFERENCE);
                            string[] refContent = reference.Split(new char[] { ';' });
                            foreach (string referenceProjectUniqueName in refContent)
                            {
                                if (oldUniqueProjectName == referenceProjectUniqueName)
                                {
                                    testProjects.Add(prj);
                                    break;
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            return testProjects;
        }
        #endregion
        #region methods related to man handling of test projects
        /// <summary>
        /// set old test projects as test projects.
        /// </summary>
        static public void markAsTestProject(EnvDTE.Project testProject)
        {
            IProjectSettings projsettings = projectSettings(testProject);
            projsettings.setVar(TEST_PROJECT_GLOBALS_LAYOUT, TestProjectHelper.LEGACY_TEST_PROJECT_LAYOUT);
        }
        /// <summary>
        /// restore old test projects that has been set test projects.
        /// </summary>
        static public void unmarkAsTestProject(EnvDTE.Project testProject)
        {
            IProjectSettings projsettings = projectSettings(testProject);
            projsettings.removeVar(TEST_PROJECT_GLOBALS_LAYOUT);
        }
        #endregion
        #region methods related to projects under test for test projects
        /// <summary>
        /// get the list of projects that are under test by this test project.
        /// </summary>
        /// <param name="testProject"></param>
        /// <returns></returns>
        static public ArrayList getProjectsUnderTest(EnvDTE.Project testProject)
        {
            ArrayList projects = new ArrayList();
            try
            {
                IProjectSettings projsettings = projectSettings(testProject);
                EnvDTE.Solution sol = testProject.DTE.Solution;
                string reference = projsettings.getVar(TEST_PROJECT_GLOBALS_REFERENCE);
                // A missing reference setting throws here and is caught below, so the result is an
                // empty list.
                string[] refContent = reference.Split(new char[] { ';' });
                foreach (EnvDTE.Project prj in sol)
                {
                    // Only non-test projects are matched, so a test project listed as a reference
                    // is never returned.
                    if (prj.Object != null && !TestProjectHelper.isTestProject(prj))
                    {
                        foreach (string referenceProjectUniqueName in refContent)
                        {
                            if (prj.UniqueName == referenceProjectUniqueName)
                            {
                                projects.Add(prj);
                                break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return projects;
        }
        /// <summary>
        /// set a list of projects as the projects that are under test by a test project.
        /// </summary>
        /// <param name="testProject"></param>
        /// <param name="projects"></param>
        static public void setProjectsUnderTest(EnvDTE.Project testProject, ArrayList projects)
        {
            IProjectSettings projsettings = projectSettings(testProject);
            // Build dependencies are cleared first so they end up matching exactly the new list,
            // and the reference setting is removed when the list is empty.
            testProject.DTE.Solution.SolutionBuild.BuildDependencies.Item(testProject.UniqueName).RemoveAllProjects();
            if (projects != null && projects.Count > 0)
            {
                ArrayList uniqueNames = new ArrayList();
                foreach (EnvDTE.Project oneProject in projects)
                {
                    uniqueNames.Add(oneProject.UniqueName);
                    testProject.DTE.Solution.SolutionBuild.BuildDependencies.Item(testProject.UniqueName).AddProject(oneProject.UniqueName);
                }
                string reference = String.Join(";", (string[])uniqueNames.ToArray(typeof(string)));
                projsettings.setVar(TEST_PROJECT_GLOBALS_REFERENCE, reference);
            }
            else
            {
                projsettings.removeVar(TEST_PROJECT_GLOBALS_REFERENCE);
            }
            // Only marks the cache stale; it is rebuilt on the next hasTestProjects call that
            // takes a project.
            updateTestProjectsCache();
        }

        /// <summary>
        /// tool method to rename the reference under a test project.
        /// </summary>
        /// <param name="testProj"></param>
        /// <param name="oldUniqueName"></param>
        /// <param name="newUniqueName"></param>
        static public void renameProjectUnderTest(EnvDTE.Project testProj, string oldUniqueName, string newUniqueName)
        {
            IProjectSettings projsettings = projectSettings(testProj);
            string reference = projsettings.getVar(TEST_PROJECT_GLOBALS_REFERENCE);
            // Only entries of the ';' list equal to the old name are changed; a missing setting
            // throws here.
            string[] refContent = reference.Split(new char[] { ';' });
            for (int i = 0; i < refContent.Length; i++)
            {
                if (refContent[i] == oldUniqueName)
                {
                    refContent[i] = newUniqueName;
                }
            }
            reference = String.Join(";", refContent);
            projsettings.setVar(TEST_PROJECT_GLOBALS_REFERENCE, reference);
            // The project is saved so the changed reference persists.
            testProj.Save(testProj.FileName);
        }

        /// <summary>
        /// helper method to determine if a project can be the project under test.
        /// we eligible project as gthe project that has source code language.
        /// </summary>
        /// <param name="prj"></param>
        /// <returns></returns>
        static public bool isEligible(EnvDTE.Project prj)
        {
            return (VsProjectHelper.isCppProject(prj) ||
                VsProjectHelper.isCSharpProject(prj) || VsProjectHelper.isVBProject(prj));
        }
        #endregion
        #region methods related to linking test project with projects under test
        /// <summary>
        /// create a test project related to a project
        /// </summary>
        /// <param name="testProject"></param>
        /// <param name="project"></param>
        static public void linkTestProject(EnvDTE.Project testProject, EnvDTE.Project project, string layout, string[] suiteNames)
        {
            // suiteNames must not be null; an empty array stores an empty suite string.
            string suites = String.Join(";", suiteNames);
            IProjectSettings projsettings = projectSettings(testProject);
            projsettings.setVar(TestProjectHelper.TEST_PROJECT_GLOBALS_REFERENCE, project.UniqueName);
            projsettings.setVar(TEST_PROJECT_GLOBALS_LAYOUT, layout);
            projsettings.setVar(TEST_PROJECT_GLOBALS_SUITE, suites);
        }

        static public string getTestProjectLayout(EnvDTE.Project testProject)
        {
            IProjectSettings projsettings = projectSettings(testProject);
            return projsettings.getVar(TEST_PROJECT_GLOBALS_LAYOUT);
        }

        static public void setTestProjectLayout(EnvDTE.Project testProject, string layoutName)
        {
            IProjectSettings projsettings = projectSettings(testProject);
            projsettings.setVar(TEST_PROJECT_GLOBALS_LAYOUT, layoutName);
        }
        #endregion
        #region methods related to handling test project caching
        /// <summary>
        /// set the update need flag, to indicate the cache need update.
        /// </summary>
        static public void updateTestProjectsCache()
        {
            m_needUpdateTestProjectCache = true;
        }

        /// <summary>
        /// check if a project has test projects
        /// </summary>
        /// <param name="origProject"></param>
        /// <returns></returns>
        static public bool hasTestProjects(EnvDTE.Project origProject)
        {
            // Any failure, including a null project, yields false.
            bool hasProject = false;
            try
            {
                if (m_needUpdateTestProjectCache)
                {
                    // The rebuild starts from an empty table, so names no longer referenced are
                    // dropped.
                    _updateTestProjectsCache(origProject.DTE.Solution);
                }
                hasProject = m_testProjectsCache.ContainsKey(origProject.UniqueName);
            }
            catch (System.Exception)
            {
            }
            return hasProject;
        }

        /// <summary>
        /// This overload reads the cache as it is and never rebuilds it, even when it is marked
        /// stale.
        /// </summary>
        static public bool hasTestProjects(string uniqueProjectName)
        {
            return m_testProjectsCache.ContainsKey(uniqueProjectName);
        }
        /// <summary>
        /// remove the cache entry
        /// </summary>
        /// <param name="proj"></param>
        static public void removeTestProjectCacheEntry(EnvDTE.Project proj)
        {
            m_testProjectsCache.Remove(proj.UniqueName);
        }

        /// <summary>
        /// update the cached table.
        /// </summary>
        /// <param name="sol"></param>
        static void _updateTestProjectsCache(EnvDTE.Solution sol)
        {
            string reference = null;
            m_testProjectsCache.Clear();
            foreach (EnvDTE.Project prj in sol)
            {
                if (prj.Object != null)
                {
                    try
                    {
                        IProjectSettings projsettings = projectSettings(prj);
                        if (projsettings.hasVar(TEST_PROJECT_GLOBALS_REFERENCE))
                        {
                            reference = projsettings.getVar(TEST_PROJECT_GLOBALS_REFERENCE);
                            foreach (string referenceProjectUniqueName in reference.Split(new char[] { ';' }))
                            {
                                // The value is unused; only the presence of a referenced unique
                                // name as a key matters.
                                m_testProjectsCache[referenceProjectUniqueName] = true;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            m_needUpdateTestProjectCache = false;
        }
        #endregion
    }
}
