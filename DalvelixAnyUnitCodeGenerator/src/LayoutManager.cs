using System;
using System.Collections;
using System.IO;

namespace Dalvelix.AnyUnit.CodeGenerator {
	
	/// <summary>Class to manipulate the layouts directories. It can search for layouts and
	/// shield the client from the underlying directory structure.
	/// Manages the local and solution specified directories. 
	/// </summary>
	public class LayoutManager {
		private string m_rootLayoutDir;
		private ArrayList m_local_dirs = null;
		private ArrayList m_solution_dirs = null;
		private SortedList m_layouts = null;

		public LayoutManager(string rootLayoutDir) {
			m_rootLayoutDir = rootLayoutDir;
			m_layouts = new SortedList();
			m_local_dirs = new ArrayList();
			m_solution_dirs = new ArrayList();
			mount(rootLayoutDir);
		}
		public LayoutManager(string rootLayoutDir, string[] localLayouts) : this(rootLayoutDir) {
			readLocalLayouts(localLayouts);
		}
		
		public Layout this[string layoutName] {
			get {
				// A fresh Layout is read from disk on every access; null when the name is unknown
				// or its folder has since gone.
				string path = m_layouts[layoutName] as string;
				if (path != null && Directory.Exists(path)) {
					return new Layout(path);
				}
				return null;
			}
		}
		
		public string[] layouts {
			get {
				string[] l = new string[m_layouts.Count];
				m_layouts.Keys.CopyTo(l, 0);
				return l;
			}
		}

		private bool mount(string dirName) {
			try {
				string[] dirs = Directory.GetDirectories(dirName);
				foreach (string dir in dirs) {
					if (isLayoutDir(dir)) {
						// Keyed by folder name only, so a later mount of a same-named layout
						// replaces the earlier path.
						m_layouts[Path.GetFileName(dir)] = Path.GetFullPath(dir);
					}
				}
			} catch (Exception) {
				return false;
			}

			return true;
		}
		private bool isLayoutDir(string srcDir) {
			// A subfolder counts as a layout only if it holds layout.txt.
			string descTxt = Path.Combine(srcDir, "layout.txt");
			if (File.Exists(descTxt)) {
				return true;
			}
			
			return false;
		}
		private bool unmount(string dirName) {
			try {
				string[] dirs = Directory.GetDirectories(dirName);
				string nm;
				foreach (string dir in dirs) {
					nm = Path.GetFileName(dir);
					// Removes by name, which can drop an entry that another mounted directory
					// supplied.
					if (m_layouts.Contains(nm)) {
						m_layouts.Remove(nm);
					}				
				}
			} catch (Exception) {
				return false;
			}
			return true;
		}
		
		/// <summary>Adds a local layout directory. Each directory should contain
		/// subdirectories which are layout directories</summary>	
		public bool addLocalDir(string localPath) {
			try {
				// Full paths are compared, so two spellings of one folder are added only once.
				string full = Path.GetFullPath(localPath);
				if (m_local_dirs.Contains(full)) {
					return false;
				}
				
				m_local_dirs.Add(full);
				mount(full);
				return true;
			} catch {
				return false;
			}
		}
		/// <summary>Adds a solution based layout directory. Each directory should contain
		/// subdirectories which are layout directories</summary>	
		public bool addSolutionDir(string path, string solutionDir) {
			// Duplicates are checked on the relative path as given, while mounting uses it
			// combined with solutionDir.
			if (m_solution_dirs.Contains(path)) {
				return false;
			}
			
			m_solution_dirs.Add(path);
			mount(Path.Combine(solutionDir, path));
			
			return true;
		}

		/// <summary>
		///	Adds locally specified layout directories. Called on program startup.
		/// </summary>
		public void readLocalLayouts(string[] localLayouts) {
			if (localLayouts != null) {
				foreach (string location in localLayouts) {
					addLocalDir(location);
				}
			}
		}
		
		public string[] solutionDirs {
			get { return m_solution_dirs.ToArray(typeof(string)) as string[];}
		}
		public string[] localDirs {
			get { return m_local_dirs.ToArray(typeof(string)) as string[];}
		}
		public string rootDir {
			get { return m_rootLayoutDir;}
		}
	}
}
