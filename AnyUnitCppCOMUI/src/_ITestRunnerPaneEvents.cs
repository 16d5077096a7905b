/*
 * Declares the pane's outgoing COM events in three forms. The first is the dispatch interface that
 * TestRunnerPane.fire calls on every advised sink from its UI handlers. The second is an
 * add/remove interface with one pair per event. The third is one delegate type per event whose
 * parameters match the method of the same name. Its GUID is the IID that FindConnectionPoint
 * accepts and GetConnectionInterface reports. A method, its add/remove pair and its delegate must
 * keep the same parameter list, or they no longer describe the same event.
 */
using System;
using System.Runtime.InteropServices;

namespace AnyUnitCppCOMUI
{
    /// <summary>
    /// The pane's outgoing event interface. The pane calls every advised sink through it; the
    /// parameters follow the sink helper's forwarding methods.
    /// </summary>
    [Guid("F81BDF16-5ABF-42EF-9A14-869C30C41E20")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ITestRunnerPaneEvents
    {
        /// <summary>
        /// showNode raises this for a result node under the context root: details is the stored
        /// path, succeeded its status and message its description.
        /// </summary>
        void OnShowContextTestDetails(string testName, Array details, bool succeeded, string fileName, uint lineNumber, string message);
        /// <summary>
        /// Same as the context variant, for a result under a test in a set, with the set name
        /// added.
        /// </summary>
        void OnShowTestDetails(string testSetName, string testName, Array details, bool succeeded, string fileName, uint lineNumber, string message);
        /// <summary>
        /// Raised for a context test itself, with the TestResult that AddImmediateTestResult stored
        /// in its Tag.
        /// </summary>
        void OnShowContextResult(string testName, TestResult result);
        /// <summary>
        /// Both names are empty strings when the selection has no set or no test, and for anything
        /// under the context results.
        /// </summary>
        void OnSelectionChanged(string testSetName, string testName);
        /// <summary>
        /// Raised by a double click or by Show on a test node in a set.
        /// </summary>
        void OnShowTest(string testSetName, string testName);
        /// <summary>
        /// Raised by the Run menu item on a test; a set raises OnRunTestSet and the Run button
        /// raises OnRun.
        /// </summary>
        void OnRunTest(string testSetName, string testName);
        /// <summary>
        /// Raised after the pane has already moved the node; newPosition is its index at the end of
        /// the new set.
        /// </summary>
        void OnTestMoved(string testName, string oldTestSetName, string newTestSetName, int oldPosition, int newPosition);
        /// <summary>
        /// Raised when the user toggles a test box; enabled is the new Checked state.
        /// </summary>
        void OnTestStatusChanged(string testSetName, string testName, bool enabled);
        /// <summary>
        /// Both positions are indexes among the set's tests, taken after the pane has moved the
        /// node, and they differ by exactly one.
        /// </summary>
        void OnTestPositionChanged(string testSetName, string testName, int oldPosition, int newPosition);
        /// <summary>
        /// Only a request: the pane keeps the node until the add-in calls RemoveTest.
        /// </summary>
        void OnRemoveTest(string testSetName, string testName);
        /// <summary>
        /// Carries only the current names; the pane changes nothing itself.
        /// </summary>
        void OnRenameTest(string testSetName, string testName);
        /// <summary>
        /// testSetName is the set of the selected node, whether a set or one of its tests is
        /// selected.
        /// </summary>
        void OnAddTest(string testSetName);
        void OnRunTestSet(string testSetName);
        /// <summary>
        /// Not raised for changes the add-in makes through set_TestSetState.
        /// </summary>
        void OnTestSetStatusChanged(string testSetName, bool enabled);
        /// <summary>
        /// Indexes among the set roots, which never include the context root.
        /// </summary>
        void OnTestSetPositionChanged(string testSetName, int oldPosition, int newPosition);
        /// <summary>
        /// Only a request: the set stays until the add-in calls RemoveTestSet.
        /// </summary>
        void OnRemoveTestSet(string testSetName);
        /// <summary>
        /// Only a request: the new name is applied when the add-in calls RenameTestSet.
        /// </summary>
        void OnRenameTestSet(string testSetName);
        /// <summary>
        /// The menu item is never disabled, so this can be raised whatever is selected.
        /// </summary>
        void OnAddTestSet();
        /// <summary>
        /// The three button events are raised only while the add-in has enabled the matching
        /// button.
        /// </summary>
        void OnOptions();
        void OnStop();
        void OnRun();
    }

    /// <summary>
    /// Subscription side of the same events, one add/remove pair per event, as
    /// _ITestRunnerPaneEvents_EventProvider implements it.
    /// </summary>
    public interface _ITestRunnerPaneEvents_Event
    {
        /// <summary>
        /// Each add_ registers a handler of the delegate type of the same name, and the matching
        /// remove_ takes that handler off.
        /// </summary>
        void add_OnShowContextTestDetails(_ITestRunnerPaneEvents_OnShowContextTestDetailsEventHandler handler);
        void remove_OnShowContextTestDetails(_ITestRunnerPaneEvents_OnShowContextTestDetailsEventHandler handler);
        void add_OnShowTestDetails(_ITestRunnerPaneEvents_OnShowTestDetailsEventHandler handler);
        void remove_OnShowTestDetails(_ITestRunnerPaneEvents_OnShowTestDetailsEventHandler handler);
        void add_OnShowContextResult(_ITestRunnerPaneEvents_OnShowContextResultEventHandler handler);
        void remove_OnShowContextResult(_ITestRunnerPaneEvents_OnShowContextResultEventHandler handler);
        void add_OnSelectionChanged(_ITestRunnerPaneEvents_OnSelectionChangedEventHandler handler);
        void remove_OnSelectionChanged(_ITestRunnerPaneEvents_OnSelectionChangedEventHandler handler);
        void add_OnShowTest(_ITestRunnerPaneEvents_OnShowTestEventHandler handler);
        void remove_OnShowTest(_ITestRunnerPaneEvents_OnShowTestEventHandler handler);
        void add_OnRunTest(_ITestRunnerPaneEvents_OnRunTestEventHandler handler);
        void remove_OnRunTest(_ITestRunnerPaneEvents_OnRunTestEventHandler handler);
        void add_OnTestMoved(_ITestRunnerPaneEvents_OnTestMovedEventHandler handler);
        void remove_OnTestMoved(_ITestRunnerPaneEvents_OnTestMovedEventHandler handler);
        void add_OnTestStatusChanged(_ITestRunnerPaneEvents_OnTestStatusChangedEventHandler handler);
        void remove_OnTestStatusChanged(_ITestRunnerPaneEvents_OnTestStatusChangedEventHandler handler);
        void add_OnTestPositionChanged(_ITestRunnerPaneEvents_OnTestPositionChangedEventHandler handler);
        void remove_OnTestPositionChanged(_ITestRunnerPaneEvents_OnTestPositionChangedEventHandler handler);
        void add_OnRemoveTest(_ITestRunnerPaneEvents_OnRemoveTestEventHandler handler);
        void remove_OnRemoveTest(_ITestRunnerPaneEvents_OnRemoveTestEventHandler handler);
        void add_OnRenameTest(_ITestRunnerPaneEvents_OnRenameTestEventHandler handler);
        void remove_OnRenameTest(_ITestRunnerPaneEvents_OnRenameTestEventHandler handler);
        void add_OnAddTest(_ITestRunnerPaneEvents_OnAddTestEventHandler handler);
        void remove_OnAddTest(_ITestRunnerPaneEvents_OnAddTestEventHandler handler);
        void add_OnRunTestSet(_ITestRunnerPaneEvents_OnRunTestSetEventHandler handler);
        void remove_OnRunTestSet(_ITestRunnerPaneEvents_OnRunTestSetEventHandler handler);
        void add_OnTestSetStatusChanged(_ITestRunnerPaneEvents_OnTestSetStatusChangedEventHandler handler);
        void remove_OnTestSetStatusChanged(_ITestRunnerPaneEvents_OnTestSetStatusChangedEventHandler handler);
        void add_OnTestSetPositionChanged(_ITestRunnerPaneEvents_OnTestSetPositionChangedEventHandler handler);
        void remove_OnTestSetPositionChanged(_ITestRunnerPaneEvents_OnTestSetPositionChangedEventHandler handler);
        void add_OnRemoveTestSet(_ITestRunnerPaneEvents_OnRemoveTestSetEventHandler handler);
        void remove_OnRemoveTestSet(_ITestRunnerPaneEvents_OnRemoveTestSetEventHandler handler);
        void add_OnRenameTestSet(_ITestRunnerPaneEvents_OnRenameTestSetEventHandler handler);
        void remove_OnRenameTestSet(_ITestRunnerPaneEvents_OnRenameTestSetEventHandler handler);
        void add_OnAddTestSet(_ITestRunnerPaneEvents_OnAddTestSetEventHandler handler);
        void remove_OnAddTestSet(_ITestRunnerPaneEvents_OnAddTestSetEventHandler handler);
        void add_OnOptions(_ITestRunnerPaneEvents_OnOptionsEventHandler handler);
        void remove_OnOptions(_ITestRunnerPaneEvents_OnOptionsEventHandler handler);
        void add_OnStop(_ITestRunnerPaneEvents_OnStopEventHandler handler);
        void remove_OnStop(_ITestRunnerPaneEvents_OnStopEventHandler handler);
        void add_OnRun(_ITestRunnerPaneEvents_OnRunEventHandler handler);
        void remove_OnRun(_ITestRunnerPaneEvents_OnRunEventHandler handler);
    }

    /// <summary>
    /// The parameters copy the event method of the same name in _ITestRunnerPaneEvents one for one.
    /// </summary>
    public delegate void _ITestRunnerPaneEvents_OnShowContextTestDetailsEventHandler(string testName, Array details, bool succeeded, string fileName, uint lineNumber, string message);
    public delegate void _ITestRunnerPaneEvents_OnShowTestDetailsEventHandler(string testSetName, string testName, Array details, bool succeeded, string fileName, uint lineNumber, string message);
    public delegate void _ITestRunnerPaneEvents_OnShowContextResultEventHandler(string testName, TestResult result);
    public delegate void _ITestRunnerPaneEvents_OnSelectionChangedEventHandler(string testSetName, string testName);
    public delegate void _ITestRunnerPaneEvents_OnShowTestEventHandler(string testSetName, string testName);
    public delegate void _ITestRunnerPaneEvents_OnRunTestEventHandler(string testSetName, string testName);
    public delegate void _ITestRunnerPaneEvents_OnTestMovedEventHandler(string testName, string oldTestSetName, string newTestSetName, int oldPosition, int newPosition);
    public delegate void _ITestRunnerPaneEvents_OnTestStatusChangedEventHandler(string testSetName, string testName, bool enabled);
    public delegate void _ITestRunnerPaneEvents_OnTestPositionChangedEventHandler(string testSetName, string testName, int oldPosition, int newPosition);
    public delegate void _ITestRunnerPaneEvents_OnRemoveTestEventHandler(string testSetName, string testName);
    public delegate void _ITestRunnerPaneEvents_OnRenameTestEventHandler(string testSetName, string testName);
    public delegate void _ITestRunnerPaneEvents_OnAddTestEventHandler(string testSetName);
    public delegate void _ITestRunnerPaneEvents_OnRunTestSetEventHandler(string testSetName);
    public delegate void _ITestRunnerPaneEvents_OnTestSetStatusChangedEventHandler(string testSetName, bool enabled);
    public delegate void _ITestRunnerPaneEvents_OnTestSetPositionChangedEventHandler(string testSetName, int oldPosition, int newPosition);
    public delegate void _ITestRunnerPaneEvents_OnRemoveTestSetEventHandler(string testSetName);
    public delegate void _ITestRunnerPaneEvents_OnRenameTestSetEventHandler(string testSetName);
    public delegate void _ITestRunnerPaneEvents_OnAddTestSetEventHandler();
    public delegate void _ITestRunnerPaneEvents_OnOptionsEventHandler();
    public delegate void _ITestRunnerPaneEvents_OnStopEventHandler();
    public delegate void _ITestRunnerPaneEvents_OnRunEventHandler();
}
