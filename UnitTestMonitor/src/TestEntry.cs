/*
 * Holds one test's set name and test name, both fixed at construction, together with a run result
 * string that callers can set or replace at any time.
 */
namespace UnitTestMonitor
{
    internal class TestEntry
    {
        string m_tSetName;
        string m_testName;
        public TestEntry(string tSetName, string testName)
        {
            m_tSetName = tSetName;
            m_testName = testName;
        }
        public string testSetName
        {
            get
            {
                return m_tSetName;
            }
        }
        public string testName
        {
            get
            {
                return m_testName;
            }
        }
        /// <summary>
        /// Stays null until a caller sets a result.
        /// </summary>
        string m_runResult = null;
        public string runResult
        {
            get
            {
                return m_runResult;
            }
            set
            {
                m_runResult = value;
            }
        }
    }
}
