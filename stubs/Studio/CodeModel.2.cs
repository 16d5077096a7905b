// Stand-in for the IDE (Visual Studio's automation model host): the code model of C#, C++ and VB
// source (Project.CodeModel, ProjectItem.FileCodeModel), read by a small scanner, not the IDE's parser.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using EnvDTE;

namespace Studio
{
	public partial class FileCodeModelModel
	{
		/// <summary>
		/// The file's top-level elements, scanned from the open document's text, else the file's.
		/// </summary>
		public CodeElementsModel CodeElements
		{
			get
			{
				DocumentModel doc = m_item.DTE.Documents.find(m_item.fullName);
				string text = doc != null ? doc.text : File.ReadAllText(m_item.fullName).Replace("\r\n", "\n");
				return CodeScanner.scan(text, m_language);
			}
		}

		/// <summary>
		/// The innermost element of a kind around a point; null when there is none.
		/// </summary>
		public CodeElementModel CodeElementFromPoint(TextPointModel point, vsCMElement scope)
		{
			return CodeElements.at(point.AbsoluteCharOffset - 1, scope);
		}
	}

	public abstract partial class ProjectModel
	{
		public CodeModelModel CodeModel
		{
			get { return new CodeModelModel(this); }
		}
	}

	/// <summary>
	/// A project's code model: the top-level elements of its source files. C++ member functions
	/// defined outside their class (A::f) belong to the class, so they are not listed here.
	/// </summary>
	public class CodeModelModel : Model
	{
		private ProjectModel m_project;

		public CodeModelModel(ProjectModel project) : base(typeof(EnvDTE.CodeModel))
		{
			m_project = project;
		}

		public CodeElementsModel CodeElements
		{
			get
			{
				CodeElementsModel all = new CodeElementsModel();
				collect(m_project.ProjectItems, all);
				return all;
			}
		}

		private static void collect(ProjectItemsModel items, CodeElementsModel all)
		{
			foreach (ProjectItemModel item in items.items)
			{
				collect(item.ProjectItems, all);
				if (item.FileCodeModel != null)
					foreach (CodeElementModel e in item.FileCodeModel.CodeElements.items)
						if (e.Name == e.FullName || e.FullName.IndexOf("::") < 0)
							all.items.Add(e);
			}
		}
	}

	public class CodeElementsModel : ListModel
	{
		public CodeElementsModel() : base(typeof(EnvDTE.CodeElements)) {}

		/// <summary>
		/// The innermost element of a kind around a 0-based offset, or null.
		/// </summary>
		public CodeElementModel at(int offset, vsCMElement kind)
		{
			foreach (CodeElementModel e in items)
				if (e.start <= offset && offset < e.end)
				{
					CodeElementModel inner = e.Members.at(offset, kind);
					return inner != null ? inner : e.Kind == kind ? e : null;
				}
			return null;
		}
	}

	/// <summary>
	/// A namespace, class, function or property, with its extent in the text (0-based offsets).
	/// </summary>
	public class CodeElementModel : Model
	{
		private vsCMElement m_kind;
		private string m_name;
		private string m_fullName;
		private vsCMAccess m_access;
		private vsCMFunction m_functionKind = vsCMFunction.vsCMFunctionFunction;
		private CodeElementsModel m_members = new CodeElementsModel();
		public int start;
		public int end;

		public CodeElementModel(vsCMElement kind, string name, string fullName, vsCMAccess access, int start)
			: base(kind == vsCMElement.vsCMElementClass ? typeof(CodeClass) : kind == vsCMElement.vsCMElementFunction ? typeof(CodeFunction)
				: kind == vsCMElement.vsCMElementProperty ? typeof(CodeProperty) : typeof(CodeNamespace), typeof(CodeElement))
		{
			m_kind = kind;
			m_name = name;
			m_fullName = fullName;
			m_access = access;
			this.start = start;
			end = start;
		}

