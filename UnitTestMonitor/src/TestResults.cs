/*
 * Models a test run as a tree. TestResults owns a root TestNode named after the project and keeps
 * the run's raw output and XML text beside it. Each node holds children, a source file and line, a
 * description and a pass flag. TestFailure and TestCaseNode are node kinds built through the base
 * constructors. Overall success is read from the root, whose status is folded over the whole tree.
 */
using System.Collections;

namespace UnitTestMonitor
{
    /// <summary>
    /// test node objects
    /// </summary>
    public class TestNode
    {
        #region members
        ArrayList m_children = new ArrayList();
        string m_name = null;
        string m_filename = null;
        string m_description = null;
        uint m_line_number = 0;
        /// <summary>
        /// This node's own pass flag, which counts only while the node has no children; it defaults
        /// to failing.
        /// </summary>
        bool m_status = false;
        /// <summary>
        /// Starts true for every node, and only the setter changes it; status does not read it.
        /// </summary>
        bool m_executed = true;
        #endregion
        #region constructors
        public TestNode(string nodeName)
        {
            m_name = nodeName;
        }

        public TestNode(string nodeName, bool testStatus) : this(nodeName)
        {
            m_status = testStatus;
        }
        /// <summary>
        /// Chains to the name constructor, then the status constructor, and only then sets the file
        /// and line.
        /// </summary>
        public TestNode(string nodeName, bool status, string fileName, uint ln) :
            this(nodeName, status)
        {
            m_filename = fileName;
            m_line_number = ln;
        }
        #endregion
        #region properties

        public void add(TestNode node)
        {
            m_children.Add(node);
        }

        public void clear()
        {
            m_children.Clear();
        }
        public int numberOfChildren
        {
            get
            {
                return m_children.Count;
            }
        }
        /// <summary>
        /// Returns the live list, so anything added through it changes the tree directly.
        /// </summary>
        public ArrayList children
        {
            get
            {
                return m_children;
            }
        }
        /// <summary>
        /// A leaf reports its own flag, while a parent is true only if every child's status is
        /// true, checked recursively. Once a node has children, the flag set on it is ignored.
        /// Example: a root with child A (true) and child B holding one failing leaf reads false,
        /// and an empty root returns its own flag.
        /// </summary>
        public bool status
        {
            set {
                m_status = value;
            }
            get
            {
                if (m_children.Count == 0)
                {
                    return m_status;
                }
                foreach (TestNode child in m_children)
                {
                    if (!child.status)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool executed
        {
            set
            {
                m_executed = value;
            }
            get
            {
                return m_executed;
            }
        }
        public string name
        {
            get
            {
                return m_name;
            }
        }

        public string filename
        {
            set
            {
                m_filename = value;
            }
            get
            {
                return m_filename;
            }
        }


        public uint lineNumber
        {
            set
            {
                m_line_number = value;
            }
            get
            {
                return m_line_number;
            }
        }

        public string description
        {
            set
            {
                m_description = value;
            }
            get
            {
                return m_description;
            }
        }
        #endregion
    }
    
    /// <summary>
    /// failure message node
    /// </summary>
    public class TestFailure : TestNode
    {
        /// <summary>
        /// Prefixes the message with "Failure:" and fixes the status to false, so as a childless
        /// leaf it turns every ancestor's status false.
        /// </summary>
        public TestFailure(string errorMessage) : base("Failure:" + errorMessage, false)
        {
        }
    }

    /// <summary>
    /// test case node.
    /// </summary>
    public class TestCaseNode : TestNode
    {
        public TestCaseNode(string nodeName) : base(nodeName)
        {
        }

    }
    public class TestResults
    {
        TestNode m_root;
        string m_output;
        string m_xml;


        public TestResults(string projectName)
        {
            m_root = new TestNode(projectName);
        }
        public TestNode root
        {
            get
            {
                return m_root;
            }
        }
        /// <summary>
        /// Worked out from the root tree on every read rather than stored.
        /// </summary>
        public bool status
        {
            get
            {
                return m_root.status;
            }
        }

        public string output
        {
            set
            {
                m_output = value;
            }
            get
            {
                return m_output;
            }
        }
        public string xml
        {
            set
            {
                m_xml = value;
            }
            get
            {
                return m_xml;
            }
        }
    }
}
