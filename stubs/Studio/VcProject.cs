// Stand-in for the IDE (Visual Studio's automation model host): C++ projects read from and written
// back to their .vcproj files.
using System;
using System.Collections;
using System.IO;
using System.Xml;
using VCP = Microsoft.VisualStudio.VCProjectEngine;

namespace Studio
{
	/// <summary>
	/// A C++ project as the solution sees it; its Object is the VCProject.
	/// </summary>
	public class VcProjectModel : ProjectModel
	{
		public static readonly string[] TOOLS = { "VCCLCompilerTool", "VCLinkerTool", "VCLibrarianTool" };

		private XmlDocument m_doc = new XmlDocument();
		private VcProjectObjectModel m_object;
		private ArrayList m_references = new ArrayList();

		public VcProjectModel(SolutionModel solution, string fullName, string guid) : base(solution, CPP_KIND, fullName, guid)
		{
			m_object = new VcProjectObjectModel(this);
			m_doc.Load(m_fullName);
			XmlElement root = m_doc.DocumentElement;
			if (root.GetAttribute("Name") != "")
				m_name = root.GetAttribute("Name");
			foreach (XmlElement c in root.SelectNodes("Configurations/Configuration"))
			{
				VcConfigurationModel config = new VcConfigurationModel(this, c.GetAttribute("Name"));
				load(config.bag, c);
				foreach (XmlElement t in c.SelectNodes("Tool"))
					load(config.tool(t.GetAttribute("Name")).bag, t);
				foreach (XmlElement d in c.SelectNodes("DebugSettings"))
					load(config.debugSettings.bag, d);
				m_object.configurations.items.Add(config);
				m_configurations.items.Add(new ConfigurationModel(this, config.ConfigurationName, config.platform, new Hashtable()));
			}
			foreach (XmlElement r in root.SelectNodes("References/AssemblyReference"))
				m_references.Add(r.GetAttribute("RelativePath"));
			foreach (XmlElement f in root.SelectNodes("Files"))
				loadFiles(f, m_items);
			foreach (XmlElement g in root.SelectNodes("Globals/Global"))
				m_globals.load(g.GetAttribute("Name"), g.GetAttribute("Value"));
		}

		public override object Object { get { return m_object; } }

		public ArrayList references { get { return m_references; } }

		private void loadFiles(XmlElement parent, ProjectItemsModel collection)
		{
			foreach (XmlNode n in parent.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null)
					continue;
				if (e.Name == "Filter")
				{
					ProjectItemModel filter = collection.folder(e.GetAttribute("Name"), ProjectItemModel.VIRTUAL_FOLDER_KIND);
					filter.bag["Filter"] = e.GetAttribute("Filter");
					loadFiles(e, filter.ProjectItems);
				}
				else if (e.Name == "File")
					collection.items.Add(new ProjectItemModel(this, collection,
						Path.GetFullPath(Path.Combine(directory, Paths.local(e.GetAttribute("RelativePath")))), ProjectItemModel.FILE_KIND));
			}
		}

		private static void load(Hashtable bag, XmlElement e)
		{
			foreach (XmlAttribute a in e.Attributes)
				if (a.Name != "Name")
					bag[a.Name] = a.Value;
		}

		#region writing back
		protected override void save()
		{
			XmlElement root = m_doc.DocumentElement;
			root.SetAttribute("Name", m_name);
			foreach (string section in new string[] { "Configurations", "References", "Files", "Globals" })
				foreach (XmlNode n in root.SelectNodes(section))
					root.RemoveChild(n);
			XmlElement configs = add(root, "Configurations");
			foreach (VcConfigurationModel c in m_object.configurations.items)
			{
				XmlElement ce = add(configs, "Configuration");
				ce.SetAttribute("Name", c.Name);
				store(c.bag, ce);
				foreach (VcToolModel t in c.tools.items)
				{
					XmlElement te = add(ce, "Tool");
					te.SetAttribute("Name", t.toolName);
					store(t.bag, te);
				}
				store(c.debugSettings.bag, add(ce, "DebugSettings"));
			}
			XmlElement refs = add(root, "References");
			foreach (string r in m_references)
				add(refs, "AssemblyReference").SetAttribute("RelativePath", r);
			saveFiles(add(root, "Files"), m_items);
			XmlElement globals = add(root, "Globals");
			foreach (string name in m_globals.names)
				if (m_globals.get_VariablePersists(name))
				{
					XmlElement g = add(globals, "Global");
					g.SetAttribute("Name", name);
					g.SetAttribute("Value", m_globals.get_VariableValue(name) as string);
				}
			m_doc.Save(m_fullName);
		}

