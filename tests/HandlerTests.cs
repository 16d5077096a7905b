using System;
using System.IO;
using System.Windows.Forms;
using UnitTestMonitor;
using Xunit;

/// <summary>
/// The add-in's handlers of solution and task list events and its two dialogs (Add Test Set,
/// About).
/// </summary>
public class HandlerTests
{
	[Fact]
	public void SolutionEventsReachTheHandlers()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			string testFile = Path.ChangeExtension(session.solutionPath, ".test");
			session.exec("EnableAnyUnit");
			TestSetCollection sets = session.get<TestRunner>().testSetCollection;

			// File.SaveAll and closing the solution save the test sets.
			sets.addTestSet(new TestSet("Nightly", "night runs"));
			session.host.executeCommand("File.SaveAll");
			Assert.Equal("Nightly,n night runs:", File.ReadAllText(testFile).Trim());
			sets.addTestSet(new TestSet("Weekly", "week runs"));
			session.host.closeSolution();
			Assert.Null(session.get<TestRunner>());
			Assert.Contains("Weekly,n week runs:", File.ReadAllText(testFile));

			// Opening loads the solution's configuration and a runner with its test sets.
			session.host.openSolution(session.solutionPath);
			Assert.True(session.configuration.solutionConfiguration.isEnabled);
			Assert.Equal(2, session.get<TestRunner>().testSetCollection.testSets.Count);
			Assert.Empty(session.messages);
		}
	}

	/// <summary>
	/// A set's description holding ',' and ':' comes back whole, with the flags of the set and its
	/// tests, when the solution is closed and opened again.
	/// </summary>
	[Fact]
	public void TestSetDescriptionsComeBackWhole()
	{
		using (AddinSession session = new AddinSession("Runs"))
		{
			((TestSet)session.get<TestRunner>().testSetCollection.testSets[0]).description = "C#, C++: all";
			session.host.closeSolution();
			session.host.openSolution(session.solutionPath);
			TestSet unit = (TestSet)session.get<TestRunner>().testSetCollection.testSets[0];
			Assert.Equal("Unit,y C#, C++: all", unit.name + (unit.isActive ? ",y " : ",n ") + unit.description);
			foreach (Test test in unit)
				Assert.True(test.isActive, test.name);
		}
	}

	/// <summary>
	/// Renaming the project under test Calc points its test projects at its new unique name, saved
	/// with them; removing it, answered Yes, removes its test projects from the solution and the
	/// test sets. Its file lies in the folder given, or beside the solution.
	/// </summary>
	[Theory]
	[InlineData("Calc\\")]
	[InlineData("")]
	public void ATestedProjectRenamedOrRemovedTakesItsTestProjectsAlong(string folder)
	{
		using (AddinSession session = new AddinSession("Runs"))
		{
			if (folder == "")
			{
				session.host.closeSolution();
				File.Move(Path.Combine(session.dir, "Calc", "Calc.vcproj"), Path.Combine(session.dir, "Calc.vcproj"));
				foreach (string file in new string[] { session.solutionPath, Path.Combine(session.dir, "CsTests", "CsTests.csproj"), Path.Combine(session.dir, "CppTests", "CppTests.vcproj") })
					File.WriteAllText(file, File.ReadAllText(file).Replace("Calc\\Calc.vcproj", "Calc.vcproj"));
				session.host.openSolution(session.solutionPath);
			}
			EnvDTE.Project calc = session.project("Calc");
			calc.Name = "Calculator";
			session.host.executeCommand("File.SaveAll");
			Assert.Equal(folder + "Calculator.vcproj", session.project("CppTests").Globals["utm.projectUnderTest"]);
			Assert.Contains("utm.projectUnderTest=\"" + folder + "Calculator.vcproj\"", File.ReadAllText(Path.Combine(session.dir, "CsTests", "CsTests.csproj")));

			using (CommandTests.yes(session))
				session.host.dte.Solution.Remove(calc);
			Assert.Equal(0, session.host.dte.Solution.Projects.Count);
			foreach (TestSet set in session.get<TestRunner>().testSetCollection.testSets)
				Assert.True(set.isEmpty, set.name);
			Assert.Empty(session.messages);
		}
	}

	/// <summary>
	/// Navigating a build error opens its file as the IDE does; an AnyUnit item shows its message
	/// until the add-in is unloaded, which unhooks its task list handler.
	/// </summary>
	[Fact]
	public void TaskListNavigationReachesTheAddinForItsOwnItemsOnly()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			string file = Path.Combine(session.dir, "CsLib", "Calculator.cs");
			EnvDTE.TaskItems items = ((EnvDTE.TaskList)session.host.dte.Windows.Item(EnvDTE.Constants.vsWindowKindTaskList).Object).TaskItems;
			items.Add("Build Error", "", "error", EnvDTE.vsTaskPriority.vsTaskPriorityHigh, null, false, file, 2, true, true).Navigate();
			Assert.Equal(file, session.host.dte.ActiveDocument.FullName);

			items.Add("AnyUnit", "", "first", EnvDTE.vsTaskPriority.vsTaskPriorityHigh, null, false, file, 2, true, true).Navigate();
			session.host.unloadAddin();
			items.Add("AnyUnit", "", "second", EnvDTE.vsTaskPriority.vsTaskPriorityHigh, null, false, file, 2, true, true).Navigate();
			Assert.Equal("first", session.host.outputText("AnyUnit - Message"));
		}
	}

	/// <summary>
	/// The pane's Add Test Set: a name and description entered are added (disabled); a duplicate
	/// name is refused and the dialog stays open; Cancel adds nothing.
	/// </summary>
	[Fact]
	public void AddTestSetDialogAddsWhatTheUserEntered()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			session.exec("EnableAnyUnit");
			PaneUser user = new PaneUser(session);
			using (AddinSession.answer("AddTestSetForm", delegate(Form form)
				{
					AddinSession.find(form, "m_testSetName").Text = "Nightly";
					AddinSession.find(form, "m_testSetDescription").Text = "night runs";
				}, "ok_button"))
				user.click(null, "Add Test Set", null);
			using (AddinSession.answer("AddTestSetForm", delegate(Form form)
				{
					AddinSession.find(form, "m_testSetName").Text = "Nightly";
					((Button)AddinSession.find(form, "ok_button")).PerformClick();
				}, "cancel_button"))
				user.click(null, "Add Test Set", null);

			TestSetCollection sets = session.get<TestRunner>().testSetCollection;
			Assert.Single(sets.testSets);
			Assert.Equal("night runs", ((TestSet)sets.testSets[0]).description);
			Assert.False(user.node("Nightly", null).Checked);
			Assert.Equal(new object[] { "Duplicate test set name. Test set Nightly already exists." }, session.messages.ToArray());
		}
	}

	[Fact]
	public void AboutShowsOwnerAndVersion()
	{
		using (AddinSession session = new AddinSession("App"))
		{
			string[] shown = null;
			using (AddinSession.answer("AboutForm", delegate(Form form)
				{
					shown = new string[] { AddinSession.find(form, "m_versionNumber").Text, AddinSession.find(form, "m_registeredOwner").Text };
				}, "ok_button"))
				Assert.True(session.exec("AnyUnitAbout"));
			Assert.Equal(new string[] { "Version 1.3.1", "Registered to: " + Environment.UserName }, shown);
		}
	}
}
