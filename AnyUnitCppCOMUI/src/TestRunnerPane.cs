/*
 * Builds a COM-visible WinForms control that shows test sets as root nodes of a checkbox tree,
 * their tests as children, and result nodes nested under tests by path. It can also show a context
 * results root, which is always kept last. The add-in drives the display through the
 * ITestRunnerPane methods, which find nodes by their Name key. Every click, check, selection, move
 * and menu choice becomes a call on each sink advised through the nested ConnectionPoint, which
 * callers reach through FindConnectionPoint. m_settingState stops the add-in's own updates from
 * coming back to it, and m_contextNode keeps the context root out of set counts and indexes. Sets
 * and tests must be added before results or result nodes are placed under them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AnyUnitCppCOMUI
{
    /// <summary>
    /// The Test Runner pane hosted in the add-in's tool window: a tree of test sets, tests and
    /// result nodes, Run, Stop and Options buttons, progress and status text. Every user action
    /// goes to every advised _ITestRunnerPaneEvents sink; the add-in answers by calling back
    /// through ITestRunnerPane.
    /// </summary>
    [ProgId("AnyUnitCOMUI.TestRunnerPane")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class TestRunnerPane : UserControl, ITestRunnerPane, UCOMIConnectionPointContainer
    {
        /// <summary>
        /// The context root gets this text but no Name key, so a lookup of root nodes by a set name
        /// never finds it.
        /// </summary>
        private const string CONTEXT_TEST_SET = "Context Test Results";

        #region Controls
        private Button m_runButton;
        private Button m_stopButton;
        private Button m_optionsButton;
        private ProgressBar m_progressBar;
        private Label m_statusLabel;
        private TreeView m_tree;
        private ContextMenuStrip m_menu;
        private ToolStripMenuItem m_addTestSetItem;
        private ToolStripMenuItem m_addTestItem;
        private ToolStripMenuItem m_renameItem;
        private ToolStripMenuItem m_removeItem;
        private ToolStripMenuItem m_runItem;
        private ToolStripMenuItem m_showItem;
        private ToolStripMenuItem m_moveUpItem;
        private ToolStripMenuItem m_moveDownItem;
        private ToolStripMenuItem m_moveToItem;
        #endregion

        /// <summary>
        /// The only connection point: fire reads its sinks, and FindConnectionPoint hands it out.
        /// </summary>
        private ConnectionPoint m_connectionPoint;
        /// <summary>
        /// Root of the immediate (context) results, always the last root node; null while there
        /// are none. Test set nodes are the root nodes before it.
        /// </summary>
        private TreeNode m_contextNode;
        /// <summary>
        /// True while the add-in sets a box, so the change is not raised back to it.
        /// </summary>
        private bool m_settingState;

        /// <summary>
        /// The pane starts with no sinks and with all three buttons disabled until the add-in
        /// enables them.
        /// </summary>
        public TestRunnerPane()
        {
            m_connectionPoint = new ConnectionPoint(this);
            InitializeComponent();
        }

        /// <summary>
        /// The handlers capture m_tree but read it only when clicked, so the tree can be created
        /// after the menu. menu_Opening refits the context menu before each showing.
        /// </summary>
        private void InitializeComponent()
        {
            m_runButton = newButton("Run", delegate { fire(s => s.OnRun()); });
            m_stopButton = newButton("Stop", delegate { fire(s => s.OnStop()); });
            m_optionsButton = newButton("Options", delegate { fire(s => s.OnOptions()); });
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Top;
            buttons.AutoSize = true;
            buttons.Controls.AddRange(new Control[] { m_runButton, m_stopButton, m_optionsButton });

            m_progressBar = new ProgressBar();
            m_progressBar.Dock = DockStyle.Top;
            m_progressBar.ForeColor = Color.Green;

            m_statusLabel = new Label();
            m_statusLabel.Dock = DockStyle.Bottom;

            m_addTestSetItem = newItem("Add Test Set", delegate { fire(s => s.OnAddTestSet()); });
            m_addTestItem = newItem("Add Test", delegate { fire(s => s.OnAddTest(setNode(m_tree.SelectedNode).Name)); });
            m_renameItem = newItem("Rename", new EventHandler(rename_Click));
            m_removeItem = newItem("Remove", new EventHandler(remove_Click));
            m_runItem = newItem("Run", new EventHandler(run_Click));
            m_showItem = newItem("Show", delegate { showNode(m_tree.SelectedNode); });
            m_moveUpItem = newItem("Move Up", delegate { moveSelected(-1); });
            m_moveDownItem = newItem("Move Down", delegate { moveSelected(1); });
            m_moveToItem = new ToolStripMenuItem("Move To Test Set");
            m_menu = new ContextMenuStrip();
            m_menu.Items.AddRange(new ToolStripItem[] { m_addTestSetItem, m_addTestItem, m_renameItem, m_removeItem,
                m_runItem, m_showItem, m_moveUpItem, m_moveDownItem, m_moveToItem });
            m_menu.Opening += new System.ComponentModel.CancelEventHandler(menu_Opening);

            m_tree = new TreeView();
            m_tree.Dock = DockStyle.Fill;
            m_tree.CheckBoxes = true;
            m_tree.HideSelection = false;
            m_tree.ShowNodeToolTips = true;
            m_tree.ContextMenuStrip = m_menu;
            m_tree.BeforeCheck += new TreeViewCancelEventHandler(tree_BeforeCheck);
            m_tree.AfterCheck += new TreeViewEventHandler(tree_AfterCheck);
            m_tree.AfterSelect += new TreeViewEventHandler(tree_AfterSelect);
            m_tree.NodeMouseClick += delegate(object sender, TreeNodeMouseClickEventArgs e)
            {
                // A right click selects the node the context menu will act on.
                if (e.Button == MouseButtons.Right)
                    m_tree.SelectedNode = e.Node;
            };
            m_tree.NodeMouseDoubleClick += delegate(object sender, TreeNodeMouseClickEventArgs e) { showNode(e.Node); };

            // The fill control is added first, so it takes what the docked bars leave.
            Controls.Add(m_tree);
            Controls.Add(m_progressBar);
            Controls.Add(buttons);
            Controls.Add(m_statusLabel);
            Name = "TestRunnerPane";
            RunAvailable = false;
            StopAvailable = false;
            OptionsAvailable = false;
        }

        private static Button newButton(string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Also used for the Move To entries, whose text moveTo_Click reads back as the target set
        /// name.
        /// </summary>
        private static ToolStripMenuItem newItem(string text, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.Click += click;
            return item;
        }

        #region ITestRunnerPane Members

        /// <summary>
        /// Empties the tree, including the context root, and forgets that root so setCount and
        /// AddImmediateTestResult start afresh; buttons, progress and status are left as they are.
        /// </summary>
        public void Init()
        {
            m_tree.Nodes.Clear();
            m_contextNode = null;
        }

        /// <summary>
        /// Same as Init, and also resets the progress bar to zero and blanks the status text.
        /// </summary>
        public void Clear()
        {
            Init();
            m_progressBar.Value = 0;
            m_statusLabel.Text = "";
        }

        /// <summary>
        /// Inserts at setCount() rather than appending, so the context root stays last; with sets A
        /// and B and a context root, setCount() is 2, the new set goes to index 2 and the root
        /// moves to 3.
        /// </summary>
        public void AddTestSet(string name, string description, bool enabled)
        {
            m_tree.Nodes.Insert(setCount(), newNode(name, description, enabled));
        }

        /// <summary>
        /// The set must already have been added with AddTestSet, because it is looked up by its
        /// Name key.
        /// </summary>
        public void AddTest(string testSetName, string testName, string description, bool enabled)
        {
            m_tree.Nodes[testSetName].Nodes.Add(newNode(testName, description, enabled));
        }

        /// <summary>
        /// Changes both the Name key used by later lookups and the shown Text; later calls must use
        /// newName.
        /// </summary>
        public void RenameTestSet(string oldName, string newName)
        {
            TreeNode node = m_tree.Nodes[oldName];
            node.Name = newName;
            node.Text = newName;
        }

        /// <summary>
        /// Removes the set with all its tests and result nodes; an unknown name removes nothing.
        /// </summary>
        public void RemoveTestSet(string name)
        {
            m_tree.Nodes.RemoveByKey(name);
        }

        public void RemoveTest(string testSetName, string testName)
        {
            m_tree.Nodes[testSetName].Nodes.RemoveByKey(testName);
        }

        /// <summary>
        /// The flag is raised around the change so tree_AfterCheck does not send the add-in's own
        /// update back to it as OnTestSetStatusChanged.
        /// </summary>
        public void set_TestSetState(string testSetName, bool enabled)
        {
            m_settingState = true;
            m_tree.Nodes[testSetName].Checked = enabled;
            m_settingState = false;
        }

        /// <summary>
        /// Only TestResult.Success gives green; every other result colours the set red.
        /// </summary>
        public void set_TestSetResult(string testSetName, TestResult result)
        {
            m_tree.Nodes[testSetName].ForeColor = resultColor(result == TestResult.Success);
        }

        public void set_TestResult(string testSetName, string testName, TestResult result)
        {
            m_tree.Nodes[testSetName].Nodes[testName].ForeColor = resultColor(result == TestResult.Success);
        }

        public bool RunAvailable
        {
            set { m_runButton.Enabled = value; }
        }

        public bool StopAvailable
        {
            set { m_stopButton.Enabled = value; }
        }

        public bool OptionsAvailable
        {
            set { m_optionsButton.Enabled = value; }
        }

        /// <summary>
        /// Passed straight to the progress bar, whose default range is 0 to 100; the bar rejects
        /// values outside that range.
        /// </summary>
        public int ProgressPercentage
        {
            get { return m_progressBar.Value; }
            set { m_progressBar.Value = value; }
        }

        public bool ProgressSuccessful
        {
            set { m_progressBar.ForeColor = resultColor(value); }
        }

        public string StatusText
        {
            set { m_statusLabel.Text = value; }
        }

        /// <summary>
        /// Takes the result colour off every set and test and drops their result nodes.
        /// </summary>
        public void ResetResults()
        {
            // Only the first setCount() roots are visited, so the context root and its results
            // stay; RemoveImmediateResults clears those.
            for (int i = 0; i < setCount(); i++)
            {
                // Color.Empty brings back the tree's default text colour.
                m_tree.Nodes[i].ForeColor = Color.Empty;
                foreach (TreeNode test in m_tree.Nodes[i].Nodes)
                {
                    test.ForeColor = Color.Empty;
                    // Drops the result nodes under each test but keeps the test node itself.
                    test.Nodes.Clear();
                }
            }
        }

        /// <summary>
        /// Leaves the tree unchanged when there is no context root. Resetting the field makes the
        /// next AddImmediateTestResult build a new root, and makes setCount count every root as a
        /// set again.
        /// </summary>
        public void RemoveImmediateResults()
        {
            if (m_contextNode != null)
                m_contextNode.Remove();
            m_contextNode = null;
        }

        /// <summary>
        /// addResultNode always adds and never replaces, so without this a rerun's AddNode calls
        /// would put new nodes beside the old ones.
        /// </summary>
        public void ClearNodeTree(string testSetName, string testName)
        {
            m_tree.Nodes[testSetName].Nodes[testName].Nodes.Clear();
        }

        /// <summary>
        /// The context root and the named context test must already exist, that is,
        /// AddImmediateTestResult must have run for testName.
        /// </summary>
        public void ClearImmediateNodeTree(string testName)
        {
            m_contextNode.Nodes[testName].Nodes.Clear();
        }

        /// <summary>
        /// Nodes.Add creates the context root on first use and places it after every set, so it
        /// stays last. A repeated testName updates the same node instead of adding a second one.
        /// The TestResult is stored in Tag, and showNode casts it back.
        /// </summary>
        public void AddImmediateTestResult(string testName, TestResult result, string message)
        {
            if (m_contextNode == null)
            {
                m_contextNode = new TreeNode(CONTEXT_TEST_SET);
                m_tree.Nodes.Add(m_contextNode);
            }
            TreeNode node = m_contextNode.Nodes[testName];
            if (node == null)
                node = m_contextNode.Nodes.Add(testName, testName);
            node.Tag = result;
            node.ToolTipText = message;
            node.ForeColor = resultColor(result == TestResult.Success);
        }

        /// <summary>
        /// The set and the test must exist; the arguments travel in a ResultNode that showNode
        /// later sends back.
        /// </summary>
        public void AddNode(string testSetName, string testName, Array path, bool status, string fileName, uint lineNumber, string description)
        {
            addResultNode(m_tree.Nodes[testSetName].Nodes[testName], new ResultNode(path, status, fileName, lineNumber, description));
        }

        /// <summary>
        /// m_contextNode is null until AddImmediateTestResult has run, so that call must come first
        /// for testName.
        /// </summary>
        public void AddImmediateNode(string testName, Array path, bool status, string fileName, uint lineNumber, string description)
        {
            addResultNode(m_contextNode.Nodes[testName], new ResultNode(path, status, fileName, lineNumber, description));
        }

        /// <summary>
        /// The tab picture: a blank 16x16 placeholder.
        /// </summary>
        public object GetPicture()
        {
            return new Bitmap(16, 16);
        }

        #endregion

        #region UCOMIConnectionPointContainer Members

        public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The pane has one connection point, for _ITestRunnerPaneEvents; any other IID fails
        /// with CONNECT_E_NOCONNECTION.
        /// </summary>
        public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
        {
            // Compared with the GUID attribute declared on _ITestRunnerPaneEvents, the same IID
            // that GetConnectionInterface reports.
            if (riid != typeof(_ITestRunnerPaneEvents).GUID)
                throw new COMException("No connection point for " + riid, unchecked((int)0x80040200));
            ppCP = m_connectionPoint;
        }

        #endregion

        #region Tree helpers

        /// <summary>
        /// Details of one result node, kept in its Tag and sent with a details request.
        /// </summary>
        private class ResultNode
        {
            /// <summary>
            /// addResultNode casts each element to string while it walks the path, and showNode
            /// sends the array back unchanged.
            /// </summary>
            public Array path;
            public bool status;
            public string fileName;
            public uint lineNumber;
            public string description;

            public ResultNode(Array path, bool status, string fileName, uint lineNumber, string description)
            {
                this.path = path;
                this.status = status;
                this.fileName = fileName;
                this.lineNumber = lineNumber;
                this.description = description;
            }
        }

        /// <summary>
        /// Name, the lookup key, and Text are both set to name. Checked is set before the node is
        /// in a tree, so adding a set or test raises no check event for the sinks.
        /// </summary>
        private static TreeNode newNode(string name, string description, bool enabled)
        {
            TreeNode node = new TreeNode(name);
            node.Name = name;
            node.ToolTipText = description;
            node.Checked = enabled;
            return node;
        }

        /// <summary>
        /// The single success and failure colour rule, used for every node and for the progress
        /// bar.
        /// </summary>
        private static Color resultColor(bool success)
        {
            return success ? Color.Green : Color.Red;
        }

        /// <summary>
        /// Places a result under parent by its path: the names before the last lead to nodes
        /// added earlier, the last one is a new node.
        /// </summary>
        private static void addResultNode(TreeNode parent, ResultNode result)
        {
            // Example: for path {"A","B","C"} the loop names A, then moves to child A and names B,
            // then moves to child B and names C. The loop ends at A/B, and C is added under it. A
            // path with one name adds straight under parent.
            TreeNode node = parent;
            string name = null;
            foreach (string part in result.path)
            {
                if (name != null)
                    node = node.Nodes[name];
                name = part;
            }
            node = node.Nodes.Add(name, name);
            node.Tag = result;
            node.ToolTipText = result.description;
            node.ForeColor = resultColor(result.status);
        }

        /// <summary>
        /// When present, the context root is the last root, so it is the one left out; three roots
        /// including a context root give 2.
        /// </summary>
        private int setCount()
        {
            return m_tree.Nodes.Count - (m_contextNode == null ? 0 : 1);
        }

        /// <summary>
        /// The test set a node belongs to, or null for the context results.
        /// </summary>
        private TreeNode setNode(TreeNode node)
        {
            // node must not be null; a result node nested at any depth still maps to the root of
            // its set.
            while (node.Parent != null)
                node = node.Parent;
            return node == m_contextNode ? null : node;
        }

        /// <summary>
        /// The second-level node at or above node: a test, or a context test; null for a root.
        /// </summary>
        private static TreeNode testNode(TreeNode node)
        {
            // Example: a level-3 result climbs twice to its level-1 test; a level-1 node is
            // returned as is.
            if (node.Level == 0)
                return null;
            while (node.Level > 1)
                node = node.Parent;
            return node;
        }

        /// <summary>
        /// Returns false for null, so callers can pass SelectedNode when nothing is selected.
        /// </summary>
        private bool isSet(TreeNode node)
        {
            return node != null && node.Level == 0 && node != m_contextNode;
        }

        /// <summary>
        /// Returns false for context tests, which are level 1 under the context root, and for
        /// result nodes.
        /// </summary>
        private bool isTest(TreeNode node)
        {
            return node != null && node.Level == 1 && node.Parent != m_contextNode;
        }

        #endregion

        #region User actions

        /// <summary>
        /// Sinks are called in cookie order, and nothing happens when there are none; an exception
        /// thrown by one sink stops the calls to the sinks after it.
        /// </summary>
        private void fire(Action<_ITestRunnerPaneEvents> call)
        {
            foreach (_ITestRunnerPaneEvents sink in m_connectionPoint.sinks)
                call(sink);
        }

        /// <summary>
        /// Only test set and test boxes change; result nodes keep theirs.
        /// </summary>
        private void tree_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // This also blocks checking the context root and the context tests.
            e.Cancel = !isSet(e.Node) && !isTest(e.Node);
        }

        private void tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Skips changes made by set_TestSetState. Anything else that gets here is a set or a
            // test, because tree_BeforeCheck cancelled the rest, so in the else branch node.Parent
            // is the test's set.
            if (m_settingState)
                return;
            TreeNode node = e.Node;
            if (isSet(node))
                fire(s => s.OnTestSetStatusChanged(node.Name, node.Checked));
            else
                fire(s => s.OnTestStatusChanged(node.Parent.Name, node.Name, node.Checked));
        }

        /// <summary>
        /// Names the selected node's test set and test; empty names stand for none, and for the
        /// context results.
        /// </summary>
        private void tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode set = setNode(e.Node);
            TreeNode test = testNode(e.Node);
            // Example: a result under test T in set S sends (S, T), and set S alone sends (S, "").
            // Anything under the context root sends ("", "") even though testNode finds a context
            // test there.
            fire(s => s.OnSelectionChanged(set == null ? "" : set.Name, set == null || test == null ? "" : test.Name));
        }

        /// <summary>
        /// Fits the menu to the selected node and lists the other test sets a test can move to.
        /// </summary>
        private void menu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode node = m_tree.SelectedNode;
            bool set = isSet(node);
            bool test = isTest(node);
            // last is the highest index a node can move down to: the last set, leaving out the
            // context root, or the last test in the set, and -1 otherwise. With sets A, B, C and a
            // context root, last is 2, so Move Down is off for C.
            int last = set ? setCount() - 1 : test ? node.Parent.Nodes.Count - 1 : -1;
            // Add Test works from a set or from any of its tests, because its handler finds the
            // selection's set through setNode.
            m_addTestItem.Enabled = set || test;
            m_renameItem.Enabled = set || test;
            m_removeItem.Enabled = set || test;
            m_runItem.Enabled = set || test;
            // Show is on for tests, context tests and result nodes, and off for sets, for the
            // context root and when nothing is selected.
            m_showItem.Enabled = node != null && !set && node != m_contextNode;
            // node is not null whenever set or test is true, because both checks require it.
            m_moveUpItem.Enabled = (set || test) && node.Index > 0;
            m_moveDownItem.Enabled = (set || test) && node.Index < last;
            // The Move To list is rebuilt each time the menu opens, so it follows sets that were
            // added, renamed or removed.
            m_moveToItem.DropDownItems.Clear();
            if (test)
            {
                for (int i = 0; i < setCount(); i++)
                {
                    // Offers only real sets, and never the test's current set.
                    if (m_tree.Nodes[i] != node.Parent)
                        m_moveToItem.DropDownItems.Add(newItem(m_tree.Nodes[i].Name, new EventHandler(moveTo_Click)));
                }
            }
            m_moveToItem.Enabled = m_moveToItem.DropDownItems.Count > 0;
        }

        private void rename_Click(object sender, EventArgs e)
        {
            // Runs only when menu_Opening enabled the item, so node is a set, or in the else
            // branch a test whose Parent is its set.
            TreeNode node = m_tree.SelectedNode;
            if (isSet(node))
                fire(s => s.OnRenameTestSet(node.Name));
            else
                fire(s => s.OnRenameTest(node.Parent.Name, node.Name));
        }

        private void remove_Click(object sender, EventArgs e)
        {
            // As in rename_Click, only a set or a test reaches here; the pane leaves the node in
            // place until the add-in removes it.
            TreeNode node = m_tree.SelectedNode;
            if (isSet(node))
                fire(s => s.OnRemoveTestSet(node.Name));
            else
                fire(s => s.OnRemoveTest(node.Parent.Name, node.Name));
        }

        private void run_Click(object sender, EventArgs e)
        {
            // As in rename_Click, node is a set or a test whose Parent is its set.
            TreeNode node = m_tree.SelectedNode;
            if (isSet(node))
                fire(s => s.OnRunTestSet(node.Name));
            else
                fire(s => s.OnRunTest(node.Parent.Name, node.Name));
        }

        /// <summary>
        /// Moves the selected set or test one place up (-1) or down (1) among its siblings and
        /// raises the position change.
        /// </summary>
        private void moveSelected(int step)
        {
            TreeNode node = m_tree.SelectedNode;
            // Move Up and Move Down are enabled only while in range, so the new index stays in the
            // list and a set never moves past the context root.
            TreeNodeCollection siblings = node.Parent == null ? m_tree.Nodes : node.Parent.Nodes;
            int oldPosition = node.Index;
            // Removing first makes Insert use the index among the remaining siblings: moving b
            // down in [a,b,c] leaves [a,c], and inserting at 2 gives [a,c,b].
            node.Remove();
            siblings.Insert(oldPosition + step, node);
            // Keeps the moved node selected, so a repeated Move Up or Move Down acts on it.
            m_tree.SelectedNode = node;
            if (isSet(node))
                fire(s => s.OnTestSetPositionChanged(node.Name, oldPosition, oldPosition + step));
            else
                fire(s => s.OnTestPositionChanged(node.Parent.Name, node.Name, oldPosition, oldPosition + step));
        }

        /// <summary>
        /// Moves the selected test to the end of the test set named by the clicked item.
        /// </summary>
        private void moveTo_Click(object sender, EventArgs e)
        {
            TreeNode node = m_tree.SelectedNode;
            // The clicked item's text is the target set's Name, as menu_Opening built it.
            TreeNode target = m_tree.Nodes[((ToolStripItem)sender).Text];
            string oldTestSetName = node.Parent.Name;
            // The old index is read before Remove. The new index, read after Add, is the last one
            // in the target, so moving into a set of 3 tests reports 3.
            int oldPosition = node.Index;
            node.Remove();
            target.Nodes.Add(node);
            m_tree.SelectedNode = node;
            fire(s => s.OnTestMoved(node.Name, oldTestSetName, target.Name, oldPosition, node.Index));
        }

        /// <summary>
        /// Double click or Show: a test asks for its output, a context test for its result, and a
        /// result node for its details.
        /// </summary>
        private void showNode(TreeNode node)
        {
            TreeNode set = setNode(node);
            TreeNode test = testNode(node);
            ResultNode result = node.Tag as ResultNode;
            // Result nodes are checked first, by their ResultNode Tag; a context result has no
            // set, so it goes to the context variant with only the test name.
            if (result != null && set == null)
                fire(s => s.OnShowContextTestDetails(test.Name, result.path, result.status, result.fileName, result.lineNumber, result.description));
            else if (result != null)
                fire(s => s.OnShowTestDetails(set.Name, test.Name, result.path, result.status, result.fileName, result.lineNumber, result.description));
            else if (isTest(node))
                fire(s => s.OnShowTest(set.Name, node.Name));
            else if (node.Parent == m_contextNode && node.Parent != null)
                fire(s => s.OnShowContextResult(node.Name, (TestResult)node.Tag));
        }

        #endregion

        /// <summary>
        /// The pane's only connection point. Sinks are kept by cookie, in the order they were
        /// advised.
        /// </summary>
        private class ConnectionPoint : UCOMIConnectionPoint
        {
            private UCOMIConnectionPointContainer m_container;
            /// <summary>
            /// Keyed by cookie, so Values come out in cookie order.
            /// </summary>
            private SortedList m_sinks = new SortedList();
            /// <summary>
            /// Cookies start at 1 and only grow, so a cookie freed by Unadvise is never handed out
            /// again.
            /// </summary>
            private int m_lastCookie;

            public ConnectionPoint(UCOMIConnectionPointContainer container)
            {
                m_container = container;
            }

            /// <summary>
            /// A copy, so a sink may unadvise while an event is being delivered.
            /// </summary>
            public ICollection sinks
            {
                get { return new ArrayList(m_sinks.Values); }
            }

            public void GetConnectionInterface(out Guid pIID)
            {
                pIID = typeof(_ITestRunnerPaneEvents).GUID;
            }

            public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC)
            {
                ppCPC = m_container;
            }

            /// <summary>
            /// The cast happens here, so a sink without _ITestRunnerPaneEvents fails at Advise
            /// rather than at the first event.
            /// </summary>
            public void Advise(object pUnkSink, out int pdwCookie)
            {
                pdwCookie = ++m_lastCookie;
                m_sinks.Add(pdwCookie, (_ITestRunnerPaneEvents)pUnkSink);
            }

            public void Unadvise(int dwCookie)
            {
                // SortedList.Remove leaves the list as it is when the cookie is unknown.
                m_sinks.Remove(dwCookie);
            }

            public void EnumConnections(out UCOMIEnumConnections ppEnum)
            {
                throw new NotImplementedException();
            }
        }
    }
}
