using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using Dalvelix;
using UnitTestMonitor;

/// <summary>
/// The stand-in IDE with the add-in connected as the IDE connects it, over a fresh copy of a test
/// solution from data/. Commands run through Connect.Exec with their full names (behind the
/// licence); message boxes are closed and their texts kept.
/// </summary>
class AddinSession : IDisposable
{
	public const string ADDIN_NAME = "UnitTestMonitor.Connect";

	public Studio.Host host = new Studio.Host();
	public string dir;
	public string solutionPath;
	public ArrayList messages = new ArrayList();
	private Timer m_messageCloser = new Timer();

	public AddinSession(string solution)
	{
		dir = TestPaths.newTempDir();
		copy(Path.Combine(TestPaths.data, solution), dir);
		solutionPath = Path.Combine(dir, solution + ".sln");
		m_messageCloser.Interval = 50;
		m_messageCloser.Tick += delegate { closeMessageBoxes(); };
		m_messageCloser.Start();
		host.loadAddin(ADDIN_NAME, AppDomain.CurrentDomain.BaseDirectory, Extensibility.ext_ConnectMode.ext_cm_AfterStartup);
		host.openSolution(solutionPath);
	}

	public void Dispose()
	{
		host.closeSolution();
		host.unloadAddin();
		m_messageCloser.Dispose();
	}

	private static void copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from))
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		foreach (string sub in Directory.GetDirectories(from))
			copy(sub, Path.Combine(to, Path.GetFileName(sub)));
	}

	private void closeMessageBoxes()
	{
		foreach (Form form in new ArrayList(Application.OpenForms))
		{
			FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			if (text != null && form.Visible)
			{
				messages.Add(text.GetValue(form));
				form.Close();
			}
		}
	}

	public Connect connect
	{
		get { return (Connect)host.addin; }
	}

	/// <summary>Runs the add-in command by its short name, as the IDE hands it on; true when handled.</summary>
	public bool exec(string command)
	{
		object varIn = null, varOut = null;
		bool handled = false;
		connect.Exec(ADDIN_NAME + "." + command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
		return handled;
	}

	public vsCommandStatus status(string command)
	{
		vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
		object text = null;
		connect.QueryStatus(ADDIN_NAME + "." + command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
		return status;
	}

	/// <summary>The add-in's shared object of type T (the map Connect keeps).</summary>
	public T get<T>() where T : class
	{
		FieldInfo map = typeof(Connect).GetField("m_addinObjects", BindingFlags.NonPublic | BindingFlags.Instance);
		return ((TypeMap)map.GetValue(connect))[typeof(T)] as T;
	}

	public UTMConfiguration configuration
	{
		get { return get<UTMConfiguration>(); }
	}

	public Project project(string name)
	{
		foreach (Project prj in host.dte.Solution.Projects)
			if (prj.Name == name)
				return prj;
		return null;
	}

	/// <summary>Makes the project the user's selection, as a click in Solution Explorer does.</summary>
	public Project select(string name)
	{
		Project prj = project(name);
		host.select(prj);
		return prj;
	}

	/// <summary>
	/// Answers the next shown form named formName: fill sets its controls, then the named button is
	/// clicked. A timer created on the test's thread ticks inside the dialog's message loop.
	/// </summary>
	public static IDisposable answer(string formName, Action<Form> fill, string buttonName)
	{
		Timer timer = new Timer();
		timer.Interval = 50;
		timer.Tick += delegate
		{
			Form form = Application.OpenForms[formName];
			if (form == null || !form.Visible)
				return;
			timer.Stop();
			if (fill != null)
				fill(form);
			((Button)find(form, buttonName)).PerformClick();
		};
		timer.Start();
		return timer;
	}

	/// <summary>The control named name anywhere on the form.</summary>
	public static Control find(Form form, string name)
	{
		return form.Controls.Find(name, true)[0];
	}
}
