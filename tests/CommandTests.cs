using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.Win32;
using Dalvelix;
using UnitTestMonitor;
using Xunit;

/// <summary>
/// The add-in's commands, each run through Connect.Exec as the IDE runs it.
/// </summary>
public class CommandTests
{
	/// <summary>
	/// Answers the next message box with Yes; the session's own closer, which answers No, waits
	/// meanwhile.
	/// </summary>
	internal static IDisposable yes(AddinSession session)
	{
		Timer closer = (Timer)typeof(AddinSession).GetField("m_messageCloser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(session);
		closer.Stop();
		Timer timer = new Timer();
		timer.Interval = 50;
		timer.Tick += delegate
		{
			foreach (Form form in Application.OpenForms)
			{
				if (form.GetType().Name == "MessageBoxForm" && form.Visible)
				{
					timer.Stop();
					form.DialogResult = DialogResult.Yes;
					closer.Start();
					return;
				}
			}
		};
		timer.Start();
		return timer;
	}

	[Fact]
	public void EnableStoresAndDisableClearsTheSolutionConfiguration()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			Globals globals = session.host.dte.Solution.Globals;
			session.exec("EnableAnyUnit");
			session.host.executeCommand("File.SaveAll");
			Assert.Equal("Yes", globals["utm.general.enable"]);
			Assert.Contains("utm.general.enable = Yes", File.ReadAllText(session.solutionPath));

			using (yes(session))
				session.exec("DisableAnyUnit");
			session.host.executeCommand("File.SaveAll");
			Assert.False(session.configuration.solutionConfiguration.isEnabled);
			Assert.DoesNotContain("utm.", File.ReadAllText(session.solutionPath));
		}
	}

	[Fact]
	public void MarkAndUnmarkSetTheProjectsLayout()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			session.exec("EnableAnyUnit");
			Project project = session.select("CsLib");
			session.exec("MarkAsTestProject");
			Assert.Equal(TestProjectHelper.LEGACY_TEST_PROJECT_LAYOUT, project.Globals["utm.layout"]);
			session.exec("UnmarkAsTestProject");
			Assert.False(project.Globals.get_VariablePersists("utm.layout"));
			Assert.Equal(new object[] {
				"Project 'CsLib' is now marked as a test project.",
				"Project 'CsLib' is now unmarked as a test project." }, session.messages.ToArray());
		}
	}

	[Fact]
	public void ToggleTestRunnerShowsAndHidesItsWindow()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			Window runner = session.host.dte.Windows.Item(PaneUser.RUNNER_WINDOW);
			bool visible = runner.Visible;
			session.exec("ToggleTestRunner");
			Assert.Equal(!visible, runner.Visible);
			session.exec("ToggleTestRunner");
			Assert.Equal(visible, runner.Visible);
		}
	}

	/// <summary>
	/// Setup.sln holds only a setup project, a kind the add-in does not support; App holds one
	/// beside its supported projects.
	/// </summary>
	[Fact]
	public void NoCommandsAvailableExplainsAnUnsupportedSolutionOrProject()
	{
		using (AddinSession session = new AddinSession("Setup"))
		{
			session.exec("EnableAnyUnit");
			session.exec("NoCommandsAvailable");
			Assert.Equal(new object[] { "AnyUnit can not apply any command to this item because this solution does not have any supported projects." },
				session.messages.ToArray());
		}
		using (AddinSession session = new AddinSession("App"))
		{
			session.exec("EnableAnyUnit");
			session.select("Setup");
			session.exec("NoCommandsAvailable");
			Assert.Equal(new object[] { "AnyUnit can not apply any command to this item because this project type is not supported." },
				session.messages.ToArray());
		}
	}

	/// <summary>
	/// A layout folder added to the add-in's settings in the registry (as Tools->Options does) is
	/// mounted once the options are reloaded.
	/// </summary>
	[Fact]
	public void ReloadOptionsRereadsTheLayoutFolders()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			StudioEnvironment env = session.configuration.studioEnvironment;
			RegistryKey addin = env.currentUserAddinKey != null ? env.currentUserAddinKey : env.localMachineAddinKey;
			using (RegistryKey dirs = addin.CreateSubKey("AnyUnit Language Settings\\AdditionalTemplateDirectories"))
			{
				dirs.SetValue("ReloadOptionsTest", Path.Combine(TestPaths.data, "layouts"));
				try
				{
					Assert.DoesNotContain("Simple", session.get<LayoutManagerHolder>().manager.layouts);
					session.exec("ReloadOptions");
					Assert.Contains("Simple", session.get<LayoutManagerHolder>().manager.layouts);
				}
				finally
				{
					dirs.DeleteValue("ReloadOptionsTest");
				}
			}
		}
	}

	/// <summary>
	/// The layout chosen and the solution's layout folders are stored with the solution; folders
	/// picked with Add, inside the solution's folder and beside it, are stored relative to it and
	/// their layouts offered.
	/// </summary>
	[Fact]
	public void LayoutConfigurationSavesTheActiveLayoutAndFolders()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			session.exec("EnableAnyUnit");
			string simple = Path.Combine(TestPaths.data, "layouts", "Simple");
			// A solution layout folder, as an earlier Layout Configuration left it.
			copyLayout(simple, Path.Combine(session.dir, "layouts", "Simple"));
			session.get<LayoutManagerHolder>().manager.addSolutionDir("layouts", session.dir);
			copyLayout(simple, Path.Combine(session.dir, "morelayouts", "Extra"));
			string team = TestPaths.newTempDir();
			copyLayout(simple, Path.Combine(team, "Team"));

			object[] offered = null;
			using (AddinSession.answer("LayoutConfigurationForm", delegate(Form form)
				{
					addFolder(form, Path.Combine(session.dir, "morelayouts"));
					addFolder(form, team);
					ComboBox layouts = (ComboBox)AddinSession.find(form, "m_layouts");
					offered = new object[layouts.Items.Count];
					layouts.Items.CopyTo(offered, 0);
					layouts.SelectedItem = "Simple";
				}, "okButton"))
				session.exec("LayoutConfiguration");
			Globals globals = session.host.dte.Solution.Globals;
			Assert.Equal("Simple", globals["utm.layouts.active_layout"]);
			Assert.Equal("layouts;morelayouts;../" + Path.GetFileName(team), globals["utm.layouts.layout_dirs"]);
			Assert.Contains("Extra", offered);
			Assert.Contains("Team", offered);
		}
	}

	/// <summary>
	/// Add Test Case on CsLib, whose test project is VbLib, with the Class View active: its
	/// selection is no text, so the dialog opens with the bare prefix as the case name.
	/// </summary>
	[Fact]
	public void AddTestCaseOpensFromTheClassView()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			session.exec("EnableAnyUnit");
			Project tests = session.project("VbLib");
			tests.Globals["utm.layout"] = "VBNUnit";
			tests.Globals["utm.suite"] = "TestLib";
			tests.Globals["utm.projectUnderTest"] = session.select("CsLib").UniqueName;
			session.host.dte.Windows.Item(Studio.WindowsModel.CLASS_VIEW).Activate();
			string name = null;
			using (AddinSession.answer("AddTestCaseForm",
				delegate(Form form) { name = AddinSession.find(form, "testCaseNameTextBox").Text; }, "cancel_button"))
				session.exec("AddTestCase");
			Assert.Equal(session.configuration.solutionConfiguration.unitTestSection.testcasePrefix, name);
			Assert.Empty(session.messages);
		}
	}

	/// <summary>
	/// A command the add-in's toolbar adds by its full name is registered under that name, and
	/// found there by the toolbar of a later session.
	/// </summary>
	[Fact]
	public void ToolBarRegistersACommandUnderItsFullName()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			StudioEnvironment env = session.configuration.studioEnvironment;
			new UnitTestMonitor.ToolBar(env, "Extra").addCommand(AddinSession.ADDIN_NAME + ".Extra", "Extra", "Extra", 1);
			Assert.NotNull(session.host.dte.Commands.Item(AddinSession.ADDIN_NAME + ".Extra", -1));
			new UnitTestMonitor.ToolBar(env, "Extra").addCommand(AddinSession.ADDIN_NAME + ".Extra", "Extra", "Extra", 1);
		}
	}

	/// <summary>
	/// Clicks the Layout Configuration form's Add and picks the folder in the folder dialog.
	/// </summary>
	static void addFolder(Form form, string folder)
	{
		FolderBrowserDialog dialog = (FolderBrowserDialog)form.GetType().GetField("folderBrowserDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		using (Timer timer = new Timer())
		{
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form shown in Application.OpenForms)
					if (shown.Text == "Browse For Folder" && shown.Visible)
					{
						timer.Stop();
						dialog.SelectedPath = folder;
						((Button)PaneUser.find(shown, typeof(Button), "OK")).PerformClick();
						return;
					}
			};
			timer.Start();
			((Button)AddinSession.find(form, "addLineButton")).PerformClick();
		}
	}

	static void copyLayout(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from))
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
	}
}
