// Stand-in for the IDE (Visual Studio's automation model host): projects, their items, properties and
// configurations, common to C#, VB and C++ projects.
using System;
using System.Collections;
using System.IO;

namespace Studio
{
	/// <summary>
	/// A project of the solution, read from its file. The code model (Project.CodeModel) joins in its
	/// own partial file.
	/// </summary>
	public abstract partial class ProjectModel : Model
	{
		public const string CSHARP_KIND = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		public const string VB_KIND = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		public const string CPP_KIND = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";

		protected SolutionModel m_solution;
		protected string m_fullName;
		protected string m_kind;
		protected string m_guid;
		protected string m_name;
		protected bool m_isDirty = false;
		protected GlobalsModel m_globals;
		protected ProjectItemsModel m_items;
		protected PropertiesModel m_properties;
		protected ConfigurationManagerModel m_configurations;

		protected ProjectModel(SolutionModel solution, string kind, string fullName, string guid) : base(typeof(EnvDTE.Project))
		{
			m_solution = solution;
			m_kind = kind;
			m_fullName = Path.GetFullPath(fullName);
			m_guid = guid;
			m_name = Path.GetFileNameWithoutExtension(fullName);
			m_globals = new GlobalsModel(this);
			m_items = new ProjectItemsModel(this, null);
			m_properties = new PropertiesModel(this, new Hashtable());
			m_configurations = new ConfigurationManagerModel(this);
		}

		/// <summary>
		/// The project a .sln line names, by the file's kind; kinds the stand-in does not read are
		/// listed by name, file and kind alone.
		/// </summary>
		public static ProjectModel load(SolutionModel solution, string kind, string name, string fullName, string guid)
		{
			string ext = Path.GetExtension(fullName).ToLower();
			if (ext == ".csproj" || ext == ".vbproj")
				return new MsBuildProjectModel(solution, ext == ".csproj" ? CSHARP_KIND : VB_KIND, fullName, guid);
			if (ext == ".vcproj")
				return new VcProjectModel(solution, fullName, guid);
			return new OtherProjectModel(solution, kind, name, fullName, guid);
		}

		#region served members
		/// <summary>
		/// Setting it renames the project file in its folder and raises ProjectRenamed with the old
		/// full name, as the IDE does.
		/// </summary>
		public string Name
		{
			get { return m_name; }
			set
			{
				string oldFullName = m_fullName;
				m_fullName = Path.Combine(directory, value + Path.GetExtension(oldFullName));
				File.Move(oldFullName, m_fullName);
				m_name = value;
				m_isDirty = true;
				m_solution.IsDirty = true;
				m_solution.DTE.Events.solutionEvents.raiseProjectRenamed(this, oldFullName);
			}
		}

		public string FullName { get { return m_fullName; } }
		public string FileName { get { return m_fullName; } }
		public string Kind { get { return m_kind; } }
		public DteModel DTE { get { return m_solution.DTE; } }
		public GlobalsModel Globals { get { return m_globals; } }
		public ProjectItemsModel ProjectItems { get { return m_items; } }
		public PropertiesModel Properties { get { return m_properties; } }
		public ConfigurationManagerModel ConfigurationManager { get { return m_configurations; } }
		public abstract object Object { get; }

		/// <summary>
		/// The path relative to the solution's folder, with backslashes, as the IDE gives it.
		/// </summary>
		public string UniqueName
		{
			get { return Paths.relative(Path.GetDirectoryName(m_solution.FullName), m_fullName); }
		}

		public bool IsDirty
		{
			get { return m_isDirty; }
			set { m_isDirty = value; }
		}

		public bool Saved
		{
			get { return !m_isDirty; }
			set { m_isDirty = !value; }
		}

		/// <summary>
		/// Writes back what was changed, to the project's file or to fileName.
		/// </summary>
		public void Save(string fileName)
		{
			if (fileName != null && fileName != "")
				m_fullName = Path.GetFullPath(Paths.local(fileName));
			save();
			m_isDirty = false;
		}
		#endregion

		public string guid { get { return m_guid; } }
		public string directory { get { return Path.GetDirectoryName(m_fullName); } }
		public SolutionModel solution { get { return m_solution; } }

		/// <summary>
		/// A property the IDE works out rather than reads; null for the others.
		/// </summary>
		public virtual object computed(string name)
		{
			if (name == "FullPath" || name == "LocalPath")
				return directory + Path.DirectorySeparatorChar;
			if (name == "FileName")
				return Path.GetFileName(m_fullName);
			return null;
		}

