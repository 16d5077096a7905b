using System;

namespace AnyUnitCppCOMUI
{
    /// <summary>
    /// Outcome of a test set, a test or a context (immediate) test run, as the pane shows it.
    /// </summary>
    public enum TestResult
    {
        Success,
        Failure
    }

    /// <summary>
    /// What the add-in calls on the Test Runner pane. The indexed COM properties TestSetState,
    /// TestSetResult and TestResult are written as their set_ accessor methods.
    /// </summary>
    public interface ITestRunnerPane
    {
        void Init();
        void Clear();
        void AddTestSet(string name, string description, bool enabled);
        void AddTest(string testSetName, string testName, string description, bool enabled);
        void RenameTestSet(string oldName, string newName);
        void RemoveTestSet(string name);
        void RemoveTest(string testSetName, string testName);
        void set_TestSetState(string testSetName, bool enabled);
        void set_TestSetResult(string testSetName, TestResult result);
        void set_TestResult(string testSetName, string testName, TestResult result);
        bool RunAvailable { set; }
        bool StopAvailable { set; }
        bool OptionsAvailable { set; }
        int ProgressPercentage { get; set; }
        bool ProgressSuccessful { set; }
        string StatusText { set; }
        void ResetResults();
        void RemoveImmediateResults();
        void ClearNodeTree(string testSetName, string testName);
        void ClearImmediateNodeTree(string testName);
        void AddImmediateTestResult(string testName, TestResult result, string message);
        void AddNode(string testSetName, string testName, Array path, bool status, string fileName, uint lineNumber, string description);
        void AddImmediateNode(string testName, Array path, bool status, string fileName, uint lineNumber, string description);
        object GetPicture();
    }
}
