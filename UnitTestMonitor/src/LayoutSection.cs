using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Configuration view of the "layouts" group: the active layout and the solution's own
	/// layout directories.
	/// </summary>
	public class LayoutSection: Section
	{
		private const string ACTIVE_LAYOUT	= "active_layout";
		private const string LAYOUT_DIRS	= "layout_dirs";

		public LayoutSection(Group g): base(g)
		{
		}

		/// <summary>
		/// Folder name of the layout new test code is generated from
		/// </summary>
		public string activeLayout
		{
			get { return this[ACTIVE_LAYOUT]; }
			set { this[ACTIVE_LAYOUT] = value; }
		}

		/// <summary>
		/// Layout directories relative to the solution folder, kept joined with ';'. A missing
		/// value reads as one empty entry, never null.
		/// </summary>
		public string[] layoutDirs
		{
			get { return (this[LAYOUT_DIRS] ?? "").Split(';'); }
			set { this[LAYOUT_DIRS] = string.Join(";", value); }
		}
	}
}
