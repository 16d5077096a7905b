// Stand-in for the IDE (Visual Studio's automation model host): the solution read from a .sln, its
// Globals, build configuration and dependencies.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Studio
{
	/// <summary>
	/// The open solution. AddFromTemplate (the empty-project wizards) and SolutionBuild.BuildProject
	/// join this model in their own partial files.
	/// </summary>
	public partial class SolutionModel : ListModel
	{
		private static Regex PROJECT_LINE = new Regex("^Project\\(\"(\\{[^}]*\\})\"\\)\\s*=\\s*\"([^\"]*)\"\\s*,\\s*\"([^\"]*)\"\\s*,\\s*\"(\\{[^}]*\\})\"");
		private static Regex PAIR_LINE = new Regex("^\\s*(.*?)\\s*=\\s*(.*?)\\s*$");

		private DteModel m_dte;
		private string m_fullName = "";
		private bool m_isDirty = false;
		private GlobalsModel m_globals;
		private SolutionBuildModel m_build;
		private ArrayList m_header = new ArrayList();
		private ArrayList m_global = new ArrayList();

		public SolutionModel(DteModel dte) : base(typeof(EnvDTE.Solution), typeof(EnvDTE._Solution))
		{
			m_dte = dte;
			m_globals = new GlobalsModel(this);
			m_build = new SolutionBuildModel(this);
		}

		#region served members
		public DteModel DTE { get { return m_dte; } }
		public string FullName { get { return m_fullName; } }
		public string FileName { get { return m_fullName; } }
		public bool IsOpen { get { return m_fullName != ""; } }
		public GlobalsModel Globals { get { return m_globals; } }
		public SolutionBuildModel SolutionBuild { get { return m_build; } }

		/// <summary>
		/// The solution's projects, as they are now.
		/// </summary>
		public ListModel Projects
		{
			get
			{
				ListModel projects = new ListModel(typeof(EnvDTE.Projects));
				projects.items.AddRange(items);
				return projects;
			}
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
		/// Raises ProjectRemoved while the project is still listed, as the IDE does, then removes it.
		/// </summary>
		public void Remove(ProjectModel proj)
		{
			m_dte.Events.solutionEvents.raiseProjectRemoved(proj);
			items.Remove(proj);
			m_isDirty = true;
		}

		public void SaveAs(string fileName)
		{
			m_fullName = Path.GetFullPath(Paths.local(fileName));
			save();
		}
		#endregion

		/// <summary>
		/// By 1-based position, name or unique name.
		/// </summary>
		public override object Item(object index)
		{
			string s = index as string;
			if (s != null)
				foreach (ProjectModel p in items)
					if (p.UniqueName == s)
						return p;
			return base.Item(index);
		}

		/// <summary>
		/// Reads a .sln and the project files it names.
		/// </summary>
		public void open(string slnPath)
		{
			m_fullName = Path.GetFullPath(slnPath);
			items.Clear();
			m_globals.clear();
			m_header.Clear();
			m_global.Clear();
			m_build.activeName = null;
			string dir = Path.GetDirectoryName(m_fullName);
			Hashtable byGuid = new Hashtable();
			ArrayList dependencies = new ArrayList();
			ProjectModel current = null;
			string section = null;
			bool inGlobal = false;
			foreach (string line in File.ReadAllLines(m_fullName))
			{
				string t = line.Trim();
				Match m = PROJECT_LINE.Match(t);
				if (m.Success)
				{
					current = ProjectModel.load(this, m.Groups[1].Value, m.Groups[2].Value, Path.Combine(dir, Paths.local(m.Groups[3].Value)), m.Groups[4].Value);
					items.Add(current);
					byGuid[current.guid.ToUpper()] = current;
					continue;
				}
				if (t == "EndProject")
				{
					current = null;
					continue;
				}
				if (t.StartsWith("ProjectSection(") || t.StartsWith("GlobalSection("))
				{
					section = t.Substring(t.IndexOf('(') + 1, t.IndexOf(')') - t.IndexOf('(') - 1);
					if (t.StartsWith("GlobalSection(") && section != "ExtensibilityGlobals")
						m_global.Add(line);
					continue;
				}
				if (t == "EndProjectSection" || t == "EndGlobalSection")
				{
					if (t == "EndGlobalSection" && section != "ExtensibilityGlobals")
						m_global.Add(line);
					section = null;
					continue;
				}
				if (t == "Global" || t == "EndGlobal")
				{
					inGlobal = t == "Global";
					continue;
				}
				Match pair = PAIR_LINE.Match(line);
				if (section == "ProjectDependencies" && current != null && pair.Success)
					dependencies.Add(new object[] { current, pair.Groups[1].Value.ToUpper() });
				else if (section == "ExtensibilityGlobals")
				{
					if (pair.Success)
						m_globals.load(pair.Groups[1].Value, pair.Groups[2].Value);
				}
				else if (inGlobal)
				{
					m_global.Add(line);
					if ((section == "SolutionConfiguration" || section == "SolutionConfigurationPlatforms") && pair.Success && m_build.activeName == null)
						m_build.activeName = pair.Groups[1].Value.Split('|')[0];
				}
				else if (current == null && items.Count == 0)
					m_header.Add(line);
			}
			foreach (object[] d in dependencies)
				if (byGuid.ContainsKey(d[1]))
					m_build.dependencyOf((ProjectModel) d[0]).add((ProjectModel) byGuid[d[1]]);
			if (m_build.activeName == null)
				m_build.activeName = "Debug";
			m_isDirty = false;
		}

		/// <summary>
		/// Writes the .sln back: the projects with their dependencies, the sections read, and the
		/// persisted Globals in the ExtensibilityGlobals section.
		/// </summary>
		public void save()
		{
			string dir = Path.GetDirectoryName(m_fullName);
			StringBuilder sb = new StringBuilder();
			if (m_header.Count == 0)
				sb.Append("\r\nMicrosoft Visual Studio Solution File, Format Version 8.00\r\n");
			foreach (string line in m_header)
				sb.Append(line).Append("\r\n");
			foreach (ProjectModel p in items)
			{
				sb.AppendFormat("Project(\"{0}\") = \"{1}\", \"{2}\", \"{3}\"\r\n", p.Kind, p.Name, Paths.relative(dir, p.FullName), p.guid);
				// Only a ProjectDependencies section is written for each project, so any other
				// ProjectSection block that open read is lost on save. Visual Studio keeps a
				// project's other sections when it saves the solution.
				sb.Append("\tProjectSection(ProjectDependencies) = postProject\r\n");
				foreach (ProjectModel r in m_build.dependencyOf(p).projects)
					sb.AppendFormat("\t\t{0} = {0}\r\n", r.guid);
				sb.Append("\tEndProjectSection\r\nEndProject\r\n");
			}
			sb.Append("Global\r\n");
			foreach (string line in m_global)
				sb.Append(line).Append("\r\n");
			sb.Append("\tGlobalSection(ExtensibilityGlobals) = postSolution\r\n");
			foreach (string name in m_globals.names)
				if (m_globals.get_VariablePersists(name))
					sb.AppendFormat("\t\t{0} = {1}\r\n", name, m_globals.get_VariableValue(name));
			sb.Append("\tEndGlobalSection\r\nEndGlobal\r\n");
			File.WriteAllText(m_fullName, sb.ToString());
			m_isDirty = false;
		}

		/// <summary>
		/// Adds a project (a wizard's or one read from a file) and raises ProjectAdded.
		/// </summary>
		public void addProject(ProjectModel project)
		{
			items.Add(project);
			m_isDirty = true;
			m_dte.Events.solutionEvents.raiseProjectAdded(project);
		}

		public void close()
		{
			items.Clear();
			m_globals.clear();
			m_fullName = "";
			m_isDirty = false;
		}

		/// <summary>
		/// The project item of a file, or null.
		/// </summary>
		public ProjectItemModel findItem(string fullName)
		{
			foreach (ProjectModel p in items)
			{
				ProjectItemModel i = p.ProjectItems.find(fullName);
				if (i != null)
					return i;
			}
			return null;
		}
	}

	/// <summary>
	/// Named variables of a solution or project; persisted ones are saved with its file.
	/// </summary>
	public class GlobalsModel : Model
	{
		private Model m_owner;
		private ArrayList m_names = new ArrayList();
		private Hashtable m_values = new Hashtable();
		private Hashtable m_persists = new Hashtable();

		public GlobalsModel(Model owner) : base(typeof(EnvDTE.Globals))
		{
			m_owner = owner;
		}

		public object Parent { get { return m_owner; } }
		public object VariableNames { get { return m_names.ToArray(); } }
		public bool get_VariableExists(string name) { return m_values.ContainsKey(name); }

		public object get_VariableValue(string name)
		{
			if (!m_values.ContainsKey(name))
				throw new ArgumentException("The variable \"" + name + "\" does not exist.");
			return m_values[name];
		}

		public void set_VariableValue(string name, object value)
		{
			if (!m_values.ContainsKey(name))
				m_names.Add(name);
			m_values[name] = value;
			dirty();
		}

		public bool get_VariablePersists(string name)
		{
			return m_persists.ContainsKey(name) && (bool) m_persists[name];
		}

		public void set_VariablePersists(string name, bool value)
		{
			get_VariableValue(name);
			m_persists[name] = value;
			dirty();
		}

		/// <summary>
		/// A variable read from the file: it persists.
		/// </summary>
		public void load(string name, string value)
		{
			set_VariableValue(name, value);
			m_persists[name] = true;
		}

		public ArrayList names { get { return m_names; } }

		public void clear()
		{
			m_names.Clear();
			m_values.Clear();
			m_persists.Clear();
		}

		private void dirty()
		{
			if (m_owner is SolutionModel)
				((SolutionModel) m_owner).IsDirty = true;
			else if (m_owner is ProjectModel)
				((ProjectModel) m_owner).IsDirty = true;
		}
	}

	/// <summary>
	/// The solution's build: its active configuration and project dependencies. BuildProject joins in
	/// its own partial file.
	/// </summary>
	public partial class SolutionBuildModel : Model
	{
		private SolutionModel m_solution;
		private SolutionConfigurationModel m_active;
		private BuildDependenciesModel m_dependencies;

		public SolutionBuildModel(SolutionModel solution) : base(typeof(EnvDTE.SolutionBuild))
		{
			m_solution = solution;
			m_active = new SolutionConfigurationModel();
			m_dependencies = new BuildDependenciesModel(solution);
		}

		public SolutionConfigurationModel ActiveConfiguration { get { return m_active; } }
		public BuildDependenciesModel BuildDependencies { get { return m_dependencies; } }
		public SolutionModel Parent { get { return m_solution; } }

		public string activeName
		{
			get { return m_active.Name; }
			set { m_active.Name = value; }
		}

		public BuildDependencyModel dependencyOf(ProjectModel project)
		{
			return m_dependencies.of(project);
		}
	}

	public class SolutionConfigurationModel : Model
	{
		private string m_name = null;

		public SolutionConfigurationModel() : base(typeof(EnvDTE.SolutionConfiguration)) {}

		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
	}

	public class BuildDependenciesModel : ListModel
	{
		private SolutionModel m_solution;

		public BuildDependenciesModel(SolutionModel solution) : base(typeof(EnvDTE.BuildDependencies))
		{
			m_solution = solution;
		}

		/// <summary>
		/// By a project's unique name (or the project).
		/// </summary>
		public override object Item(object index)
		{
			ProjectModel p = index as ProjectModel;
			if (p == null)
				p = (ProjectModel) m_solution.Item(index);
			return of(p);
		}

		public BuildDependencyModel of(ProjectModel project)
		{
			foreach (BuildDependencyModel d in items)
				if (d.Project == project)
					return d;
			BuildDependencyModel n = new BuildDependencyModel(m_solution, project);
			items.Add(n);
			return n;
		}
	}

	public class BuildDependencyModel : Model
	{
		private SolutionModel m_solution;
		private ProjectModel m_project;
		private ArrayList m_required = new ArrayList();

		public BuildDependencyModel(SolutionModel solution, ProjectModel project) : base(typeof(EnvDTE.BuildDependency))
		{
			m_solution = solution;
			m_project = project;
		}

		public ProjectModel Project { get { return m_project; } }
		public object RequiredProjects { get { return m_required.ToArray(); } }

		public void AddProject(string projectUniqueName)
		{
			add((ProjectModel) m_solution.Item(projectUniqueName));
			m_solution.IsDirty = true;
		}

		public void RemoveProject(string projectUniqueName)
		{
			m_required.Remove(m_solution.Item(projectUniqueName));
			m_solution.IsDirty = true;
		}

		public void RemoveAllProjects()
		{
			m_required.Clear();
			m_solution.IsDirty = true;
		}

		public void add(ProjectModel project)
		{
			if (!m_required.Contains(project))
				m_required.Add(project);
		}

		public ArrayList projects { get { return m_required; } }
	}
}
