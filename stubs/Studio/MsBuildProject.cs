// Stand-in for the IDE (Visual Studio's automation model host): C# and VB projects read from and
// written back to their MSBuild files.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace Studio
{
	public class MsBuildProjectModel : ProjectModel
	{
		private const string MSBUILD_NS = "http://schemas.microsoft.com/developer/msbuild/2003";
		private static Regex CONDITION = new Regex("==\\s*'([^'|]*)(?:\\|([^']*))?'");

		private XmlDocument m_doc = new XmlDocument();
		private VSProjectModel m_object;
		private Hashtable m_elements = new Hashtable();

		public MsBuildProjectModel(SolutionModel solution, string kind, string fullName, string guid)
			: base(solution, kind, fullName, guid)
		{
			m_object = new VSProjectModel(this);
			m_doc.PreserveWhitespace = true;
			m_doc.Load(m_fullName);
			foreach (XmlElement group in elements("PropertyGroup"))
			{
				string condition = group.GetAttribute("Condition");
				Hashtable values = m_properties.values;
				if (condition != "")
				{
					Match m = CONDITION.Match(condition);
					if (!m.Success)
						continue;
					ConfigurationModel config = configuration(m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value : "Any CPU");
					values = config.Properties.values;
					m_elements[config] = group;
				}
				foreach (XmlNode n in group.ChildNodes)
					if (n is XmlElement)
						values[n.LocalName] = n.InnerText;
			}
			if (m_configurations.items.Count == 0)
				foreach (string name in new string[] { "Debug", "Release" })
					configuration(name, "Any CPU").Properties.values["OutputPath"] = "bin\\" + name + "\\";
			foreach (XmlElement group in elements("ItemGroup"))
				foreach (XmlNode n in group.ChildNodes)
				{
					XmlElement e = n as XmlElement;
					if (e == null || e.GetAttribute("Include") == "")
						continue;
					string include = e.GetAttribute("Include");
					// Only Reference items and the four file item types are read; ProjectReference
					// and other item kinds are skipped, whereas the IDE lists project references
					// among a project's references.
					if (e.LocalName == "Reference")
						m_object.References.items.Add(new ReferenceModel(m_object, include, child(e, "HintPath")));
					else if (e.LocalName == "Compile" || e.LocalName == "None" || e.LocalName == "Content" || e.LocalName == "EmbeddedResource")
					{
						ProjectItemModel item = place(include);
						if (child(e, "SubType") != null)
							item.Properties.values["SubType"] = child(e, "SubType");
						m_elements[item] = e;
					}
				}
			foreach (XmlElement user in elements("UserProperties"))
				foreach (XmlAttribute a in user.Attributes)
					m_globals.load(a.Name, a.Value);
		}

		public override object Object { get { return m_object; } }

		public override object computed(string name)
		{
			if (name == "OutputFileName")
			{
				return m_properties.values["AssemblyName"] + (outputType == "library" ? ".dll" : ".exe");
			}
			return base.computed(name);
		}

		/// <summary>
		/// OutputType as the project file holds it, in lower case; empty when not set.
		/// </summary>
		public string outputType
		{
			get { return format(m_properties.values["OutputType"]).ToLower(); }
		}

		public override ProjectItemModel addFile(string fullName)
		{
			ProjectItemModel item = m_items.find(fullName);
			if (item == null)
				item = place(Paths.relative(directory, fullName));
			m_isDirty = true;
			return item;
		}

		/// <summary>
		/// The item of a path relative to the project, nested in its folders' items.
		/// </summary>
		private ProjectItemModel place(string include)
		{
			string[] parts = include.Split('\\', '/');
			ProjectItemsModel collection = m_items;
			for (int i = 0; i < parts.Length - 1; i++)
				collection = collection.folder(parts[i], ProjectItemModel.FOLDER_KIND).ProjectItems;
			string full = Path.GetFullPath(Path.Combine(directory, Paths.local(include)));
			ProjectItemModel item = collection.find(full);
			if (item == null)
			{
				item = new ProjectItemModel(this, collection, full, ProjectItemModel.FILE_KIND);
				collection.items.Add(item);
			}
			return item;
		}

		private ConfigurationModel configuration(string name, string platform)
		{
			foreach (ConfigurationModel c in m_configurations.items)
				if (c.ConfigurationName == name && c.PlatformName == platform)
					return c;
			ConfigurationModel n = new ConfigurationModel(this, name, platform, new Hashtable());
			m_configurations.items.Add(n);
			return n;
		}

		#region writing back
		protected override void save()
		{
			XmlElement root = m_doc.DocumentElement;
			XmlElement main = null;
			foreach (XmlElement g in elements("PropertyGroup"))
				if (g.GetAttribute("Condition") == "")
				{
					main = g;
					break;
				}
			if (main == null)
				main = add(root, "PropertyGroup");
			setValues(main, m_properties.values);
			foreach (ConfigurationModel c in m_configurations.items)
			{
				XmlElement g = m_elements[c] as XmlElement;
				if (g == null)
				{
					g = add(root, "PropertyGroup");
					g.SetAttribute("Condition", " '$(Configuration)|$(Platform)' == '" + c.ConfigurationName + "|" + c.PlatformName.Replace(" ", "") + "' ");
					m_elements[c] = g;
				}
				setValues(g, c.Properties.values);
			}
			XmlElement items = null;
			saveItems(m_items, ref items);
			foreach (ReferenceModel r in m_object.References.items)
				if (!r.saved)
				{
					if (items == null)
						items = add(root, "ItemGroup");
					XmlElement e = add(items, "Reference");
					e.SetAttribute("Include", r.Name);
					if (r.hintPath != null)
						add(e, "HintPath").InnerText = r.hintPath;
					r.saved = true;
				}
			saveGlobals(root);
			m_doc.Save(m_fullName);
		}

		private void saveItems(ProjectItemsModel collection, ref XmlElement group)
		{
			foreach (ProjectItemModel item in collection.items)
			{
				if (item.Kind != ProjectItemModel.FILE_KIND)
				{
					saveItems(item.ProjectItems, ref group);
					continue;
				}
				XmlElement e = m_elements[item] as XmlElement;
				if (e == null)
				{
					if (group == null)
						group = add(m_doc.DocumentElement, "ItemGroup");
					e = add(group, FileCodeModelModel.languageOf(item.fullName) != null ? "Compile" : "None");
					e.SetAttribute("Include", Paths.relative(directory, item.fullName));
					m_elements[item] = e;
				}
				object subType = item.Properties.values["SubType"];
				if (subType != null)
				{
					XmlElement s = (XmlElement) (e.SelectSingleNode("*[local-name()='SubType']") ?? add(e, "SubType"));
					s.InnerText = subType.ToString();
				}
			}
		}

		private void saveGlobals(XmlElement root)
		{
			XmlElement user = null;
			foreach (XmlElement u in elements("UserProperties"))
				user = u;
			if (user == null)
			{
				XmlElement ext = add(root, "ProjectExtensions");
				user = add(add(ext, "VisualStudio"), "UserProperties");
			}
			user.Attributes.RemoveAll();
			foreach (string name in m_globals.names)
				if (m_globals.get_VariablePersists(name))
					user.SetAttribute(name, m_globals.get_VariableValue(name) as string);
		}

		private void setValues(XmlElement group, Hashtable values)
		{
			foreach (DictionaryEntry v in values)
			{
				XmlElement e = (XmlElement) group.SelectSingleNode("*[local-name()='" + v.Key + "']");
				if (e == null)
					e = add(group, (string) v.Key);
				e.InnerText = format(v.Value);
			}
		}

		private static string format(object value)
		{
			if (value is bool)
				return (bool) value ? "true" : "false";
			if (value is VSLangProj.prjOutputType)
			{
				switch ((VSLangProj.prjOutputType) value)
				{
					case VSLangProj.prjOutputType.prjOutputTypeLibrary: return "Library";
					case VSLangProj.prjOutputType.prjOutputTypeWinExe: return "WinExe";
				}
				return "Exe";
			}
			return value == null ? "" : value.ToString();
		}

		private XmlElement add(XmlElement parent, string name)
		{
			XmlElement e = m_doc.CreateElement(name, m_doc.DocumentElement.NamespaceURI);
			parent.AppendChild(e);
			return e;
		}
		#endregion

		private ArrayList elements(string localName)
		{
			ArrayList list = new ArrayList();
			foreach (XmlNode n in m_doc.SelectNodes("//*[local-name()='" + localName + "']"))
				list.Add(n);
			return list;
		}

		private static string child(XmlElement e, string localName)
		{
			XmlNode n = e.SelectSingleNode("*[local-name()='" + localName + "']");
			return n == null ? null : n.InnerText;
		}
	}

	/// <summary>
	/// A C# or VB project's language object.
	/// </summary>
	public class VSProjectModel : Model
	{
		private MsBuildProjectModel m_project;
		private ReferencesModel m_references;

		/// <summary>
		/// Only Project, References and DTE are served here; the real VSProject also offers members
		/// such as Imports and BuildManager.
		/// </summary>
		public VSProjectModel(MsBuildProjectModel project) : base(typeof(VSLangProj.VSProject))
		{
			m_project = project;
			m_references = new ReferencesModel(this);
		}

		public MsBuildProjectModel Project { get { return m_project; } }
		public ReferencesModel References { get { return m_references; } }
		public DteModel DTE { get { return m_project.DTE; } }
	}

	public class ReferencesModel : ListModel
	{
		private VSProjectModel m_owner;

		public ReferencesModel(VSProjectModel owner) : base(typeof(VSLangProj.References))
		{
			m_owner = owner;
		}

		public MsBuildProjectModel ContainingProject { get { return m_owner.Project; } }

		/// <summary>
		/// An assembly by path (kept as a hint path) or by name.
		/// </summary>
		public ReferenceModel Add(string path)
		{
			string local = Paths.local(path);
			bool isFile = File.Exists(local);
			string name = isFile ? Path.GetFileNameWithoutExtension(local) : path;
			foreach (ReferenceModel r in items)
				if (r.Name == name)
					return r;
			ReferenceModel n = new ReferenceModel(m_owner, name, isFile ? Paths.relative(m_owner.Project.directory, local) : null);
			n.saved = false;
			items.Add(n);
			m_owner.Project.IsDirty = true;
			return n;
		}
	}

	public class ReferenceModel : Model
	{
		private VSProjectModel m_owner;
		private string m_name;
		private string m_hintPath;
		private bool m_saved = true;

		public ReferenceModel(VSProjectModel owner, string include, string hintPath) : base(typeof(VSLangProj.Reference))
		{
			m_owner = owner;
			m_name = include.Split(',')[0];
			m_hintPath = hintPath;
		}

		public string Name { get { return m_name; } }
		/// <summary>
		/// With no hint path, Path gives the bare assembly name, whereas the real Reference.Path
		/// holds the full path of the resolved file.
		/// </summary>
		public string Path { get { return m_hintPath == null ? m_name : System.IO.Path.Combine(m_owner.Project.directory, Paths.local(m_hintPath)); } }
		public MsBuildProjectModel ContainingProject { get { return m_owner.Project; } }

		public string hintPath { get { return m_hintPath; } }

		public bool saved
		{
			get { return m_saved; }
			set { m_saved = value; }
		}
	}
}
