namespace Dalvelix.AnyUnit.CodeGenerator {
	/// <summary>
	/// Simple class containing info about a marker: for which suite
	/// this marker belongs to and the variable name. If suite is empty the
	/// marker is common for all suites.
	///</summary>
	public class Marker {
		/// <summary>
		/// An empty suite name means the marker applies to every suite.
		/// </summary>
		private string m_suite_name;
		private string m_var_name;

		public Marker(string suiteName, string varName) {
			m_suite_name = suiteName;
			m_var_name = varName;
		}

		public string var {
			get { return m_var_name;}
		}
		public string suiteName {
			get { return m_suite_name;}
		}
	}
}
