// Stand-in for the IDE (Visual Studio's automation model host): the DTE, its status bar, selection,
// events and the add-in object.
using System;
using System.Collections;
using System.IO;

namespace Studio
{
	/// <summary>
	/// The application object the add-in is connected to.
	/// </summary>
	public class DteModel : Model
	{
		private Host m_host;
		private SolutionModel m_solution;
		private CommandsModel m_commands;
		private CommandBarsModel m_commandBars;
		private WindowsModel m_windows;
		private DocumentsModel m_documents;
		private StatusBarModel m_statusBar = new StatusBarModel();
		private SelectedItemsModel m_selectedItems = new SelectedItemsModel();
		private EventsModel m_events = new EventsModel();
		private WindowModel m_activeWindow = null;

		public DteModel(Host host) : base(typeof(EnvDTE.DTE), typeof(EnvDTE._DTE))
		{
			m_host = host;
			m_solution = new SolutionModel(this);
			m_commands = new CommandsModel(this);
			m_commandBars = new CommandBarsModel();
			m_windows = new WindowsModel(this);
			m_documents = new DocumentsModel(this);
			activeWindow = null;
		}

		#region served members
		/// <summary>
		/// Name and Version are fixed strings here, whereas the real DTE reports the name and
		/// version of the running IDE.
		/// </summary>
		public string Name { get { return "Studio"; } }
		public string Version { get { return "7.10"; } }
		public string RegistryRoot { get { return Host.REGISTRY_ROOT; } }
		public DteModel DTE { get { return this; } }
		public SolutionModel Solution { get { return m_solution; } }
		public CommandsModel Commands { get { return m_commands; } }
		public object CommandBars { get { return m_commandBars; } }
		public WindowsModel Windows { get { return m_windows; } }
		public WindowModel ActiveWindow { get { return m_activeWindow; } }
		public DocumentsModel Documents { get { return m_documents; } }
		public StatusBarModel StatusBar { get { return m_statusBar; } }
		public SelectedItemsModel SelectedItems { get { return m_selectedItems; } }
		public EventsModel Events { get { return m_events; } }

		public DocumentModel ActiveDocument
		{
			get { return m_activeWindow != null && m_activeWindow.Document != null ? m_activeWindow.Document : m_documents.active; }
		}

		public object ActiveSolutionProjects
		{
			get
			{
				ArrayList projects = new ArrayList();
				foreach (SelectedItemModel item in m_selectedItems.items)
					if (item.Project != null)
						projects.Add(item.Project);
					else if (item.ProjectItem != null)
						projects.Add(item.ProjectItem.ContainingProject);
				return projects.ToArray();
			}
		}

		/// <summary>
		/// commandArgs is ignored in this stub, unlike the real DTE.ExecuteCommand, which hands the
		/// arguments to the command.
		/// </summary>
		public void ExecuteCommand(string commandName, string commandArgs)
		{
			if (!m_host.executeCommand(commandName))
				throw new ArgumentException("Command \"" + commandName + "\" is not available.");
		}

		/// <summary>
		/// viewKind is ignored in this stub, while the real OpenFile uses it to choose the view the
		/// file opens in.
		/// </summary>
		public WindowModel OpenFile(string viewKind, string fileName)
		{
			DocumentModel doc = m_documents.open(Paths.local(fileName));
			m_activeWindow = doc.window;
			return doc.window;
		}
		#endregion

		public Host host { get { return m_host; } }
		public CommandBarsModel commandBars { get { return m_commandBars; } }

		/// <summary>
		/// The active window; with none given, the Solution Explorer, as the IDE always has one.
		/// </summary>
		public WindowModel activeWindow
		{
			get { return m_activeWindow; }
			set { m_activeWindow = value != null ? value : (WindowModel) m_windows.Item(WindowsModel.SOLUTION_EXPLORER); }
		}
	}

	/// <summary>
	/// The status line.
	/// </summary>
	public class StatusBarModel : Model
	{
		private string m_text = "";

		public StatusBarModel() : base(typeof(EnvDTE.StatusBar)) {}

		public string Text
		{
			get { return m_text; }
			set { m_text = value == null ? "" : value; }
		}

		public void Clear() { m_text = ""; }
		/// <summary>
		/// Animate, Highlight and SetLineColumnCharacter have empty bodies here and change nothing,
		/// unlike the real status bar, which animates, highlights and shows the caret position.
		/// </summary>
		public void Animate(bool on, object animationType) {}
		public void Highlight(bool highlight) {}
		public void SetLineColumnCharacter(int line, int column, int character) {}

		/// <summary>
		/// Progress only writes the label and counts into Text and does nothing when inProgress is
		/// false, whereas the real status bar drives a progress meter and clears it when called
		/// with false.
		/// </summary>
		public void Progress(bool inProgress, string label, int amountCompleted, int total)
		{
			if (inProgress)
				m_text = label + " " + amountCompleted + "/" + total;
		}
	}

