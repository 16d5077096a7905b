/*
 * Gathers the test projects to run and passes them to the add-in's TestRunner. Each project given
 * to a constructor goes through addProject, which sorts test projects from the projects they test.
 * The gathered list can be enumerated, and run hands it to the runner looked up in the add-in type
 * map.
 */
using System.Collections.Generic;
using System.Collections;
using EnvDTE;
using Dalvelix;

namespace UnitTestMonitor
{
    public class TestProjectRunner : IEnumerable
    {
        UTMConfiguration m_conf = null;
        ArrayList m_projects = new ArrayList();
        TypeMap m_addinObjects = null;
        public TestProjectRunner(UTMConfiguration conf, TypeMap addinObjects, ArrayList projects)
        {
            m_conf = conf;
            m_addinObjects = addinObjects;
            foreach (EnvDTE.Project project in projects)
            {
                addProject(project);
            }
        }

        public TestProjectRunner(UTMConfiguration conf, EnvDTE.Project project)
        {
            m_conf = conf;
            addProject(project);
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return m_projects.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// A test project is added as is. Any other project is replaced by the test projects whose
        /// stored under-test list names its unique name, so a project with no test projects adds
        /// nothing.
        /// </summary>
        public void addProject(EnvDTE.Project project)
        {
            if (TestProjectHelper.isTestProject(project))
            {
                m_projects.Add(project);
            }
            else
            {
                ArrayList testprojs = TestProjectHelper.getTestProjects(m_conf.studioEnvironment.currentSolution, project);
                if (testprojs.Count > 0)
                {
                    m_projects.AddRange(testprojs);
                }
            }
        }

        /// <summary>
        /// Fetches the TestRunner registered in the add-in type map, passes it the gathered list,
        /// and returns that runner's result.
        /// </summary>
        public bool run()
        {
            TestRunner runner = m_addinObjects[typeof(TestRunner)] as TestRunner;
            return runner.runContextTests(m_projects);
        }
    }
}
