using System;
using System.IO;
using System.Collections.Specialized;

namespace Dalvelix.AnyUnit.CodeGenerator {
	/// <summary>Holds the information about the tested project including 
	/// tested code references and project directory in which the tests are stored</summary>
	public class ProjectInformation {
		private string m_project_name;
		private string m_project_dir;
		private ListDictionary m_suites = new ListDictionary();

		/// <param name="projectName">Name of the tested project</param>
		public ProjectInformation(string projectName) {
			m_project_name = projectName;
		}
		
		/// <summary>Name of the tested project</summary>
		public string name {
			get { return m_project_name;} set {m_project_name = value;}
		}
		/// <summary>Directory in which the tests are stored</summary>
		public string projectDir {
			get { return m_project_dir;} set { m_project_dir = value;}
		}
		/// <summary>List of known suites (all generated or loaded from file)</summary>
		public ListDictionary suites {
			get { return m_suites;}
		}

		/// <summary>Adds the new suite to the list of known suites</summary>
		public void addSuite(SuiteInformation suiteInfo) {
			// Add throws on a suite name already present.
			m_suites.Add(suiteInfo.name, suiteInfo);
		}
		/// <summary>Removes all suites from the list of known suites</summary>
		public void clear() {
			m_suites.Clear();
		}
		/// <summary>Checks if the project has suite with given name</summary>
		public bool hasSuite(string sName) {
			return m_suites.Contains(sName);
		}
		/// <summary>Gets the suite list item with given name</summary>
		public SuiteInformation this[string sName] {
			get {
				return m_suites[sName] as SuiteInformation;
			}
		}
		/// <summary>Removes the suite from the list of known suites</summary>
		public void removeSuite(string sName) {
			if (hasSuite(sName)) {
				m_suites.Remove(sName);
			}
		}
		
		/// <summary>Renames the suite</summary>
		public void renameSuite(string oldName, string newName) {
			// Unknown names and a newName already in use are silently ignored.
			if (hasSuite(oldName) && !hasSuite(newName)) {
				SuiteInformation si = this[oldName];
				// Removed and re-added because the key must follow the changed name.
				m_suites.Remove(oldName);
				si.name = newName;
				m_suites.Add(newName, si);
			}
		}
	}
}
