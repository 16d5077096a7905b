// Stand-in for the IDE (Visual Studio's automation model host): windows, tool windows, the Output
// window with its panes and the Task List.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Studio
{
	/// <summary>
	/// The IDE's windows by kind; the same object for a kind every time.
	/// </summary>
	public class WindowsModel : ListModel
	{
		public const string OUTPUT = EnvDTE.Constants.vsWindowKindOutput;
		public const string TASK_LIST = EnvDTE.Constants.vsWindowKindTaskList;
		public const string CLASS_VIEW = "{C9C0AE26-AA77-11D2-B3F0-0000F87570EE}";
		public const string SOLUTION_EXPLORER = "{3AE79031-E1BC-11D0-8F78-00A0C9110057}";
		public const string OBJECT_BROWSER = "{269A02DC-6AF8-11D3-BDC4-00C04F688E50}";

		private DteModel m_dte;
		private OutputWindowModel m_output;
		private TaskListModel m_taskList;

		public WindowsModel(DteModel dte) : base(typeof(EnvDTE.Windows))
		{
			m_dte = dte;
			m_output = new OutputWindowModel();
			m_taskList = new TaskListModel(dte);
			items.Add(new WindowModel(dte, OUTPUT, "Output", m_output));
			items.Add(new WindowModel(dte, TASK_LIST, "Task List", m_taskList));
			items.Add(new WindowModel(dte, CLASS_VIEW, "Class View", null));
			items.Add(new WindowModel(dte, SOLUTION_EXPLORER, "Solution Explorer", null));
			items.Add(new WindowModel(dte, OBJECT_BROWSER, "Object Browser", null));
		}

		/// <summary>
		/// By kind (the window's GUID), caption or 1-based position.
		/// </summary>
		public override object Item(object index)
		{
			string s = index as string;
			if (s != null)
				foreach (WindowModel w in items)
					if (String.Compare(w.ObjectKind, s, true) == 0 || w.Caption == s)
						return w;
			return base.Item(index);
		}

		/// <summary>
		/// Creates the class whose [ProgId] is progId and hosts it in a window (hidden until made visible).
		/// </summary>
		public WindowModel CreateToolWindow(AddInModel addInInst, string progId, string caption, string guidPosition, ref object docObj)
		{
			Type type = m_dte.host.findProgId(progId);
			if (type == null)
				throw new COMException("Class not registered: " + progId);
			docObj = Activator.CreateInstance(type);
			WindowModel window = new WindowModel(m_dte, guidPosition, caption, docObj);
			items.Add(window);
			return window;
		}

		public OutputWindowModel output { get { return m_output; } }
		public TaskListModel taskList { get { return m_taskList; } }
	}

	/// <summary>
	/// A tool window or a document's window. A tool window's control is hosted in a form the main
	/// window shows beside itself.
	/// </summary>
	public class WindowModel : Model
	{
		private DteModel m_dte;
		private string m_kind;
		private string m_objectKind;
		private string m_caption;
		private object m_object;
		private bool m_visible = false;
		private object m_tabPicture = null;
		private DocumentModel m_document = null;
		private Form m_form = null;

		public WindowModel(DteModel dte, string objectKind, string caption, object obj) : base(typeof(EnvDTE.Window))
		{
			m_dte = dte;
			m_kind = "Tool";
			m_objectKind = objectKind;
			m_caption = caption;
			m_object = obj;
		}

		public WindowModel(DteModel dte, DocumentModel document) : this(dte, "{00000000-0000-0000-0000-000000000000}", document.Name, null)
		{
			m_kind = "Document";
			m_document = document;
		}

		public string Kind { get { return m_kind; } }
		public string ObjectKind { get { return m_objectKind; } }
		public object Object { get { return m_object; } }
		public DocumentModel Document { get { return m_document; } }
		public object Selection { get { return m_document != null ? m_document.Selection : null; } }
		public DteModel DTE { get { return m_dte; } }

		public ProjectModel Project
		{
			get { return m_document != null && m_document.ProjectItem != null ? m_document.ProjectItem.ContainingProject : null; }
		}

		public string Caption
		{
			get { return m_caption; }
			set
			{
				m_caption = value;
				if (m_form != null)
					m_form.Text = value;
			}
		}

		public bool Visible
		{
			get { return m_visible; }
			set
			{
				m_visible = value;
				m_dte.host.showToolWindow(this);
			}
		}

		public void SetFocus()
		{
			Visible = true;
			m_dte.activeWindow = this;
		}

		public void Activate()
		{
			SetFocus();
		}

		public void SetTabPicture(object picture)
		{
			m_tabPicture = picture;
		}

		public object tabPicture { get { return m_tabPicture; } }
		public object content { get { return m_object; } }

		/// <summary>
		/// The form hosting a tool window's control, made on first use.
		/// </summary>
		public Form form
		{
			get
			{
				if (m_form == null && m_object is Control)
				{
					m_form = new Form();
					m_form.Text = m_caption;
					Control c = (Control) m_object;
					c.Dock = DockStyle.Fill;
					m_form.Controls.Add(c);
					m_form.FormClosing += new FormClosingEventHandler(onClosing);
				}
				return m_form;
			}
		}

		private void onClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Visible = false;
			}
		}
	}

	#region Output window
	public class OutputWindowModel : Model
	{
		private OutputWindowPanesModel m_panes;

		public OutputWindowModel() : base(typeof(EnvDTE.OutputWindow))
		{
			m_panes = new OutputWindowPanesModel(this);
			m_panes.Add("Build");
		}

		public OutputWindowPanesModel OutputWindowPanes { get { return m_panes; } }
		public OutputWindowPaneModel ActivePane { get { return m_panes.active; } }
	}

	public class OutputWindowPanesModel : ListModel
	{
		private OutputWindowModel m_window;
		private OutputWindowPaneModel m_active = null;

		public OutputWindowPanesModel(OutputWindowModel window) : base(typeof(EnvDTE.OutputWindowPanes))
		{
			m_window = window;
		}

		public OutputWindowPaneModel Add(string name)
		{
			OutputWindowPaneModel pane = new OutputWindowPaneModel(this, name);
			items.Add(pane);
			return pane;
		}

		public OutputWindowPaneModel active
		{
			get { return m_active; }
			set { m_active = value; }
		}
	}

	public class OutputWindowPaneModel : Model
	{
		private OutputWindowPanesModel m_panes;
		private string m_name;
		private StringBuilder m_text = new StringBuilder();

		public OutputWindowPaneModel(OutputWindowPanesModel panes, string name) : base(typeof(EnvDTE.OutputWindowPane))
		{
			m_panes = panes;
			m_name = name;
		}

		public string Name { get { return m_name; } }

		public void OutputString(string text)
		{
			lock (m_text)
				m_text.Append(text);
		}

		public void Clear()
		{
			lock (m_text)
				m_text.Length = 0;
		}

		public void Activate()
		{
			m_panes.active = this;
		}

		/// <summary>
		/// All text written to the pane.
		/// </summary>
		public string text
		{
			get
			{
				lock (m_text)
					return m_text.ToString();
			}
		}
	}
	#endregion

	#region Task List
	public class TaskListModel : Model
	{
		private TaskItemsModel m_items;
		private TaskItemModel m_selected = null;

		public TaskListModel(DteModel dte) : base(typeof(EnvDTE.TaskList))
		{
			m_items = new TaskItemsModel(dte, this);
		}

		public TaskItemsModel TaskItems { get { return m_items; } }

		public object SelectedItems
		{
			get { return m_selected == null ? new object[0] : new object[] { m_selected }; }
		}

		public TaskItemModel selected
		{
			get { return m_selected; }
			set { m_selected = value; }
		}
	}

	public class TaskItemsModel : ListModel
	{
		private DteModel m_dte;
		private TaskListModel m_list;

		public TaskItemsModel(DteModel dte, TaskListModel list) : base(typeof(EnvDTE.TaskItems))
		{
			m_dte = dte;
			m_list = list;
		}

		public TaskItemModel Add(string category, string subCategory, string description, EnvDTE.vsTaskPriority priority,
			object icon, bool checkable, string file, int line, bool canUserDelete, bool flushItem)
		{
			// The icon, checkable, canUserDelete and flushItem arguments are ignored here. The
			// IDE's TaskItems.Add applies them to the new item.
			TaskItemModel item = new TaskItemModel(m_dte, m_list, category, subCategory, description, priority, file, line);
			items.Add(item);
			m_dte.Events.taskListEvents.raiseTaskAdded(item);
			return item;
		}

		/// <summary>
		/// Has an empty body in this stub. In the IDE this call pushes added items into the Task
		/// List at once. Here, Add already puts each item in the list.
		/// </summary>
		public void ForceItemsToTaskList() {}
	}

	public class TaskItemModel : Model
	{
		private DteModel m_dte;
		private TaskListModel m_list;
		private string m_category;
		private string m_subCategory;
		private string m_description;
		private EnvDTE.vsTaskPriority m_priority;
		private string m_fileName;
		private int m_line;

		public TaskItemModel(DteModel dte, TaskListModel list, string category, string subCategory, string description,
			EnvDTE.vsTaskPriority priority, string fileName, int line) : base(typeof(EnvDTE.TaskItem))
		{
			m_dte = dte;
			m_list = list;
			m_category = category;
			m_subCategory = subCategory;
			m_description = description;
			m_priority = priority;
			m_fileName = fileName;
			m_line = line;
		}

		public string Category { get { return m_category; } }
		public string SubCategory { get { return m_subCategory; } }
		public EnvDTE.vsTaskPriority Priority { get { return m_priority; } }

		public string Description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		public string FileName
		{
			get { return m_fileName; }
			set { m_fileName = value; }
		}

		public int Line
		{
			get { return m_line; }
			set { m_line = value; }
		}

		public void Delete()
		{
			m_list.TaskItems.items.Remove(this);
			if (m_list.selected == this)
				m_list.selected = null;
			m_dte.Events.taskListEvents.raiseTaskRemoved(this);
		}

		public void Select()
		{
			m_list.selected = this;
		}

		/// <summary>
		/// Raises TaskNavigated; unless a handler navigated, opens the file at the line.
		/// </summary>
		public void Navigate()
		{
			m_list.selected = this;
			if (m_dte.Events.taskListEvents.raiseTaskNavigated(this))
				return;
			if (m_fileName != null && File.Exists(Paths.local(m_fileName)))
				m_dte.OpenFile(EnvDTE.Constants.vsViewKindCode, m_fileName).Document.Selection.GotoLine(m_line, false);
		}
	}
	#endregion
}
