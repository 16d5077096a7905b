// Stand-in for the IDE (Visual Studio's automation model host): the plain main window. The command
// bars as menus, the projects and their files, the Output panes, the Task List and the status line;
// tool windows open beside it.
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Studio
{
	/// <summary>
	/// Polls the host's IDE model every 500 ms and mirrors it in a plain Windows Forms window: the
	/// status text, top-level command bars as menus, the solution's projects as a tree, each Output
	/// pane as a text tab and the Task List as a list. Menus, the tree and the task list are
	/// rebuilt only when a summary string of their content differs from the last tick's, so edits
	/// between ticks show up half a second later. Clicks flow back through the Host: tree selection
	/// calls select, a menu item runs executeCommand, double-clicks open a file or navigate to a
	/// task. Visible tool windows open at the right edge once the window is first shown.
	/// </summary>
	public class MainWindow : Form
	{
		private Host m_host;
		private MenuStrip m_menu = new MenuStrip();
		private TreeView m_projects = new TreeView();
		private TabControl m_tabs = new TabControl();
		private ListView m_tasks = new ListView();
		private ToolStripStatusLabel m_status = new ToolStripStatusLabel();
		private Timer m_timer = new Timer();
		private string m_menuShape = null;
		private string m_projectShape = null;
		private string m_taskShape = null;

		public MainWindow(Host host)
		{
			m_host = host;
			Text = "Studio - " + host.model.Solution.FullName;
			Size = new Size(900, 600);

			m_projects.Dock = DockStyle.Left;
			m_projects.Width = 280;
			m_projects.HideSelection = false;
			m_projects.AfterSelect += new TreeViewEventHandler(onSelect);
			m_projects.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(onOpen);

			m_tasks.View = View.Details;
			m_tasks.FullRowSelect = true;
			m_tasks.Dock = DockStyle.Fill;
			m_tasks.Columns.Add("Category", 100);
			m_tasks.Columns.Add("Description", 300);
			m_tasks.Columns.Add("File", 200);
			m_tasks.Columns.Add("Line", 50);
			m_tasks.DoubleClick += new EventHandler(onNavigate);
			TabPage taskPage = new TabPage("Task List");
			taskPage.Controls.Add(m_tasks);
			m_tabs.TabPages.Add(taskPage);
			m_tabs.Dock = DockStyle.Fill;

			StatusStrip status = new StatusStrip();
			status.Items.Add(m_status);

			Controls.Add(m_tabs);
			Controls.Add(new Splitter());
			Controls.Add(m_projects);
			Controls.Add(m_menu);
			Controls.Add(status);
			MainMenuStrip = m_menu;
			// Every bar stays in sight: the menu strip wraps instead of hiding what does not fit.
			m_menu.LayoutStyle = ToolStripLayoutStyle.Flow;

			m_timer.Interval = 500;
			m_timer.Tick += new EventHandler(onTick);
			m_timer.Start();
			onTick(null, null);
			Shown += new EventHandler(onShown);
		}

		private void onShown(object sender, EventArgs e)
		{
			foreach (WindowModel w in m_host.model.Windows.items)
				if (w.Visible)
					showToolWindow(w);
		}

		/// <summary>
		/// Shows or hides a tool window's form at the main window's right.
		/// </summary>
		public void showToolWindow(WindowModel window)
		{
			Form f = window.form;
			if (f == null)
				return;
			if (window.Visible && !f.Visible)
			{
				f.StartPosition = FormStartPosition.Manual;
				f.Location = new Point(Right, Top);
				f.Size = new Size(350, Height);
				f.Show(this);
			}
			else if (!window.Visible && f.Visible)
				f.Hide();
		}

		private void onTick(object sender, EventArgs e)
		{
			m_status.Text = m_host.model.StatusBar.Text;
			refreshMenus();
			refreshProjects();
			refreshPanes();
			refreshTasks();
		}

		#region menus
		private void refreshMenus()
		{
			StringBuilder shape = new StringBuilder();
			foreach (CommandBarModel bar in m_host.model.commandBars.allBars())
			{
				shape.Append(bar.Name).Append('[');
				foreach (CommandBarControlModel c in bar.controls.items)
					shape.Append(c.Caption).Append(c.Visible).Append(',');
				shape.Append(']');
			}
			if (shape.ToString() == m_menuShape)
				return;
			m_menuShape = shape.ToString();
			m_menu.Items.Clear();
			foreach (CommandBarModel bar in m_host.model.commandBars.items)
			{
				ToolStripMenuItem top = new ToolStripMenuItem(bar.Name);
				addControls(top, bar);
				if (top.DropDownItems.Count > 0)
					m_menu.Items.Add(top);
			}
		}

		private void addControls(ToolStripMenuItem menu, CommandBarModel bar)
		{
			foreach (CommandBarControlModel c in bar.controls.items)
			{
				if (!c.Visible)
					continue;
				ToolStripMenuItem item = new ToolStripMenuItem(c.Caption);
				item.Tag = c;
				if (c.popupBar != null)
					addControls(item, c.popupBar);
				else
					item.Click += new EventHandler(onCommand);
				menu.DropDownItems.Add(item);
			}
		}

		private void onCommand(object sender, EventArgs e)
		{
			CommandModel command = ((CommandBarControlModel) ((ToolStripItem) sender).Tag).command;
			if (command == null)
				return;
			try
			{
				if (!m_host.executeCommand(command.Name))
					m_host.model.StatusBar.Text = "Command \"" + command.Name + "\" is not available.";
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Studio");
			}
		}
		#endregion

		#region projects
		private void refreshProjects()
		{
			StringBuilder shape = new StringBuilder(m_host.model.Solution.FullName);
			foreach (ProjectModel p in m_host.model.Solution.items)
				shape.Append('|').Append(p.UniqueName).Append(count(p.ProjectItems));
			if (shape.ToString() == m_projectShape)
				return;
			m_projectShape = shape.ToString();
			Text = "Studio - " + m_host.model.Solution.FullName;
			m_projects.Nodes.Clear();
			foreach (ProjectModel p in m_host.model.Solution.items)
			{
				TreeNode node = new TreeNode(p.Name);
				node.Tag = p;
				addItems(node, p.ProjectItems);
				m_projects.Nodes.Add(node);
			}
			m_projects.ExpandAll();
		}

		private static int count(ProjectItemsModel items)
		{
			int n = items.items.Count;
			foreach (ProjectItemModel i in items.items)
				n += count(i.ProjectItems);
			return n;
		}

		private void addItems(TreeNode parent, ProjectItemsModel items)
		{
			foreach (ProjectItemModel i in items.items)
			{
				TreeNode node = new TreeNode(i.Name);
				node.Tag = i;
				addItems(node, i.ProjectItems);
				parent.Nodes.Add(node);
			}
		}

		private void onSelect(object sender, TreeViewEventArgs e)
		{
			m_host.select(e.Node.Tag);
		}

		private void onOpen(object sender, TreeNodeMouseClickEventArgs e)
		{
			ProjectItemModel item = e.Node.Tag as ProjectItemModel;
			if (item != null && item.Kind == ProjectItemModel.FILE_KIND)
				m_host.model.OpenFile(EnvDTE.Constants.vsViewKindCode, item.fullName);
		}
		#endregion

		#region panes and tasks
		private void refreshPanes()
		{
			foreach (OutputWindowPaneModel pane in m_host.model.Windows.output.OutputWindowPanes.items)
			{
				TabPage page = null;
				foreach (TabPage p in m_tabs.TabPages)
					if (p.Tag == pane)
						page = p;
				if (page == null)
				{
					page = new TabPage(pane.Name);
					page.Tag = pane;
					TextBox box = new TextBox();
					box.Multiline = true;
					box.ReadOnly = true;
					box.ScrollBars = ScrollBars.Both;
					box.Dock = DockStyle.Fill;
					page.Controls.Add(box);
					m_tabs.TabPages.Add(page);
				}
				TextBox text = (TextBox) page.Controls[0];
				string t = pane.text.Replace("\r\n", "\n").Replace("\n", "\r\n");
				if (text.Text != t)
					text.Text = t;
			}
		}

		private void refreshTasks()
		{
			StringBuilder shape = new StringBuilder();
			ArrayList tasks = m_host.model.Windows.taskList.TaskItems.items;
			foreach (TaskItemModel t in tasks)
				shape.Append(t.GetHashCode()).Append(t.Description).Append('|');
			if (shape.ToString() == m_taskShape)
				return;
			m_taskShape = shape.ToString();
			m_tasks.Items.Clear();
			foreach (TaskItemModel t in tasks)
			{
				ListViewItem item = new ListViewItem(new string[] { t.Category, t.Description, t.FileName, t.Line.ToString() });
				item.Tag = t;
				m_tasks.Items.Add(item);
			}
		}

		private void onNavigate(object sender, EventArgs e)
		{
			if (m_tasks.SelectedItems.Count > 0)
				((TaskItemModel) m_tasks.SelectedItems[0].Tag).Navigate();
		}
		#endregion
	}
}
