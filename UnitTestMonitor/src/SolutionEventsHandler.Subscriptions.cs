using System;
using EnvDTE;
using Dalvelix;

namespace UnitTestMonitor
{
	///
	/// Subscription half of SolutionEventsHandler: hooks the handlers of the other half to the
	/// IDE's solution events and to File.SaveAll.
	///
	public partial class SolutionEventsHandler
	{
		///
		/// Subscribes to the solution events and to the BeforeExecute of File.SaveAll. The events
		/// objects are kept in fields so they stay alive as long as the handler.
		///
		public SolutionEventsHandler(StudioEnvironment env, TypeMap addinObjects)
		{
			m_env = env;
			m_addin_objects = addinObjects;

			m_solEvents = m_env.appObject.Events.SolutionEvents;
			m_solEvents.Opened += new _dispSolutionEvents_OpenedEventHandler(SolutionOpened);
			m_solEvents.BeforeClosing += new _dispSolutionEvents_BeforeClosingEventHandler(BeforeClosing);
			m_solEvents.AfterClosing += new _dispSolutionEvents_AfterClosingEventHandler(AfterClosing);
			m_solEvents.ProjectAdded += new _dispSolutionEvents_ProjectAddedEventHandler(ProjectAdded);
			m_solEvents.ProjectRemoved += new _dispSolutionEvents_ProjectRemovedEventHandler(ProjectRemoved);
			m_solEvents.ProjectRenamed += new _dispSolutionEvents_ProjectRenamedEventHandler(ProjectRenamed);
			m_solEvents.QueryCloseSolution += new _dispSolutionEvents_QueryCloseSolutionEventHandler(QueryCloseSolution);
			m_solEvents.Renamed += new _dispSolutionEvents_RenamedEventHandler(SolutionRenamed);

			Command saveAll = m_env.appObject.Commands.Item("File.SaveAll", -1);
			m_saveAllEvents = m_env.appObject.Events.get_CommandEvents(saveAll.Guid, saveAll.ID);
			m_saveAllEvents.BeforeExecute += new _dispCommandEvents_BeforeExecuteEventHandler(saveAllExec);
		}

		///
		/// Unsubscribes everything the constructor subscribed.
		///
		public void Dispose()
		{
			m_solEvents.Opened -= new _dispSolutionEvents_OpenedEventHandler(SolutionOpened);
			m_solEvents.BeforeClosing -= new _dispSolutionEvents_BeforeClosingEventHandler(BeforeClosing);
			m_solEvents.AfterClosing -= new _dispSolutionEvents_AfterClosingEventHandler(AfterClosing);
			m_solEvents.ProjectAdded -= new _dispSolutionEvents_ProjectAddedEventHandler(ProjectAdded);
			m_solEvents.ProjectRemoved -= new _dispSolutionEvents_ProjectRemovedEventHandler(ProjectRemoved);
			m_solEvents.ProjectRenamed -= new _dispSolutionEvents_ProjectRenamedEventHandler(ProjectRenamed);
			m_solEvents.QueryCloseSolution -= new _dispSolutionEvents_QueryCloseSolutionEventHandler(QueryCloseSolution);
			m_solEvents.Renamed -= new _dispSolutionEvents_RenamedEventHandler(SolutionRenamed);
			m_saveAllEvents.BeforeExecute -= new _dispCommandEvents_BeforeExecuteEventHandler(saveAllExec);
		}
	}
}
