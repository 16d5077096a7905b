// Stand-in for the IDE (Visual Studio's automation model host): the host program. It registers and
// connects an add-in, opens a solution, runs commands as the IDE does and shows the plain main window.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Studio
{
	public class Host
	{
		/// <summary>
		/// The stand-in's own registry key (under HKLM and HKCU).
		/// </summary>
		public const string REGISTRY_ROOT = "Software\\Studio\\7.1";
		public const string ADDIN_PROGID = "UnitTestMonitor.Connect";

		private DteModel m_dte;
		private AddInModel m_addIn = null;
		private string m_addinFolder = null;
		private string m_installDir;
		private MainWindow m_window = null;

		/// <summary>
		/// Builds the IDE model and writes the stand-in's registry data: InstallDir and the wizard
		/// files under it.
		/// </summary>
		public Host()
		{
			m_dte = new DteModel(this);
			string bin = Path.GetDirectoryName(typeof(Host).Assembly.Location);
			m_installDir = Path.Combine(bin, "ide", "Common7", "IDE") + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(m_installDir);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(REGISTRY_ROOT))
				key.SetValue("InstallDir", m_installDir);
			writeWizard(Path.Combine("vc7", "vcprojects"), "mc++emptyproj.vsz");
			writeWizard(Path.Combine("vc#", "CSharpProjects"), "CSharpEmpty.vsz");
		}

		private void writeWizard(string folder, string name)
		{
			string dir = wizardFolder(folder);
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, name), "VSWIZARD 7.0\r\nWizard=VsWizard.VsWizardEngine.7.1\r\nParam=\"WIZARD_NAME = " + Path.GetFileNameWithoutExtension(name) + "\"\r\n");
		}

		/// <summary>
		/// A wizard folder as the IDE finds it: relative to InstallDir, two levels up.
		/// </summary>
		public string wizardFolder(string folder)
		{
			return Path.GetFullPath(Path.Combine(Path.Combine(m_installDir, Path.Combine("..", "..")), folder));
		}

		#region facade
		/// <summary>
		/// The DTE as the add-in sees it.
		/// </summary>
		public EnvDTE.DTE dte
		{
			get { return (EnvDTE.DTE) m_dte.proxy; }
		}

		/// <summary>
		/// The IDE model behind the DTE.
		/// </summary>
		public DteModel model
		{
			get { return m_dte; }
		}

		/// <summary>
		/// The connected add-in object.
		/// </summary>
		public object addin
		{
			get { return m_addIn == null ? null : m_addIn.Object; }
		}

		/// <summary>
		/// Registers the add-in as its installer would, creates it by its ProgID from the assemblies of
		/// addinFolder and connects it.
		/// </summary>
		public object loadAddin(string progId, string addinFolder, Extensibility.ext_ConnectMode mode)
		{
			m_addinFolder = Path.GetFullPath(addinFolder);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(REGISTRY_ROOT + "\\Addins\\" + progId))
			{
				key.SetValue("InstallPath", m_addinFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
				key.SetValue("RegisteredOwner", Environment.UserName);
				key.SetValue("RegisteredOrganization", "Studio stand-in");
			}
			string vsz = Path.Combine(m_addinFolder, "DalvelixEmptyProject.vsz");
			if (File.Exists(vsz))
			{
				string dir = wizardFolder(Path.Combine("vb7", "VBProjects"));
				Directory.CreateDirectory(dir);
				File.Copy(vsz, Path.Combine(dir, "DalvelixEmptyProject.vsz"), true);
			}
			Type type = findProgId(progId);
			if (type == null)
				throw new COMException("Class not registered: " + progId);
			m_addIn = new AddInModel(progId);
			m_addIn.Object = Activator.CreateInstance(type);
			Extensibility.IDTExtensibility2 ext = (Extensibility.IDTExtensibility2) m_addIn.Object;
			Array custom = new object[0];
			ext.OnConnection(dte, mode, m_addIn.proxy, ref custom);
			ext.OnStartupComplete(ref custom);
			return m_addIn.Object;
		}

		public void unloadAddin()
		{
			if (m_addIn == null)
				return;
			Extensibility.IDTExtensibility2 ext = (Extensibility.IDTExtensibility2) m_addIn.Object;
			Array custom = new object[0];
			ext.OnBeginShutdown(ref custom);
			ext.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			m_addIn.Object = null;
			m_addIn = null;
		}

		/// <summary>
		/// Opens a solution (closing the open one) and raises Opened.
		/// </summary>
		public void openSolution(string slnPath)
		{
			if (m_dte.Solution.IsOpen)
				closeSolution();
			m_dte.Solution.open(slnPath);
			m_dte.Events.solutionEvents.raiseOpened();
		}

		/// <summary>
		/// Raises BeforeClosing, saves what changed (as a user answering Yes), closes, raises AfterClosing.
		/// </summary>
		public void closeSolution()
		{
			m_dte.Events.solutionEvents.raiseBeforeClosing();
			saveAll();
			foreach (DocumentModel d in new ArrayList(m_dte.Documents.items))
				d.Close(EnvDTE.vsSaveChanges.vsSaveChangesNo);
			m_dte.SelectedItems.items.Clear();
			m_dte.Solution.close();
			m_dte.Events.solutionEvents.raiseAfterClosing();
		}

		/// <summary>
		/// Runs a command as the IDE does: raises BeforeExecute; an add-in's command is asked QueryStatus
		/// and runs Exec only when enabled; raises AfterExecute. True if it ran.
		/// </summary>
		public bool executeCommand(string fullName)
		{
			CommandModel command = m_dte.Commands.Item(fullName, -1);
			if (m_dte.Events.raiseBeforeExecute(command))
				return false;
			bool ran = true;
			if (command.addIn != null)
			{
				EnvDTE.IDTCommandTarget target = (EnvDTE.IDTCommandTarget) command.addIn.Object;
				EnvDTE.vsCommandStatus status = EnvDTE.vsCommandStatus.vsCommandStatusUnsupported;
				object text = null;
				target.QueryStatus(fullName, EnvDTE.vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
				ran = (status & EnvDTE.vsCommandStatus.vsCommandStatusEnabled) != 0;
				if (ran)
				{
					object varIn = null;
					object varOut = null;
					bool handled = false;
					target.Exec(fullName, EnvDTE.vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
				}
			}
			else
				runIdeCommand(fullName);
			if (ran)
				m_dte.Events.raiseAfterExecute(command);
			return ran;
		}

		/// <summary>
		/// What SelectedItems and ActiveSolutionProjects answer: a project or a project item (its model
		/// or proxy); null selects nothing. The Solution Explorer becomes the active window.
		/// </summary>
		public void select(object projectOrItem)
		{
			object o = Model.unwrap(projectOrItem);
			m_dte.SelectedItems.items.Clear();
			if (o is ProjectModel)
				m_dte.SelectedItems.items.Add(new SelectedItemModel((ProjectModel) o, null));
			else if (o is ProjectItemModel)
				m_dte.SelectedItems.items.Add(new SelectedItemModel(null, (ProjectItemModel) o));
			m_dte.activeWindow = (WindowModel) m_dte.Windows.Item(WindowsModel.SOLUTION_EXPLORER);
		}

		/// <summary>
		/// All text written to an Output window pane; empty when there is no such pane.
		/// </summary>
		public string outputText(string paneName)
		{
			foreach (OutputWindowPaneModel p in m_dte.Windows.output.OutputWindowPanes.items)
				if (p.Name == paneName)
					return p.text;
			return "";
		}

		/// <summary>
		/// Shows the plain main window; returns when it is closed.
		/// </summary>
		public void runMainWindow()
		{
			m_window = new MainWindow(this);
			Application.Run(m_window);
			m_window = null;
		}
		#endregion

		#region the IDE's own
		private void runIdeCommand(string name)
		{
			if (name == "File.SaveAll")
				saveAll();
			else if (name == "View.NextTask" || name == "View.PreviousTask")
			{
				TaskListModel list = m_dte.Windows.taskList;
				ArrayList tasks = list.TaskItems.items;
				if (tasks.Count == 0)
					return;
				int i = tasks.IndexOf(list.selected) + (name == "View.NextTask" ? 1 : -1);
				((TaskItemModel) tasks[(i + tasks.Count) % tasks.Count]).Navigate();
			}
		}

		private void saveAll()
		{
			m_dte.Documents.SaveAll();
			foreach (ProjectModel p in m_dte.Solution.items)
				if (p.IsDirty)
					p.Save("");
			if (m_dte.Solution.IsOpen && m_dte.Solution.IsDirty)
				m_dte.Solution.save();
		}

		/// <summary>
		/// The class whose [ProgId] is progId, from the loaded assemblies or those of the add-in's folder.
		/// </summary>
		public Type findProgId(string progId)
		{
			Type t = findProgId(progId, AppDomain.CurrentDomain.GetAssemblies());
			if (t == null && m_addinFolder != null)
			{
				ArrayList loaded = new ArrayList();
				foreach (string f in Directory.GetFiles(m_addinFolder, "*.dll"))
					try
					{
						loaded.Add(Assembly.LoadFrom(f));
					}
					catch (BadImageFormatException) {}
				t = findProgId(progId, (Assembly[]) loaded.ToArray(typeof(Assembly)));
			}
			return t;
		}

		private static Type findProgId(string progId, Assembly[] assemblies)
		{
			foreach (Assembly a in assemblies)
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t == null)
						continue;
					ProgIdAttribute p = (ProgIdAttribute) Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute), false);
					if (p != null && p.Value == progId)
						return t;
				}
			}
			return null;
		}

		/// <summary>
		/// Shows or hides a tool window's form beside the main window, while that runs.
		/// </summary>
		public void showToolWindow(WindowModel window)
		{
			if (m_window != null)
				m_window.showToolWindow(window);
		}
		#endregion

		/// <summary>
		/// The program a user starts: Studio.exe path\to\App.sln
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Host host = new Host();
			try
			{
				host.loadAddin(ADDIN_PROGID, Path.GetDirectoryName(typeof(Host).Assembly.Location),
					Extensibility.ext_ConnectMode.ext_cm_Startup);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Studio: the add-in " + ADDIN_PROGID + " was not loaded: " + e.Message);
			}
			if (args.Length > 0)
				host.openSolution(args[0]);
			host.runMainWindow();
			if (host.m_dte.Solution.IsOpen)
				host.closeSolution();
			host.unloadAddin();
		}
	}
}
