using System;
using System.Runtime.InteropServices;
using EnvDTE;
using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Subscription half of TestRunnerEventsHandler: advises the handler on the runner pane and
	/// hooks it to the IDE's solution, task list and Next/Previous Task events.
	/// </summary>
	public partial class TestRunnerEventsHandler
	{
		/// <summary>
		/// Keeps the tool window and its pane, advises this handler on the pane's connection point
		/// and subscribes to the IDE events. The events objects are kept in fields so they stay
		/// alive as long as the handler.
		/// </summary>
		public TestRunnerEventsHandler(StudioEnvironment env, TypeMap addinObjects, Window toolWindow, object runnerPane)
		{
			m_env = env;
			m_addin_objects = addinObjects;
			m_runnerToolWindow = toolWindow;
			m_runnerPane = (AnyUnitCppCOMUI.ITestRunnerPane)runnerPane;

			Guid eventsIid = typeof(AnyUnitCppCOMUI._ITestRunnerPaneEvents).GUID;
			((UCOMIConnectionPointContainer)runnerPane).FindConnectionPoint(ref eventsIid, out m_runnerWindowConnectionPoint);
			m_runnerWindowConnectionPoint.Advise(this, out m_runnerWindowAdviseCookie);

			Events events = m_env.appObject.Events;
			m_solEvents = events.SolutionEvents;
			m_solEvents.Opened += new _dispSolutionEvents_OpenedEventHandler(SolutionOpened);
			m_solEvents.BeforeClosing += new _dispSolutionEvents_BeforeClosingEventHandler(BeforeClosing);

			m_taskListEvents = events.get_TaskListEvents("");
			m_taskListEvents.TaskNavigated += new _dispTaskListEvents_TaskNavigatedEventHandler(anyunitTaskNavigated);

			Command nextTask = m_env.appObject.Commands.Item("View.NextTask", -1);
			m_nextTaskCmdEvents = events.get_CommandEvents(nextTask.Guid, nextTask.ID);
			m_nextTaskCmdEvents.BeforeExecute += new _dispCommandEvents_BeforeExecuteEventHandler(nextTaskBeforeExec);

			Command prevTask = m_env.appObject.Commands.Item("View.PreviousTask", -1);
			m_prevTaskCmdEvents = events.get_CommandEvents(prevTask.Guid, prevTask.ID);
			m_prevTaskCmdEvents.BeforeExecute += new _dispCommandEvents_BeforeExecuteEventHandler(prevTaskBeforeExec);
		}

		/// <summary>
		/// Unadvises the pane and unsubscribes everything the constructor subscribed.
		/// </summary>
		public void Dispose()
		{
			m_runnerWindowConnectionPoint.Unadvise(m_runnerWindowAdviseCookie);
			m_solEvents.Opened -= new _dispSolutionEvents_OpenedEventHandler(SolutionOpened);
			m_solEvents.BeforeClosing -= new _dispSolutionEvents_BeforeClosingEventHandler(BeforeClosing);
			m_taskListEvents.TaskNavigated -= new _dispTaskListEvents_TaskNavigatedEventHandler(anyunitTaskNavigated);
			m_nextTaskCmdEvents.BeforeExecute -= new _dispCommandEvents_BeforeExecuteEventHandler(nextTaskBeforeExec);
			m_prevTaskCmdEvents.BeforeExecute -= new _dispCommandEvents_BeforeExecuteEventHandler(prevTaskBeforeExec);
		}
	}
}