		#region served members
		public vsCMElement Kind { get { return m_kind; } }
		public string Name { get { return m_name; } }
		public string FullName { get { return m_fullName; } }
		public vsCMInfoLocation InfoLocation { get { return vsCMInfoLocation.vsCMInfoLocationProject; } }
		public bool IsCodeType { get { return m_kind == vsCMElement.vsCMElementClass; } }
		public CodeElementsModel Members { get { return m_members; } }
		public CodeElementsModel Children { get { return m_members; } }
		public vsCMAccess Access { get { return m_access; } }

		public vsCMFunction FunctionKind
		{
			get { return m_functionKind; }
			set { m_functionKind = value; }
		}
		#endregion
	}

	/// <summary>
	/// Finds namespaces, classes, functions and properties in source text: by braces and the text
	/// before them (C#, C++), or by block keywords (VB). Comments, strings and preprocessor lines are
	/// blanked first, keeping the offsets.
	/// </summary>
	public class CodeScanner
	{
		private static Regex NAMESPACE = new Regex(@"^namespace\s+([\w.]+)$");
		private static Regex CLASS = new Regex(@"^(?:\w+\s+)*class\s+(\w+)");
		private static Regex FUNCTION_NAME = new Regex(@"([~\w:]+)\s*$");
		private static Regex PROPERTY = new Regex(@"^(?:[\w<>.]+\s+)+(\w+)$");
		private static Regex NOT_PROPERTY = new Regex(@"\b(enum|struct|interface|delegate|event)\b");
		private static Regex ACCESS = new Regex(@"\b(public|private|protected|internal|friend)\b", RegexOptions.IgnoreCase);
		private static Regex CPP_LABEL = new Regex(@"\b(public|private|protected)\s*:(?!:)");
		private static Regex ATTRIBUTE = new Regex(@"^\s*\[[^\]]*\]");
		private static Regex VB_OPEN = new Regex(@"^((?:(?:Public|Private|Protected|Friend|Shared|Overrides|Overridable|NotOverridable|Overloads|Shadows|MustInherit|NotInheritable|ReadOnly|WriteOnly|Default|Partial)\s+)*)(Namespace|Class|Module|Structure|Interface|Enum|Function|Sub|Property)\s+(\w+)", RegexOptions.IgnoreCase);
		private static Regex VB_END = new Regex(@"^End\s+(Namespace|Class|Module|Structure|Interface|Enum|Function|Sub|Property)\b", RegexOptions.IgnoreCase);

		/// <summary>
		/// The top-level elements of a text in a language (a vsCMLanguage GUID).
		/// </summary>
		public static CodeElementsModel scan(string text, string language)
		{
			bool vb = language == CodeModelLanguageConstants.vsCMLanguageVB;
			string t = blank(text, vb);
			return vb ? scanVB(t) : scanBraces(t, language == CodeModelLanguageConstants.vsCMLanguageVC);
		}

		#region C# and C++
		private static CodeElementsModel scanBraces(string t, bool cpp)
		{
			CodeElementsModel top = new CodeElementsModel();
			Stack open = new Stack();	// the namespaces and classes around the point
			Hashtable access = new Hashtable();	// a C++ class's current access label
			int head = 0;
			int skip = 0;
			CodeElementModel skipped = null;
			for (int i = 0; i < t.Length; i++)
			{
				char c = t[i];
				if (skip > 0)
				{
					if (c == '{')
						skip++;
					else if (c == '}' && --skip == 0)
					{
						if (skipped != null)
							skipped.end = i + 1;
						head = i + 1;
					}
					continue;
				}
				if (c != '{' && c != '}' && c != ';')
					continue;
				CodeElementModel parent = open.Count > 0 ? (CodeElementModel) open.Peek() : null;
				CodeElementModel e = null;
				if (c != '}')
				{
					string h = t.Substring(head, i - head);
					Match label = null;
					foreach (Match m in CPP_LABEL.Matches(h))
						label = m;
					if (cpp && label != null && parent != null)
					{
						access[parent] = accessOf(label.Groups[1].Value, vsCMAccess.vsCMAccessPrivate);
						head += label.Index + label.Length;
						h = h.Substring(label.Index + label.Length);
					}
					while (ATTRIBUTE.IsMatch(h))
						h = ATTRIBUTE.Replace(h, "", 1);
					int start = i - h.TrimStart().Length;
					e = element(h.Trim().Replace('\n', ' '), parent, cpp, c == '{', start, access);
					if (e != null)
						(parent != null ? parent.Members : top).items.Add(e);
				}
				if (c == '{')
				{
					if (e != null && e.Kind != vsCMElement.vsCMElementFunction && e.Kind != vsCMElement.vsCMElementProperty)
						open.Push(e);
					else
					{
						skip = 1;
						skipped = e;
					}
				}
				else if (c == '}' && open.Count > 0)
					((CodeElementModel) open.Pop()).end = i + 1;
				else if (e != null)
					e.end = i + 1;
				head = i + 1;
			}
			return top;
		}

