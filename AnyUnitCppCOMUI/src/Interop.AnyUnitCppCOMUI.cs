/*
 * Receives the test runner pane's COM event calls and passes each one on to a .NET delegate. A
 * consumer creates the sink, assigns delegates to the public fields for the events it cares about,
 * and hands the object to the event source as an _ITestRunnerPaneEvents implementation. When the
 * source calls an interface method, the matching field is checked and, if set, invoked with the
 * same arguments in the same order; otherwise the call returns doing nothing. The delegate fields
 * are the only state the methods share, and m_dwCookie is stored alongside them but no method here
 * uses it.
 */
namespace AnyUnitCppCOMUI {
    using System.Runtime.InteropServices;

    /// <summary>
    /// With ClassInterfaceType.None no class interface is exposed to COM, so COM callers reach this
    /// object only through the interfaces it implements, here _ITestRunnerPaneEvents.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _ITestRunnerPaneEvents_SinkHelper : _ITestRunnerPaneEvents {
        /// <summary>
        /// Each handler field pairs with the interface method of the same event name, and a null
        /// field means that event is ignored. Because these are delegates, several handlers
        /// combined with += on one field all run, in the order they were added.
        /// </summary>
        public _ITestRunnerPaneEvents_OnShowContextTestDetailsEventHandler m_OnShowContextTestDetailsDelegate;
        public _ITestRunnerPaneEvents_OnShowTestDetailsEventHandler m_OnShowTestDetailsDelegate;
        public _ITestRunnerPaneEvents_OnShowContextResultEventHandler m_OnShowContextResultDelegate;
        public _ITestRunnerPaneEvents_OnSelectionChangedEventHandler m_OnSelectionChangedDelegate;
        public _ITestRunnerPaneEvents_OnShowTestEventHandler m_OnShowTestDelegate;
        public _ITestRunnerPaneEvents_OnRunTestEventHandler m_OnRunTestDelegate;
        public _ITestRunnerPaneEvents_OnTestMovedEventHandler m_OnTestMovedDelegate;
        public _ITestRunnerPaneEvents_OnTestStatusChangedEventHandler m_OnTestStatusChangedDelegate;
        public _ITestRunnerPaneEvents_OnTestPositionChangedEventHandler m_OnTestPositionChangedDelegate;
        public _ITestRunnerPaneEvents_OnRemoveTestEventHandler m_OnRemoveTestDelegate;
        public _ITestRunnerPaneEvents_OnRenameTestEventHandler m_OnRenameTestDelegate;
        public _ITestRunnerPaneEvents_OnAddTestEventHandler m_OnAddTestDelegate;
        public _ITestRunnerPaneEvents_OnRunTestSetEventHandler m_OnRunTestSetDelegate;
        public _ITestRunnerPaneEvents_OnTestSetStatusChangedEventHandler m_OnTestSetStatusChangedDelegate;
        public _ITestRunnerPaneEvents_OnTestSetPositionChangedEventHandler m_OnTestSetPositionChangedDelegate;
        public _ITestRunnerPaneEvents_OnRemoveTestSetEventHandler m_OnRemoveTestSetDelegate;
        public _ITestRunnerPaneEvents_OnRenameTestSetEventHandler m_OnRenameTestSetDelegate;
        public _ITestRunnerPaneEvents_OnAddTestSetEventHandler m_OnAddTestSetDelegate;
        public _ITestRunnerPaneEvents_OnOptionsEventHandler m_OnOptionsDelegate;
        public _ITestRunnerPaneEvents_OnStopEventHandler m_OnStopDelegate;
        public _ITestRunnerPaneEvents_OnRunEventHandler m_OnRunDelegate;
        /// <summary>
        /// Set to 0 in the constructor; no method in this class reads or changes it, so any other
        /// value it holds is assigned from outside the class.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// Forwards details as the untyped System.Array it received, without inspecting its
        /// elements or length.
        /// </summary>
        public void OnShowContextTestDetails(string testName, System.Array details, bool succeeded, string fileName, uint lineNumber, string message) {
            // The null test keeps an unhandled event from throwing NullReferenceException back
            // into the COM caller; with no handler the call just returns.
            if ((this.m_OnShowContextTestDetailsDelegate != null)) {
                this.m_OnShowContextTestDetailsDelegate(testName, details, succeeded, fileName, lineNumber, message);
            }
        }
        
        /// <summary>
        /// Works like OnShowContextTestDetails but also names the owning test set, passed first to
        /// the handler.
        /// </summary>
        public void OnShowTestDetails(string testSetName, string testName, System.Array details, bool succeeded, string fileName, uint lineNumber, string message) {
            if ((this.m_OnShowTestDetailsDelegate != null)) {
                this.m_OnShowTestDetailsDelegate(testSetName, testName, details, succeeded, fileName, lineNumber, message);
            }
        }
        
        /// <summary>
        /// The TestResult value is handed over as received; this method does not examine it.
        /// </summary>
        public void OnShowContextResult(string testName, TestResult result) {
            if ((this.m_OnShowContextResultDelegate != null)) {
                this.m_OnShowContextResultDelegate(testName, result);
            }
        }
        
        public void OnSelectionChanged(string testSetName, string testName) {
            if ((this.m_OnSelectionChangedDelegate != null)) {
                this.m_OnSelectionChangedDelegate(testSetName, testName);
            }
        }
        
        public void OnShowTest(string testSetName, string testName) {
            if ((this.m_OnShowTestDelegate != null)) {
                this.m_OnShowTestDelegate(testSetName, testName);
            }
        }
        