	/// <summary>
	/// What the user selected: projects or project items.
	/// </summary>
	public class SelectedItemsModel : ListModel
	{
		public SelectedItemsModel() : base(typeof(EnvDTE.SelectedItems)) {}

		/// <summary>
		/// MultiSelect is always false here, while the real SelectedItems reports true when more
		/// than one item is selected.
		/// </summary>
		public bool MultiSelect { get { return false; } }
	}

	public class SelectedItemModel : Model
	{
		private ProjectModel m_project;
		private ProjectItemModel m_projectItem;

		public SelectedItemModel(ProjectModel project, ProjectItemModel projectItem) : base(typeof(EnvDTE.SelectedItem))
		{
			m_project = project;
			m_projectItem = projectItem;
		}

		public ProjectModel Project { get { return m_project; } }
		public ProjectItemModel ProjectItem { get { return m_projectItem; } }
		public string Name { get { return m_project != null ? m_project.Name : m_projectItem.Name; } }
	}

	/// <summary>
	/// The IDE's event sources; the host raises them.
	/// </summary>
	public class EventsModel : Model
	{
		private SolutionEventsModel m_solutionEvents = new SolutionEventsModel();
		private BuildEventsModel m_buildEvents = new BuildEventsModel();
		private TaskListEventsModel m_taskListEvents = new TaskListEventsModel();
		private ArrayList m_commandEvents = new ArrayList();

		public EventsModel() : base(typeof(EnvDTE.Events)) {}

		public SolutionEventsModel SolutionEvents { get { return m_solutionEvents; } }
		public BuildEventsModel BuildEvents { get { return m_buildEvents; } }
		/// <summary>
		/// The filter is ignored and one shared event source is returned, unlike the real
		/// Events.TaskListEvents, which raises events only for tasks of the given category.
		/// </summary>
		public TaskListEventsModel get_TaskListEvents(string filter) { return m_taskListEvents; }

		/// <summary>
		/// Events of one command, or of all commands when guid is null or empty.
		/// </summary>
		public CommandEventsModel get_CommandEvents(string guid, int id)
		{
			foreach (CommandEventsModel e in m_commandEvents)
				if (e.guid == guid && e.id == id)
					return e;
			CommandEventsModel n = new CommandEventsModel(guid, id);
			m_commandEvents.Add(n);
			return n;
		}

		public SolutionEventsModel solutionEvents { get { return m_solutionEvents; } }
		public BuildEventsModel buildEvents { get { return m_buildEvents; } }
		public TaskListEventsModel taskListEvents { get { return m_taskListEvents; } }

		/// <summary>
		/// Raises BeforeExecute for a command; true when a handler cancelled the default action.
		/// </summary>
		public bool raiseBeforeExecute(CommandModel command)
		{
			bool cancel = false;
			foreach (CommandEventsModel e in (ArrayList) m_commandEvents.Clone())
				if (e.matches(command))
					e.raiseBefore(command, ref cancel);
			return cancel;
		}

		public void raiseAfterExecute(CommandModel command)
		{
			foreach (CommandEventsModel e in (ArrayList) m_commandEvents.Clone())
				if (e.matches(command))
					e.raiseAfter(command);
		}
	}

	public class SolutionEventsModel : Model
	{
		public SolutionEventsModel() : base(typeof(EnvDTE.SolutionEvents), typeof(EnvDTE._dispSolutionEvents_Event)) {}

		public event EnvDTE._dispSolutionEvents_OpenedEventHandler Opened;
		public event EnvDTE._dispSolutionEvents_BeforeClosingEventHandler BeforeClosing;
		public event EnvDTE._dispSolutionEvents_AfterClosingEventHandler AfterClosing;
		public event EnvDTE._dispSolutionEvents_QueryCloseSolutionEventHandler QueryCloseSolution;
		public event EnvDTE._dispSolutionEvents_RenamedEventHandler Renamed;
		public event EnvDTE._dispSolutionEvents_ProjectAddedEventHandler ProjectAdded;
		public event EnvDTE._dispSolutionEvents_ProjectRemovedEventHandler ProjectRemoved;
		public event EnvDTE._dispSolutionEvents_ProjectRenamedEventHandler ProjectRenamed;

		public void raiseOpened() { if (Opened != null) Opened(); }
		public void raiseBeforeClosing() { if (BeforeClosing != null) BeforeClosing(); }
		public void raiseAfterClosing() { if (AfterClosing != null) AfterClosing(); }
		public void raiseProjectAdded(ProjectModel p) { if (ProjectAdded != null) ProjectAdded((EnvDTE.Project) p.proxy); }
		public void raiseProjectRemoved(ProjectModel p) { if (ProjectRemoved != null) ProjectRemoved((EnvDTE.Project) p.proxy); }
		public void raiseProjectRenamed(ProjectModel p, string oldName) { if (ProjectRenamed != null) ProjectRenamed((EnvDTE.Project) p.proxy, oldName); }
	}

	public class BuildEventsModel : Model
	{
		public BuildEventsModel() : base(typeof(EnvDTE.BuildEvents), typeof(EnvDTE._dispBuildEvents_Event)) {}