		/// <summary>
		/// Adds a file as an item at the top of the project.
		/// </summary>
		public virtual ProjectItemModel addFile(string fullName)
		{
			ProjectItemModel item = m_items.find(fullName);
			if (item != null)
				return item;
			item = new ProjectItemModel(this, m_items, fullName, ProjectItemModel.FILE_KIND);
			m_items.items.Add(item);
			m_isDirty = true;
			return item;
		}

		protected abstract void save();
	}

	/// <summary>
	/// A project of a kind the stand-in does not read, such as a setup project: its name, file and
	/// kind as the .sln gives them, and no automation object.
	/// </summary>
	public class OtherProjectModel : ProjectModel
	{
		public OtherProjectModel(SolutionModel solution, string kind, string name, string fullName, string guid)
			: base(solution, kind, fullName, guid)
		{
			m_name = name;
		}

		public override object Object { get { return null; } }

		protected override void save() {}
	}

	public class ProjectItemsModel : ListModel
	{
		private ProjectModel m_project;
		private ProjectItemModel m_parent;

		public ProjectItemsModel(ProjectModel project, ProjectItemModel parent) : base(typeof(EnvDTE.ProjectItems))
		{
			m_project = project;
			m_parent = parent;
		}

		public ProjectModel ContainingProject { get { return m_project; } }
		public object Parent { get { return m_parent != null ? (object) m_parent : m_project; } }
		public string Kind { get { return ProjectItemModel.FOLDER_KIND; } }

		public ProjectItemModel AddFromFile(string fileName)
		{
			return m_project.addFile(Path.GetFullPath(Paths.local(fileName)));
		}

		/// <summary>
		/// The item of a file here or below, or null.
		/// </summary>
		public ProjectItemModel find(string fullName)
		{
			foreach (ProjectItemModel i in items)
			{
				if (i.fullName == fullName)
					return i;
				ProjectItemModel c = i.ProjectItems.find(fullName);
				if (c != null)
					return c;
			}
			return null;
		}

		/// <summary>
		/// The folder item of a name, made when missing.
		/// </summary>
		public ProjectItemModel folder(string name, string kind)
		{
			foreach (ProjectItemModel i in items)
				if (i.Name == name && i.Kind == kind)
					return i;
			ProjectItemModel f = new ProjectItemModel(m_project, this, name, kind);
			items.Add(f);
			return f;
		}
	}

	/// <summary>
	/// A file or folder of a project.
	/// </summary>
	public class ProjectItemModel : Model
	{
		public const string FILE_KIND = EnvDTE.Constants.vsProjectItemKindPhysicalFile;
		public const string FOLDER_KIND = EnvDTE.Constants.vsProjectItemKindPhysicalFolder;
		public const string VIRTUAL_FOLDER_KIND = EnvDTE.Constants.vsProjectItemKindVirtualFolder;

		private ProjectModel m_project;
		private ProjectItemsModel m_collection;
		private string m_fullName;
		private string m_kind;
		private ProjectItemsModel m_children;
		private PropertiesModel m_properties;
		private FileCodeModelModel m_codeModel = null;

		/// <summary>
		/// A file (by its full name) or a folder (by its name).
		/// </summary>
		public ProjectItemModel(ProjectModel project, ProjectItemsModel collection, string fullNameOrName, string kind) : base(typeof(EnvDTE.ProjectItem))
		{
			m_project = project;
			m_collection = collection;
			m_fullName = fullNameOrName;
			m_kind = kind;
			m_children = new ProjectItemsModel(project, this);
			m_properties = new PropertiesModel(project, new Hashtable());
			m_properties.values["FullPath"] = fullNameOrName;
		}

		#region served members
		public string Name { get { return Path.GetFileName(m_fullName); } }
		public string Kind { get { return m_kind; } }
		public ProjectModel ContainingProject { get { return m_project; } }
		public ProjectItemsModel Collection { get { return m_collection; } }
		public ProjectItemsModel ProjectItems { get { return m_children; } }
		public PropertiesModel Properties { get { return m_properties; } }
		public short FileCount { get { return 1; } }
		public DteModel DTE { get { return m_project.DTE; } }
		public object Object { get { return this; } }
		public string get_FileNames(short index) { return m_fullName; }

