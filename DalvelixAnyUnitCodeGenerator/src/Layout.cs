using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Dalvelix.AnyUnit.CodeGenerator {
	using System.IO;
	using System.Text;

	/// <summary>Represents a template directory - it can load files from some directory
	/// and can give all needed information (templates) about it to the TestProducer component</summary>
	public class Layout {
		private string m_name;
		private string m_description;
		private ArrayList m_files = null;
		private SortedList m_tmpls = null;
		private SortedList m_suite_tmpls = null;

		/// <summary>Constructs the new layout object based on the specified directory</summary>
		/// <param name="srcDir">The templates directory</param>
		public Layout(string srcDir) {
			m_files = new ArrayList();
			m_tmpls = new SortedList();
			m_suite_tmpls = new SortedList();
			// GetFullPath first so a trailing separator or "." still yields the folder's own name.
			m_name = Path.GetFileName(Path.GetFullPath(srcDir));
			string descTxt = Path.Combine(srcDir, "layout.txt");
			if (File.Exists(descTxt)) {
				StreamReader descr = new StreamReader(descTxt);
				m_description = descr.ReadToEnd();
				descr.Close();
			}
			
			// Any template file whose path contains a $...$ pair is skipped here; it is a file to
			// be rendered under a substituted name, not a fragment.
			Regex reg = new Regex(@"\$.*?\$", RegexOptions.IgnoreCase);
			string[] tmpls = Directory.GetFiles(srcDir, "*.tmpl");
			foreach (string tmp in tmpls) {
				if (!reg.Match(tmp).Success) {
					using (StreamReader rd = new StreamReader(tmp, Encoding.ASCII)) {
						string name = Path.GetFileNameWithoutExtension(tmp);
						string tmpl = rd.ReadToEnd();
						// Keys are upper-cased, so lookups are case-insensitive; two files whose names
						// differ only in case make Add throw.
						m_tmpls.Add(name.ToUpper(), tmpl);
					}
				}
			}

			string[] suite_tmpls = Directory.GetFiles(srcDir, "*.suite");
			foreach (string tmp in suite_tmpls) {
				if (!reg.Match(tmp).Success) {
					using (StreamReader rd = new StreamReader(tmp, Encoding.ASCII)) {
						string name = Path.GetFileNameWithoutExtension(tmp);
						string tmpl = rd.ReadToEnd();
						m_suite_tmpls.Add(name.ToUpper(), tmpl);
					}
				}
			}
		
			// Everything except layout.txt and the .tmpl/.suite fragments, including $-named
			// files, becomes a file to render.
			string[] oth = Directory.GetFiles(srcDir, "*.*");
			foreach (string s in oth) {
				if (!Path.GetFileName(s).ToUpper().Equals("layout.txt".ToUpper())) {
					string ex = Path.GetExtension(s);
					if (!ex.ToUpper().Equals(".tmpl".ToUpper()) && !ex.ToUpper().Equals(".suite".ToUpper())) {
						m_files.Add(s);
					}
				}
			}
		}
		
		/// <summary>All files in the directory</summary>
		public ArrayList allFiles {
			get { return m_files;}
		}
		/// <summary>Checks if the layout has a template with the specified name</summary>
		/// <param name="tmplName">Template name</param>
		public bool hasTemplate(string tmplName) {
			// Callers may pass any case because keys were stored upper-cased.
			return m_tmpls.ContainsKey(tmplName.ToUpper());
		}
		/// <summary>Checks if the layout has a suite template with the specified name</summary>
		/// <param name="tmplName">Template name</param>
		public bool hasSuiteTemplate(string tmplName) {
			return m_suite_tmpls.ContainsKey(tmplName.ToUpper());
		}
		/// <summary>Gets the specified template</summary>
		/// <param name="tmplName">Template name</param>
		public string template(string tmplName) {
			// Returns null for an unknown name rather than throwing.
			return m_tmpls[tmplName.ToUpper()] as string;
		}
		/// <summary>Gets the specified suite template</summary>
		/// <param name="tmplName">Template name</param>
		public string suite_template(string tmplName) {
			return m_suite_tmpls[tmplName.ToUpper()] as string;
		}
		/// <summary>All templates in the layout</summary>
		public string[] templates {
			get { 
				// Names come back upper-cased and sorted, as stored in the SortedList.
				string[] tmpls = new string[m_tmpls.Keys.Count];
				m_tmpls.Keys.CopyTo(tmpls, 0);
				return tmpls;
			}
		}
		/// <summary>All suite templates in the layout</summary>
		public string[] suiteTemplates {
			get { 
				string[] tmpls = new string[m_suite_tmpls.Keys.Count];
				m_suite_tmpls.Keys.CopyTo(tmpls, 0);
				return tmpls;
			}
		}
		public string name {
			get { return m_name;}
		}
		/// <summary>Text from layout.txt file, which is layout description</summary>
		public string description {
			get { return m_description;}
		}
	}
}
