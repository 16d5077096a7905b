using System;
using EnvDTE;
using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Handles the IDE's build events: records each project build's result for the test runs,
	/// which check it after BuildProject, and runs the solution's tests after a build the user
	/// started when the ExecuteAfterRebuild setting is on.
	/// </summary>
	public class BuildEventsHandler : IDisposable
	{
		private TypeMap m_addin_objects;
		private StudioEnvironment m_env;
		private BuildEvents m_buildEvents;

		/// <summary>
		/// Takes the Studio environment from the UTMConfiguration in the map and subscribes to the
		/// build events, kept in a field so they stay alive as long as the handler.
		/// </summary>
		public BuildEventsHandler(TypeMap addinObjects)
		{
			m_addin_objects = addinObjects;
			m_env = (m_addin_objects[typeof(UTMConfiguration)] as UTMConfiguration).studioEnvironment;
			m_buildEvents = m_env.appObject.Events.BuildEvents;
			m_buildEvents.OnBuildProjConfigDone += new _dispBuildEvents_OnBuildProjConfigDoneEventHandler(buildProjConfigDone);
			m_buildEvents.OnBuildDone += new _dispBuildEvents_OnBuildDoneEventHandler(buildDone);
		}

		/// <summary>
		/// The last project built decides; a test run builds one project at a time.
		/// </summary>
		public void buildProjConfigDone(string project, string projectConfig, string platform, string solutionConfig, bool success)
		{
			m_env.buildStatus = success;
		}

		/// <summary>
		/// Builds started by a test run happen while inTestRunMode is set, so they never start
		/// another run.
		/// </summary>
		public void buildDone(vsBuildScope scope, vsBuildAction action)
		{
			try
			{
				UTMConfiguration utmconf = m_addin_objects[typeof(UTMConfiguration)] as UTMConfiguration;
				if (utmconf.inTestRunMode || !utmconf.executeAfterEachBuild)
				{
					return;
				}

				TestRunner runner = m_addin_objects[typeof(TestRunner)] as TestRunner;
				if (runner != null && runner.testSetCollection != null)
				{
					runner.run();
				}
			}
			catch (Exception e)
			{
				VsUIHelper.exception(e, "BuildEventsHandler.buildDone()");
			}
		}

		/// <summary>
		/// Unsubscribes from the build events.
		/// </summary>
		public void Dispose()
		{
			m_buildEvents.OnBuildProjConfigDone -= new _dispBuildEvents_OnBuildProjConfigDoneEventHandler(buildProjConfigDone);
			m_buildEvents.OnBuildDone -= new _dispBuildEvents_OnBuildDoneEventHandler(buildDone);
		}
	}
}
