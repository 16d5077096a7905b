using System.Runtime.InteropServices;
using EnvDTE;
namespace UnitTestMonitor
{
	/// <summary>
	/// Command execution interface
	/// </summary>
	public interface IExec
	{
		/// <summary>
		/// Execute
		/// </summary>
		/// <param name="prj">VS.NET Project</param>
		/// <returns>TestResults object or null</returns>
		[DispId(1)]TestResults run(Project prj);
	}
}