        public void OnRunTest(string testSetName, string testName) {
            if ((this.m_OnRunTestDelegate != null)) {
                this.m_OnRunTestDelegate(testSetName, testName);
            }
        }
        
        /// <summary>
        /// Both the old and new set names and positions are forwarded, so a handler can tell a move
        /// between sets, where the names differ, from a reorder within one set.
        /// </summary>
        public void OnTestMoved(string testName, string oldTestSetName, string newTestSetName, int oldPosition, int newPosition) {
            if ((this.m_OnTestMovedDelegate != null)) {
                this.m_OnTestMovedDelegate(testName, oldTestSetName, newTestSetName, oldPosition, newPosition);
            }
        }
        
        public void OnTestStatusChanged(string testSetName, string testName, bool enabled) {
            if ((this.m_OnTestStatusChangedDelegate != null)) {
                this.m_OnTestStatusChangedDelegate(testSetName, testName, enabled);
            }
        }
        
        /// <summary>
        /// Positions are passed through unchecked; no range or sign test is made here, so any int
        /// the source sends reaches the handler.
        /// </summary>
        public void OnTestPositionChanged(string testSetName, string testName, int oldPosition, int newPosition) {
            if ((this.m_OnTestPositionChangedDelegate != null)) {
                this.m_OnTestPositionChangedDelegate(testSetName, testName, oldPosition, newPosition);
            }
        }
        
        public void OnRemoveTest(string testSetName, string testName) {
            if ((this.m_OnRemoveTestDelegate != null)) {
                this.m_OnRemoveTestDelegate(testSetName, testName);
            }
        }
        
        public void OnRenameTest(string testSetName, string testName) {
            if ((this.m_OnRenameTestDelegate != null)) {
                this.m_OnRenameTestDelegate(testSetName, testName);
            }
        }
        
        public void OnAddTest(string testSetName) {
            if ((this.m_OnAddTestDelegate != null)) {
                this.m_OnAddTestDelegate(testSetName);
            }
        }
        
        public void OnRunTestSet(string testSetName) {
            if ((this.m_OnRunTestSetDelegate != null)) {
                this.m_OnRunTestSetDelegate(testSetName);
            }
        }
        
        /// <summary>
        /// enabled is forwarded as is; the sink keeps no record of set or test status between
        /// calls.
        /// </summary>
        public void OnTestSetStatusChanged(string testSetName, bool enabled) {
            if ((this.m_OnTestSetStatusChangedDelegate != null)) {
                this.m_OnTestSetStatusChangedDelegate(testSetName, enabled);
            }
        }
        
        public void OnTestSetPositionChanged(string testSetName, int oldPosition, int newPosition) {
            if ((this.m_OnTestSetPositionChangedDelegate != null)) {
                this.m_OnTestSetPositionChangedDelegate(testSetName, oldPosition, newPosition);
            }
        }
        
        public void OnRemoveTestSet(string testSetName) {
            if ((this.m_OnRemoveTestSetDelegate != null)) {
                this.m_OnRemoveTestSetDelegate(testSetName);
            }
        }
        
        public void OnRenameTestSet(string testSetName) {
            if ((this.m_OnRenameTestSetDelegate != null)) {
                this.m_OnRenameTestSetDelegate(testSetName);
            }
        }
        
        /// <summary>
        /// The methods from here down take no arguments and only signal the action to the handler.
        /// </summary>
        public void OnAddTestSet() {
            if ((this.m_OnAddTestSetDelegate != null)) {
                this.m_OnAddTestSetDelegate();
            }
        }
        
        public void OnOptions() {
            if ((this.m_OnOptionsDelegate != null)) {
                this.m_OnOptionsDelegate();
            }
        }
        
        public void OnStop() {
            if ((this.m_OnStopDelegate != null)) {
                this.m_OnStopDelegate();
            }
        }
        
        public void OnRun() {
            if ((this.m_OnRunDelegate != null)) {
                this.m_OnRunDelegate();
            }
        }
        
        /// <summary>
        /// Internal, so only code in this assembly can create a sink. Assigning every field leaves
        /// a new sink with no handlers and a zero cookie, so any event that arrives before a
        /// delegate is assigned is dropped by the null checks.
        /// </summary>
        internal _ITestRunnerPaneEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_OnShowContextTestDetailsDelegate = null;
            this.m_OnShowTestDetailsDelegate = null;
            this.m_OnShowContextResultDelegate = null;
            this.m_OnSelectionChangedDelegate = null;
            this.m_OnShowTestDelegate = null;
            this.m_OnRunTestDelegate = null;
            this.m_OnTestMovedDelegate = null;
            this.m_OnTestStatusChangedDelegate = null;
            this.m_OnTestPositionChangedDelegate = null;
            this.m_OnRemoveTestDelegate = null;
            this.m_OnRenameTestDelegate = null;
            this.m_OnAddTestDelegate = null;
            this.m_OnRunTestSetDelegate = null;
            this.m_OnTestSetStatusChangedDelegate = null;
            this.m_OnTestSetPositionChangedDelegate = null;
            this.m_OnRemoveTestSetDelegate = null;
            this.m_OnRenameTestSetDelegate = null;
            this.m_OnAddTestSetDelegate = null;
            this.m_OnOptionsDelegate = null;
            this.m_OnStopDelegate = null;
            this.m_OnRunDelegate = null;
        }
    }
}
