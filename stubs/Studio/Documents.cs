// Stand-in for the IDE (Visual Studio's automation model host): open documents and the text selection
// in them.
using System;
using System.IO;

namespace Studio
{
	public class DocumentsModel : ListModel
	{
		private DteModel m_dte;
		private DocumentModel m_active = null;

		public DocumentsModel(DteModel dte) : base(typeof(EnvDTE.Documents))
		{
			m_dte = dte;
		}

		/// <summary>
		/// By 1-based position, name or full name.
		/// </summary>
		public override object Item(object index)
		{
			string s = index as string;
			if (s != null)
				foreach (DocumentModel d in items)
					if (d.FullName == Paths.local(s))
						return d;
			return base.Item(index);
		}

		public void SaveAll()
		{
			foreach (DocumentModel d in items)
				if (!d.Saved)
					d.Save(d.FullName);
		}

		/// <summary>
		/// The document of a file, opened (and made active) when it is not open yet.
		/// </summary>
		public DocumentModel open(string fileName)
		{
			string full = Path.GetFullPath(fileName);
			DocumentModel doc = find(full);
			if (doc == null)
			{
				doc = new DocumentModel(m_dte, full);
				items.Add(doc);
			}
			m_active = doc;
			return doc;
		}

		public DocumentModel find(string fullName)
		{
			foreach (DocumentModel d in items)
				if (d.FullName == fullName)
					return d;
			return null;
		}

		public DocumentModel active
		{
			get { return m_active; }
			set { m_active = value; }
		}
	}

	/// <summary>
	/// A text file open in the IDE; its text lives here until saved.
	/// </summary>
	public class DocumentModel : Model
	{
		private DteModel m_dte;
		private string m_fullName;
		private string m_text;
		private bool m_saved = true;
		private TextSelectionModel m_selection;
		private WindowModel m_window;

		public DocumentModel(DteModel dte, string fullName) : base(typeof(EnvDTE.Document))
		{
			m_dte = dte;
			m_fullName = fullName;
			m_text = File.Exists(fullName) ? File.ReadAllText(fullName).Replace("\r\n", "\n") : "";
			m_selection = new TextSelectionModel(this);
			m_window = new WindowModel(dte, this);
		}

		public string FullName { get { return m_fullName; } }
		public string Name { get { return Path.GetFileName(m_fullName); } }
		public string Kind { get { return "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}"; } }
		public TextSelectionModel Selection { get { return m_selection; } }
		public DteModel DTE { get { return m_dte; } }

		public bool Saved
		{
			get { return m_saved; }
			set { m_saved = value; }
		}

		public ProjectItemModel ProjectItem
		{
			get { return m_dte.Solution.findItem(m_fullName); }
		}

		public EnvDTE.vsSaveStatus Save(string fileName)
		{
			string target = fileName == null || fileName == "" ? m_fullName : Path.GetFullPath(Paths.local(fileName));
			File.WriteAllText(target, m_text);
			m_saved = true;
			return EnvDTE.vsSaveStatus.vsSaveSucceeded;
		}

		public void Activate()
		{
			m_dte.Documents.active = this;
			m_dte.activeWindow = m_window;
		}

		public void Close(EnvDTE.vsSaveChanges save)
		{
			if (save == EnvDTE.vsSaveChanges.vsSaveChangesYes && !m_saved)
				Save(m_fullName);
			m_dte.Documents.items.Remove(this);
			if (m_dte.Documents.active == this)
				m_dte.Documents.active = null;
			if (m_dte.activeWindow == m_window)
				m_dte.activeWindow = null;
		}

		public string text
		{
			get { return m_text; }
			set
			{
				m_text = value;
				m_saved = false;
			}
		}

		public WindowModel window { get { return m_window; } }
	}

	/// <summary>
	/// The selection in a document: two 1-based character offsets into its text (line ends count one).
	/// </summary>
	public class TextSelectionModel : Model
	{
		private DocumentModel m_document;
		private int m_anchor = 1;
		private int m_active = 1;

		public TextSelectionModel(DocumentModel document) : base(typeof(EnvDTE.TextSelection))
		{
			m_document = document;
		}

		public TextPointModel TopPoint { get { return new TextPointModel(m_document, Math.Min(m_anchor, m_active)); } }
		public TextPointModel BottomPoint { get { return new TextPointModel(m_document, Math.Max(m_anchor, m_active)); } }
		public TextPointModel ActivePoint { get { return new TextPointModel(m_document, m_active); } }
		public int TopLine { get { return TopPoint.Line; } }
		public int BottomLine { get { return BottomPoint.Line; } }
		public int CurrentLine { get { return ActivePoint.Line; } }

		public string Text
		{
			get
			{
				int top = Math.Min(m_anchor, m_active);
				return m_document.text.Substring(top - 1, Math.Max(m_anchor, m_active) - top);
			}
		}

		public void MoveToDisplayColumn(int line, int column, bool extend)
		{
			// display columns start at 1; 0 stays on the line's start
			m_active = TextPointModel.offsetOf(m_document.text, line, Math.Max(column, 1));
			if (!extend)
				m_anchor = m_active;
		}

		public void MoveToLineAndOffset(int line, int offset, bool extend)
		{
			MoveToDisplayColumn(line, offset, extend);
		}

		public void GotoLine(int line, bool select)
		{
			MoveToDisplayColumn(line, 1, false);
			if (select)
				SelectLine();
		}

		/// <summary>
		/// Selects the line of the active point with its line end.
		/// </summary>
		public void SelectLine()
		{
			int line = ActivePoint.Line;
			m_anchor = TextPointModel.offsetOf(m_document.text, line, 1);
			m_active = TextPointModel.offsetOf(m_document.text, line + 1, 1);
		}
	}

	/// <summary>
	/// A point in a document's text, served as a text, virtual or edit point.
	/// </summary>
	public class TextPointModel : Model
	{
		private DocumentModel m_document;
		private int m_offset;

		public TextPointModel(DocumentModel document, int offset)
			: base(typeof(EnvDTE.VirtualPoint), typeof(EnvDTE.TextPoint), typeof(EnvDTE.EditPoint))
		{
			m_document = document;
			m_offset = offset;
		}

		public int AbsoluteCharOffset { get { return m_offset; } }

		public int Line
		{
			get
			{
				string t = m_document.text;
				int line = 1;
				for (int i = 0; i < m_offset - 1 && i < t.Length; i++)
					if (t[i] == '\n')
						line++;
				return line;
			}
		}

		public int LineCharOffset
		{
			get { return m_offset - offsetOf(m_document.text, Line, 1) + 1; }
		}

		public TextPointModel CreateEditPoint()
		{
			return new TextPointModel(m_document, m_offset);
		}

		/// <summary>
		/// The 1-based offset of a line and column, kept inside the text.
		/// </summary>
		public static int offsetOf(string text, int line, int column)
		{
			int i = 0;
			for (int l = 1; l < line && i < text.Length; i++)
				if (text[i] == '\n')
					l++;
			int end = text.IndexOf('\n', i);
			if (end < 0)
				end = text.Length;
			return Math.Min(i + column, end + 1);
		}
	}
}
