namespace UnitTestMonitor
{
	/// <summary>
	/// Test set configuration
	/// </summary>
	public class TestSetConfiguration
	{

		/// <summary>
		/// Takes a solution but keeps no state.
		/// </summary>
		public TestSetConfiguration(EnvDTE.Solution solution)
		{
		}
	}
}