		private void saveFiles(XmlElement parent, ProjectItemsModel collection)
		{
			foreach (ProjectItemModel item in collection.items)
			{
				if (item.Kind == ProjectItemModel.FILE_KIND)
					add(parent, "File").SetAttribute("RelativePath", ".\\" + Paths.relative(directory, item.fullName));
				else
				{
					XmlElement f = add(parent, "Filter");
					f.SetAttribute("Name", item.Name);
					f.SetAttribute("Filter", item.bag["Filter"] as string ?? "");
					saveFiles(f, item.ProjectItems);
				}
			}
		}

		private static void store(Hashtable bag, XmlElement e)
		{
			foreach (DictionaryEntry v in bag)
			{
				object value = v.Value;
				string text = value is bool ? ((bool) value ? "TRUE" : "FALSE")
					: value is Enum ? Convert.ToInt32(value).ToString() : value == null ? "" : value.ToString();
				e.SetAttribute((string) v.Key, text);
			}
		}

		private XmlElement add(XmlElement parent, string name)
		{
			XmlElement e = m_doc.CreateElement(name);
			parent.AppendChild(e);
			return e;
		}
		#endregion
	}

	/// <summary>
	/// The VCProject behind a C++ project.
	/// </summary>
	public class VcProjectObjectModel : Model
	{
		private VcProjectModel m_project;
		private VcCollectionModel m_configurations = new VcCollectionModel();

		public VcProjectObjectModel(VcProjectModel project) : base(typeof(VCP.VCProject), typeof(VCP.VCProjectItem))
		{
			m_project = project;
		}

		public string Name { get { return m_project.Name; } }
		public string ProjectFile { get { return m_project.FullName; } }
		public object Object { get { return m_project; } }
		public object Configurations { get { return m_configurations; } }

		public object AddFile(string path)
		{
			return m_project.addFile(Path.GetFullPath(Path.Combine(m_project.directory, Paths.local(path))));
		}

		public object AddAssemblyReference(string path)
		{
			m_project.references.Add(path);
			m_project.IsDirty = true;
			// Returns null here. The C++ project engine's AddAssemblyReference returns the new
			// reference object instead. This stub only records the path and writes it back as a
			// RelativePath.
			return null;
		}

		public void Save()
		{
			m_project.Save("");
		}

		public VcCollectionModel configurations { get { return m_configurations; } }
	}

	/// <summary>
	/// A collection of the C++ project engine, by 1-based position or name.
	/// </summary>
	public class VcCollectionModel : ListModel
	{
		public VcCollectionModel() : base(typeof(VCP.IVCCollection)) {}

		protected override string nameOf(object item)
		{
			return item is VcToolModel ? ((VcToolModel) item).toolName : ((VcConfigurationModel) item).Name;
		}
	}

	/// <summary>
	/// A C++ configuration; its settings (directories, type, managed extensions and the rest of the
	/// file's attributes) live in the bag.
	/// </summary>
	public class VcConfigurationModel : Model
	{
		private VcProjectModel m_project;
		private string m_name;
		private VcCollectionModel m_tools = new VcCollectionModel();
		private VcToolModel m_debugSettings = new VcToolModel("DebugSettings", typeof(VCP.VCDebugSettings));

		public VcConfigurationModel(VcProjectModel project, string name) : base(typeof(VCP.VCConfiguration))
		{
			m_project = project;
			m_name = name;
			foreach (string t in VcProjectModel.TOOLS)
				tool(t);
			// the IDE's default debugging command: the built program
			m_debugSettings.bag["Command"] = "$(TargetPath)";
		}

		public string Name { get { return m_name; } }
		public string ConfigurationName { get { return m_name.Split('|')[0]; } }
		public object Tools { get { return m_tools; } }
		public object DebugSettings { get { return m_debugSettings; } }
		public object project { get { return m_project.Object; } }

		public string platform { get { return m_name.IndexOf('|') < 0 ? "Win32" : m_name.Split('|')[1]; } }
		public VcCollectionModel tools { get { return m_tools; } }
		public VcToolModel debugSettings { get { return m_debugSettings; } }

		/// <summary>
		/// The tool of a name, made when missing.
		/// </summary>
		public VcToolModel tool(string name)
		{
			foreach (VcToolModel t in m_tools.items)
				if (t.toolName == name)
					return t;
			Type type = typeof(VCP.VCProject).Assembly.GetType("Microsoft.VisualStudio.VCProjectEngine." + name);
			VcToolModel n = new VcToolModel(name, type);
			m_tools.items.Add(n);
			return n;
		}
	}

	/// <summary>
	/// A tool (compiler, linker, librarian) or the debug settings: all settings live in the bag.
	/// </summary>
	public class VcToolModel : Model
	{
		private string m_name;

		public VcToolModel(string name, Type type) : base(type)
		{
			m_name = name;
		}

		public string toolName { get { return m_name; } }
	}
}