		/// <summary>
		/// The element a head of text declares before a brace (or, in a class, before a semicolon:
		/// a function declaration); null for anything else.
		/// </summary>
		private static CodeElementModel element(string h, CodeElementModel parent, bool cpp, bool brace, int start, Hashtable access)
		{
			bool inClass = parent != null && parent.Kind == vsCMElement.vsCMElementClass;
			if (!brace && !inClass)
				return null;
			string sep = cpp ? "::" : ".";
			string prefix = parent == null ? "" : parent.FullName + sep;
			Match m = NAMESPACE.Match(h);
			if (brace && m.Success)
				return new CodeElementModel(vsCMElement.vsCMElementNamespace, m.Groups[1].Value, prefix + m.Groups[1].Value, vsCMAccess.vsCMAccessPublic, start);
			m = CLASS.Match(h);
			if (brace && m.Success)
			{
				CodeElementModel c = new CodeElementModel(vsCMElement.vsCMElementClass, m.Groups[1].Value, prefix + m.Groups[1].Value,
					accessOf(h, inClass ? vsCMAccess.vsCMAccessPrivate : vsCMAccess.vsCMAccessProject), start);
				access[c] = vsCMAccess.vsCMAccessPrivate;
				return c;
			}
			vsCMAccess a = cpp ? (inClass ? (vsCMAccess) access[parent] : vsCMAccess.vsCMAccessPublic)
				: accessOf(h, inClass ? vsCMAccess.vsCMAccessPrivate : vsCMAccess.vsCMAccessProject);
			int paren = h.IndexOf('(');
			if (paren > 0 && h.Substring(0, paren).IndexOf('=') < 0)
			{
				m = FUNCTION_NAME.Match(h.Substring(0, paren));
				if (!m.Success)
					return null;
				string written = m.Groups[1].Value;
				string[] parts = written.Split(new string[] { "::" }, StringSplitOptions.None);
				string name = parts[parts.Length - 1];
				CodeElementModel f = new CodeElementModel(vsCMElement.vsCMElementFunction, name, prefix + written, a, start);
				string owner = parts.Length > 1 ? parts[parts.Length - 2] : inClass ? parent.Name : null;
				if (name.StartsWith("~"))
					f.FunctionKind = vsCMFunction.vsCMFunctionDestructor;
				else if (name == owner)
					f.FunctionKind = vsCMFunction.vsCMFunctionConstructor;
				return f;
			}
			m = PROPERTY.Match(h);
			if (brace && inClass && !cpp && m.Success && h.IndexOf('=') < 0 && !NOT_PROPERTY.IsMatch(h))
				return new CodeElementModel(vsCMElement.vsCMElementProperty, m.Groups[1].Value, prefix + m.Groups[1].Value, a, start);
			return null;
		}
		#endregion