		public bool get_IsOpen(string viewKind)
		{
			return Document != null;
		}

		public DocumentModel Document
		{
			get { return m_project.DTE.Documents.find(m_fullName); }
		}

		public void Save(string fileName)
		{
			if (Document != null)
				Document.Save(fileName);
		}

		/// <summary>
		/// Source files have a code model; other files have none.
		/// </summary>
		public FileCodeModelModel FileCodeModel
		{
			get
			{
				if (m_codeModel == null && m_kind == FILE_KIND)
				{
					string language = FileCodeModelModel.languageOf(m_fullName);
					if (language != null)
						m_codeModel = new FileCodeModelModel(this, language);
				}
				return m_codeModel;
			}
		}
		#endregion

		public string fullName { get { return m_fullName; } }
	}

	/// <summary>
	/// Properties of a project, configuration or item: values read from the file, set by the add-in,
	/// or worked out by the project.
	/// </summary>
	public class PropertiesModel : ListModel
	{
		private ProjectModel m_project;
		private Hashtable m_values;

		public PropertiesModel(ProjectModel project, Hashtable values) : base(typeof(EnvDTE.Properties))
		{
			m_project = project;
			m_values = values;
		}

		public override object Item(object index)
		{
			string name = index as string;
			if (name == null)
				return base.Item(index);
			foreach (PropertyModel p in items)
				if (p.Name == name)
					return p;
			PropertyModel n = new PropertyModel(this, name);
			items.Add(n);
			return n;
		}

		public Hashtable values { get { return m_values; } }
		public ProjectModel project { get { return m_project; } }
	}

	public class PropertyModel : Model
	{
		private PropertiesModel m_properties;
		private string m_name;

		public PropertyModel(PropertiesModel properties, string name) : base(typeof(EnvDTE.Property))
		{
			m_properties = properties;
			m_name = name;
		}

		public string Name { get { return m_name; } }

		public object Value
		{
			get
			{
				if (m_properties.values.ContainsKey(m_name))
					return m_properties.values[m_name];
				return m_properties.project.computed(m_name);
			}
			set
			{
				m_properties.values[m_name] = value;
				m_properties.project.IsDirty = true;
			}
		}

		public void let_Value(object value)
		{
			Value = value;
		}
	}

	public class ConfigurationManagerModel : ListModel
	{
		private ProjectModel m_project;

		public ConfigurationManagerModel(ProjectModel project) : base(typeof(EnvDTE.ConfigurationManager))
		{
			m_project = project;
		}

		/// <summary>
		/// The configuration named as the solution's active one, else the first.
		/// </summary>
		public ConfigurationModel ActiveConfiguration
		{
			get
			{
				string active = m_project.solution.SolutionBuild.activeName;
				foreach (ConfigurationModel c in items)
					if (c.ConfigurationName == active)
						return c;
				return items.Count > 0 ? (ConfigurationModel) items[0] : null;
			}
		}

		public ConfigurationModel Item(object index, string platform)
		{
			string name = index as string;
			if (name != null)
				foreach (ConfigurationModel c in items)
					if (c.ConfigurationName == name && (platform == null || platform == "" || c.PlatformName == platform))
						return c;
			return (ConfigurationModel) base.Item(index);
		}

		public object ConfigurationRowNames
		{
			get
			{
				ArrayList names = new ArrayList();
				foreach (ConfigurationModel c in items)
					if (!names.Contains(c.ConfigurationName))
						names.Add(c.ConfigurationName);
				return names.ToArray();
			}
		}

		protected override string nameOf(object item)
		{
			return ((ConfigurationModel) item).ConfigurationName;
		}
	}

	public class ConfigurationModel : Model
	{
		private ProjectModel m_project;
		private string m_name;
		private string m_platform;
		private PropertiesModel m_properties;

		public ConfigurationModel(ProjectModel project, string name, string platform, Hashtable values) : base(typeof(EnvDTE.Configuration))
		{
			m_project = project;
			m_name = name;
			m_platform = platform;
			m_properties = new PropertiesModel(project, values);
		}

		public string ConfigurationName { get { return m_name; } }
		public string PlatformName { get { return m_platform; } }
		public PropertiesModel Properties { get { return m_properties; } }
		public ProjectModel Owner { get { return m_project; } }
		public DteModel DTE { get { return m_project.DTE; } }
	}
}