		public event EnvDTE._dispBuildEvents_OnBuildBeginEventHandler OnBuildBegin;
		public event EnvDTE._dispBuildEvents_OnBuildDoneEventHandler OnBuildDone;
		public event EnvDTE._dispBuildEvents_OnBuildProjConfigBeginEventHandler OnBuildProjConfigBegin;
		public event EnvDTE._dispBuildEvents_OnBuildProjConfigDoneEventHandler OnBuildProjConfigDone;

		public void raiseBuildBegin(EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action)
		{
			if (OnBuildBegin != null) OnBuildBegin(scope, action);
		}

		public void raiseBuildDone(EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action)
		{
			if (OnBuildDone != null) OnBuildDone(scope, action);
		}

		public void raiseBuildProjConfigBegin(string project, string projectConfig, string platform, string solutionConfig)
		{
			if (OnBuildProjConfigBegin != null) OnBuildProjConfigBegin(project, projectConfig, platform, solutionConfig);
		}

		public void raiseBuildProjConfigDone(string project, string projectConfig, string platform, string solutionConfig, bool success)
		{
			if (OnBuildProjConfigDone != null) OnBuildProjConfigDone(project, projectConfig, platform, solutionConfig, success);
		}
	}

	public class TaskListEventsModel : Model
	{
		public TaskListEventsModel() : base(typeof(EnvDTE.TaskListEvents), typeof(EnvDTE._dispTaskListEvents_Event)) {}

		public event EnvDTE._dispTaskListEvents_TaskAddedEventHandler TaskAdded;
		public event EnvDTE._dispTaskListEvents_TaskRemovedEventHandler TaskRemoved;
		public event EnvDTE._dispTaskListEvents_TaskModifiedEventHandler TaskModified;
		public event EnvDTE._dispTaskListEvents_TaskNavigatedEventHandler TaskNavigated;

		public void raiseTaskAdded(TaskItemModel item) { if (TaskAdded != null) TaskAdded((EnvDTE.TaskItem) item.proxy); }
		public void raiseTaskRemoved(TaskItemModel item) { if (TaskRemoved != null) TaskRemoved((EnvDTE.TaskItem) item.proxy); }

		/// <summary>
		/// True when a handler navigated itself.
		/// </summary>
		public bool raiseTaskNavigated(TaskItemModel item)
		{
			bool handled = false;
			if (TaskNavigated != null)
				TaskNavigated((EnvDTE.TaskItem) item.proxy, ref handled);
			return handled;
		}
	}

	public class CommandEventsModel : Model
	{
		private string m_guid;
		private int m_id;

		public CommandEventsModel(string guid, int id) : base(typeof(EnvDTE.CommandEvents), typeof(EnvDTE._dispCommandEvents_Event))
		{
			m_guid = guid;
			m_id = id;
		}

		public event EnvDTE._dispCommandEvents_BeforeExecuteEventHandler BeforeExecute;
		public event EnvDTE._dispCommandEvents_AfterExecuteEventHandler AfterExecute;

		public string guid { get { return m_guid; } }
		public int id { get { return m_id; } }

		public bool matches(CommandModel command)
		{
			return m_guid == null || m_guid == "" || (m_guid == command.Guid && m_id == command.ID);
		}

		public void raiseBefore(CommandModel command, ref bool cancel)
		{
			if (BeforeExecute != null)
				BeforeExecute(command.Guid, command.ID, null, null, ref cancel);
		}

		public void raiseAfter(CommandModel command)
		{
			if (AfterExecute != null)
				AfterExecute(command.Guid, command.ID, null, null);
		}
	}

	/// <summary>
	/// A connected add-in.
	/// </summary>
	public class AddInModel : Model
	{
		private string m_progId;
		private object m_object;

		public AddInModel(string progId) : base(typeof(EnvDTE.AddIn))
		{
			m_progId = progId;
		}

		public string ProgID { get { return m_progId; } }
		/// <summary>
		/// Name repeats the ProgID and Guid is built from the ProgID's hash code, whereas the real
		/// AddIn gives its display name and its registered class identifier.
		/// </summary>
		public string Name { get { return m_progId; } }
		public string Guid { get { return "{" + m_progId.GetHashCode().ToString("X8") + "-0000-0000-0000-000000000000}"; } }
		public bool Connected { get { return m_object != null; } }

		public object Object
		{
			get { return m_object; }
			set { m_object = value; }
		}
	}

	/// <summary>
	/// Paths the add-in hands over with backslashes.
	/// </summary>
	public class Paths
	{
		public static string local(string path)
		{
			if (path == null || Path.DirectorySeparatorChar == '\\')
				return path;
			return path.Replace('\\', Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// A path relative to a folder, with backslashes as the IDE gives it.
		/// </summary>
		public static string relative(string folder, string path)
		{
			string f = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string p = Path.GetFullPath(path);
			if (p.StartsWith(f))
				p = p.Substring(f.Length);
			return p.Replace(Path.DirectorySeparatorChar, '\\');
		}
	}
}