		#region VB
		private static CodeElementsModel scanVB(string t)
		{
			CodeElementsModel top = new CodeElementsModel();
			Stack open = new Stack();	// the namespaces and classes around the line
			CodeElementModel member = null;
			string memberEnd = null;	// the block keyword that ends the member or other block being skipped
			int offset = 0;
			foreach (string line in t.Split('\n'))
			{
				int start = offset;
				offset += line.Length + 1;
				string l = line.Trim();
				Match end = VB_END.Match(l);
				if (memberEnd != null)
				{
					if (end.Success && String.Compare(end.Groups[1].Value, memberEnd, true) == 0)
					{
						if (member != null)
							member.end = offset;
						member = null;
						memberEnd = null;
					}
					continue;
				}
				if (end.Success && open.Count > 0)
				{
					((CodeElementModel) open.Pop()).end = offset;
					continue;
				}
				Match m = VB_OPEN.Match(l);
				if (!m.Success)
					continue;
				CodeElementModel parent = open.Count > 0 ? (CodeElementModel) open.Peek() : null;
				string keyword = m.Groups[2].Value.ToLower();
				string name = m.Groups[3].Value;
				string fullName = parent == null ? name : parent.FullName + "." + name;
				vsCMAccess a = accessOf(m.Groups[1].Value, parent == null ? vsCMAccess.vsCMAccessProject : vsCMAccess.vsCMAccessPublic);
				CodeElementModel e = null;
				if (keyword == "namespace")
					e = new CodeElementModel(vsCMElement.vsCMElementNamespace, name, fullName, a, start);
				else if (keyword == "class")
					e = new CodeElementModel(vsCMElement.vsCMElementClass, name, fullName, a, start);
				else if (keyword == "function" || keyword == "sub")
				{
					e = new CodeElementModel(vsCMElement.vsCMElementFunction, name, fullName, a, start);
					if (keyword == "sub")
						e.FunctionKind = String.Compare(name, "New", true) == 0 ? vsCMFunction.vsCMFunctionConstructor : vsCMFunction.vsCMFunctionSub;
				}
				else if (keyword == "property")
					e = new CodeElementModel(vsCMElement.vsCMElementProperty, name, fullName, a, start);
				if (e != null)
					(parent != null ? parent.Members : top).items.Add(e);
				if (keyword == "namespace" || keyword == "class")
					open.Push(e);
				else
				{
					member = e;
					memberEnd = keyword;
				}
			}
			return top;
		}
		#endregion

		private static vsCMAccess accessOf(string text, vsCMAccess otherwise)
		{
			Match m = ACCESS.Match(text);
			switch (m.Success ? m.Groups[1].Value.ToLower() : "")
			{
				case "public": return vsCMAccess.vsCMAccessPublic;
				case "private": return vsCMAccess.vsCMAccessPrivate;
				case "protected": return vsCMAccess.vsCMAccessProtected;
				case "internal": case "friend": return vsCMAccess.vsCMAccessProject;
			}
			return otherwise;
		}

		/// <summary>
		/// The text with comments, string and character literals (and, but for VB, preprocessor lines)
		/// turned into spaces; line ends stay.
		/// </summary>
		private static string blank(string text, bool vb)
		{
			char[] r = text.ToCharArray();
			bool lineStart = true;
			for (int i = 0; i < r.Length; i++)
			{
				char c = r[i];
				int to = -1;	// the last character to blank
				if (vb && c == '\'' || !vb && (c == '#' && lineStart || c == '/' && i + 1 < r.Length && r[i + 1] == '/'))
					to = (text.IndexOf('\n', i) < 0 ? r.Length : text.IndexOf('\n', i)) - 1;
				else if (!vb && c == '/' && i + 1 < r.Length && r[i + 1] == '*')
					to = text.IndexOf("*/", i + 2) < 0 ? r.Length - 1 : text.IndexOf("*/", i + 2) + 1;
				else if (c == '"' || !vb && c == '\'')
				{
					to = i + 1;
					while (to < r.Length && r[to] != c && r[to] != '\n')
						to += !vb && r[to] == '\\' ? 2 : 1;
					to = Math.Min(to, r.Length - 1);
				}
				lineStart = c == '\n' || lineStart && Char.IsWhiteSpace(c);
				for (int k = i; k <= to; k++)
					if (r[k] != '\n')
						r[k] = ' ';
				i = Math.Max(i, to);
			}
			return new string(r);
		}
	}
}
