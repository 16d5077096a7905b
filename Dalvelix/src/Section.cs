namespace Dalvelix {
	/// <summary>
	/// Base class for all configuration dialog sections. Just a wrapper around a Group
	/// </summary>
	public class Section {
		protected Group m_group;
		public Section(Group g) {
			m_group=g;
		}
		
		/// get the value of a particular variable (indexed)
		public string this[string s] {
			get {
				// A section built over a null group reads null and ignores writes instead of
				// throwing.
				if (m_group==null) return null;
				return m_group[s];
			}
			/// set the value of a particular variable (indexed)
			set {
				if (m_group!=null) m_group[s]=value;
			}
		}
		
		/// get the value as a parsed bool
		public bool getBool(string varName) {
			if (m_group==null) return false;
			// Only the exact string "Yes" counts as true; "yes", "True" or a missing value all
			// read as false.
			return (m_group[varName] == "Yes");
		}

		/// set the value with a bool. writes "Yes" or "No" to the variable
		public void setBool(string varName, bool v) {
			if (m_group!=null) {
				if (v) {
					m_group[varName]="Yes";
				} else {
					m_group[varName]="No";
				}
			}			
		}

	}
}
