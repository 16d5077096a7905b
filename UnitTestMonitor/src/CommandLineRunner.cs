using System.Collections;

namespace UnitTestMonitor
{
	/// <summary>
	/// Test run for the IDE started from the command line. Only the list of temporary files that
	/// SolutionEventsHandler.AfterClosing deletes is here.
	/// </summary>
	public class CommandLineRunner
	{
		private static ArrayList m_filesToDelete = new ArrayList();

		/// <summary>
		/// Paths of the files to delete after the solution is closed.
		/// </summary>
		public static ArrayList filesToDelete
		{
			get
			{
				return m_filesToDelete;
			}
		}
	}
}
