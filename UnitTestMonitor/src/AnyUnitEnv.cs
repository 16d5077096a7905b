/*
 * Defines add-in commands that each pair a status check with an action, and a runner that launches
 * the NUnit console on a built project and turns its XML report into a tree of test nodes. Each
 * command reports in queryStatus whether it is offered and does its work in exec. Most of the
 * status checks first require an open solution whose configuration exists and is enabled, then
 * look at the current project. The three run commands collect test projects and hand them to
 * TestProjectRunner with the TypeMap given at construction. NUnitExec.run resolves the output
 * assembly, runs the console in the project's working directory, reads back the temporary XML
 * report, and feeds it through fillResults, which walks results and test-suite elements
 * recursively.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using EnvDTE;
using VSLangProj;

using Dalvelix;
using Dalvelix.AnyUnit.CodeGenerator;

namespace UnitTestMonitor
{
    /// <summary>
    /// Manages mark a project as a test project command
    /// </summary>
    public class MarkAsTestProject : UTMCommand
    {
		#region implementation

		public override string name { get { return "MarkAsTestProject"; } }

		public override string shortDescription { get { return "Mark As Test Project"; } }

		public override string longDescription { get { return "Mark As Test Project"; } }

        public override int iconId { get { return 1013; } }

        public override bool msOfficeIcon { get { return false; } }

		/// <summary>
		/// Registers the command under the add-in menu of three project-level context menus; unlike
		/// the run commands, this constructor does not add a toolbar button.
		/// </summary>
		public MarkAsTestProject(UTMConfiguration conf, ILicense lc, ToolBar bar)
			: base(conf, lc, bar)
		{
			addToCommandBar(m_env.classViewProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.solutionExplorerProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.crossProjectMultiProjectName, m_env.addInMenuName);
		}

		protected override vsCommandStatus queryStatus()
		{
			// The command is offered only when a solution is open, its configuration exists and is
			// enabled, and the current context is not a code window.
			if (m_env.solutionOpened && m_conf.solutionConfiguration != null && m_conf.solutionConfiguration.isEnabled &&
				!m_env.inCodeWindow)
			{
				Project prj = m_env.currentProject;
				// A project qualifies only if it is not already a test project, owns no test
				// projects and is not a legacy test project, so an already marked project never
				// offers the command again.
				if (prj != null && !TestProjectHelper.isTestProject(prj) && !TestProjectHelper.hasTestProjects(prj) &&
                    !TestProjectHelper.isLegacyTestProject(prj))
				{
					return vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
				}
			}
			return vsCommandStatus.vsCommandStatusUnsupported;
        }

        protected override bool exec()
        {
			// Acts on m_env.currentProject as read at call time and relies on queryStatus having
			// found it non-null when the command was enabled.
			TestProjectHelper.markAsTestProject(m_env.currentProject);
			VsUIHelper.info("Project '" + m_env.currentProject.Name + "' is now marked as a test project.");

			return true;
        }

		#endregion
    }

	/// <summary>
	/// Manages do nothing command
	/// </summary>
	public class NoCommandsAvailable : UTMCommand
	{
		#region implementation

		public override string name	{ get { return "NoCommandsAvailable"; } }

		public override string shortDescription { get { return "No commands available"; } }

		public override string longDescription	{ get {	return "No commands avaiable for this item"; } }

		public override int iconId { get { return 478; } }

		/// <summary>
		/// Registers on eight item-level menus, every menu the other commands use except the
		/// solution node menu, so it can stand in there when no other command applies.
		/// </summary>
		public NoCommandsAvailable(UTMConfiguration conf, ILicense lc)
			: base(conf, lc)
		{
			addToCommandBar(m_env.classViewProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.classViewItemName, m_env.addInMenuName);
			addToCommandBar(m_env.codeWindowName, m_env.addInMenuName);
			addToCommandBar(m_env.crossProjectMultiProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.objectBrowserObjectsPaneName, m_env.addInMenuName);
			addToCommandBar(m_env.objectBrowserMembersPaneName, m_env.addInMenuName);
			addToCommandBar(m_env.solutionExplorerProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.solutionExplorerItemName, m_env.addInMenuName);
		}

		protected override vsCommandStatus queryStatus()
		{
			if (m_env.solutionOpened && m_conf.solutionConfiguration != null && m_conf.solutionConfiguration.isEnabled)
			{
				// Enabled exactly in the cases the other commands turn away: the solution has no
				// supported project, or the current project is not eligible.
				if (!m_conf.isValidSolution || !TestProjectHelper.isEligible(m_env.currentProject))
				{
					return vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
				}
			}

			return vsCommandStatus.vsCommandStatusUnsupported;
		}

		protected override bool exec()
		{
			Tracer.detail("NoCommandsAvailable()");

			// The reason is picked in order: invalid solution first, then a non-null but
			// ineligible project, then the fallback. For example, a valid solution with no current
			// project gets the last text.
			string	msg = "AnyUnit can not apply any command to this item because ";
			if (!m_conf.isValidSolution)
			{
				msg += "this solution does not have any supported projects.";
			}
			else if (m_env.currentProject != null && !TestProjectHelper.isEligible(m_env.currentProject))
			{
				msg += "this project type is not supported.";
			}
			else
			{
				msg += "the item type is not recognized.";
			}

        	// The dialog is modal, so exec returns only after the user dismisses it.
        	MessageBox.Show(msg, "AnyUnit: Information",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);

			return true;
		}

		#endregion
	}

	/// <summary>
	/// NUnit exec and result processing
	/// </summary>
	[execute("NUnit 2.2.0", VsProjectHelper.ALL_PROJECT_KIND)]
	public class NUnitExec: IExec
	{
		private _DTE	m_appObject = null;
		private OutputWindowPane m_pane = null;

		/// <summary>
		/// Path to nunit-console.exe taken from the configuration XML. It stays empty when no
		/// config is given or the config lacks exactly one nunit_console element, and run then
		/// fails without starting a process.
		/// </summary>
		private string m_nunit_console_path = "";

		/// <summary>
		/// config is XML text, not a file path; a null config leaves the console path empty.
		/// </summary>
		public NUnitExec(_DTE appObject, OutputWindowPane pane, string config)
		{
			m_appObject = appObject;
			m_pane = pane;

			if (config != null)
			{
				readConfig(config);
			}
		}

		/// <summary>
		/// Sets the root status to true when the console exits with code 0, and to false on the
		/// early returns or on any exception. The parsed suites and cases are attached beneath the
		/// root.
		/// </summary>
		public TestResults run(Project prj)
		{
			// A null project, or one without an automation object, yields a failed result whose
			// name states the problem instead of throwing.
			if (prj == null || prj.Object == null)
			{
				TestResults results = new TestResults("No project");
				results.root.status = false;
				return results;
			}

			// Without a console path, the reason is written to the output pane when one exists,
			// and the result label points the user there.
			if (m_nunit_console_path == null || m_nunit_console_path.Length == 0)
			{
				if (m_pane != null)
				{
					m_pane.OutputString(String.Format("Project {0} - Path to nunit-console.exe is not set. Please check Tools->Options->Unit Testing settings." +
						Environment.NewLine, prj.Name));
				}
				TestResults results = new TestResults("See log for details");
				results.root.status = false;
				return results;
			}

			Tracer.debug("NUnitExec.run(" + prj.Name + ")");

			// The process-wide current directory is changed below, so it is saved here and
			// restored in finally even when building the path, running or reading throws.
			string savedDir = Directory.GetCurrentDirectory();
			TestResults testResults = new TestResults(prj.Name);
			try
			{
				Configuration conf = VsProjectHelper.activeConfiguration(prj);

				string outputFileName = null;
				// C# and VB projects share the same wrappers. The active configuration's output
				// path is combined with the output file name, e.g. bin\Debug\ plus Tests.dll gives
				// bin\Debug\Tests.dll, which may still be relative. Any other kind besides C++
				// leaves the name null, which makes the Path.Combine below throw, and the catch
				// marks the run failed.
				if (VsProjectHelper.isCSharpProject(prj) || VsProjectHelper.isVBProject(prj))
				{
					ProjectConfigurationProperties	cfgPropWrapper = new CSharpConfigurationPropertiesWrapper(conf.Properties);
					ProjectProperties propWrapper = new CSharpProjectPropertiesWrapper(prj.Properties);
					outputFileName = Path.Combine(cfgPropWrapper.OutputPath, propWrapper.OutputFileName);
				}
				else if (VsProjectHelper.isCppProject(prj))
				{
					// For C++ the linker's OutputFile setting is expanded through VsMacroHelper in
					// the context of the solution and the project before it is used as a path.
					Microsoft.VisualStudio.VCProjectEngine.VCConfiguration cfg = VsProjectHelper.Cpp.activeConfiguration(prj);
					Microsoft.VisualStudio.VCProjectEngine.VCLinkerTool linkerTool = VsProjectHelper.Cpp.getVcLinkerTool(cfg);
					VsMacroHelper.Context ctx = new VsMacroHelper.Context(m_appObject.Solution, prj);
					outputFileName = VsMacroHelper.expand(ctx, linkerTool.OutputFile);
				}

				// Falls back to the folder of the project file when no working directory is
				// configured. A relative output path is then resolved against that same folder.
				string workingDir = VsProjectHelper.workingDir(prj);
				if (workingDir == null || workingDir.Length == 0)
				{
					workingDir = Path.GetDirectoryName(prj.FullName);
				}
				Directory.SetCurrentDirectory(workingDir);

				if (!Path.IsPathRooted(outputFileName))
				{
					outputFileName = Path.Combine(workingDir, outputFileName);
				}
				Tracer.debug("Assembly to run:" + outputFileName);

				// NUnit writes its XML report to this temp file through the /xml switch. The file
				// is read back after the process exits, then deleted.
				string tmpFile = Path.GetTempFileName();
				// Both the report path and the assembly path are wrapped in quotes so paths
				// containing spaces reach the console as single arguments.
				string argStr = " /xml=\"" + tmpFile + "\" \"" + outputFileName + "\"";

				VsProcess proc = new VsProcess(m_nunit_console_path, argStr, workingDir, true);
				// Exit code 0 marks success. The output and the XML are still collected on other
				// codes, so individual failures can be shown in the tree.
				if (proc.run() == 0)
				{
					testResults.root.status = true;
				}

				testResults.output = proc.output;

				if (m_pane != null)
				{
					m_pane.OutputString(testResults.output);
				}

				string xml;
				// The reader is closed by the using block before File.Delete runs, so the file is
				// no longer held open when it is removed.
				using (TextReader rd = new StreamReader(tmpFile))
				{
					xml = rd.ReadToEnd();
				}
				File.Delete(tmpFile);

				testResults.xml = xml;

				Tracer.debug("nunit xml:" + xml);

				// Parse errors are caught inside fillResults, so a malformed report still returns
				// results with the output and raw XML filled in.
				fillResults(xml, testResults);
			}
			catch (Exception ex)
			{
				// Any failure along the way is logged with message and stack trace and turns the
				// whole run into a failure, while the results object is still returned.
				Tracer.error("Can not run nunit-console.exe");
				Tracer.error(ex.Message);
				Tracer.error(ex.StackTrace);
				testResults.root.status = false;
			}
			finally
			{
				Directory.SetCurrentDirectory(savedDir);
			}
			return testResults;
		}

		#region private
		/// <summary>
		/// Element and attribute names read from the NUnit XML report.
		/// </summary>
		private const string TEST_RESULTS_TAG = "test-results";
		private const string TEST_SUITE_TAG = "test-suite";
		private const string RESULTS_TAG = "results";
		private const string NAME_ATTR = "name";
		private const string SUCCESS_ATTR = "success";
		private const string EXECUTED_ATTR = "executed";
		private const string TEST_CASE_TAG = "test-case";
		private const string FAILURE_TAG = "failure";
		private const string MESSAGE_TAG = "message";
		private const string STACK_TRACE_TAG = "stack-trace";

		/// <summary>
		/// Walks test-results, then each test-suite, then its results element, and hands that
		/// element to parseResultsTag with the root node as parent. The top-level suite gets no
		/// node of its own, so its children become direct children of the root.
		/// </summary>
		private void fillResults(string xml, TestResults results)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// With no resolver, external resources referenced from the report are not loaded while
			// parsing.
			doc.XmlResolver = null;
			try
			{
				doc.LoadXml(xml);
				System.Xml.XmlElement root = doc.DocumentElement;
				// A report with a different root element leaves the tree empty and logs nothing.
				if (root.Name != TEST_RESULTS_TAG) return;
				foreach (System.Xml.XmlNode n in root)
				{
					if (n.NodeType == System.Xml.XmlNodeType.Element)
					{
						System.Xml.XmlElement el = n as System.Xml.XmlElement;
						if (el != null)
						{
							if (el.Name == TEST_SUITE_TAG)
							{
								foreach (System.Xml.XmlNode m in el.ChildNodes)
								{
									if (m.NodeType == System.Xml.XmlNodeType.Element)
									{
										System.Xml.XmlElement child = m as System.Xml.XmlElement;
										if (child.Name == RESULTS_TAG)
										{
											parseResultsTag(child, results.root);
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.error("Can not parse NUnit XML output");
				Tracer.error(ex.Message);
				Tracer.error(ex.StackTrace);
			}
		}

		/// <summary>
		/// Mutually recursive with parseTestSuiteTag: each nested suite becomes a child node whose
		/// own results element is walked again, so the node tree mirrors the nesting in the XML.
		/// Elements other than test-suite and test-case are ignored.
		/// </summary>
		private void parseResultsTag(System.Xml.XmlElement e, TestNode parent)
		{
			foreach (System.Xml.XmlNode n in e.ChildNodes)
			{
				if (n.NodeType == System.Xml.XmlNodeType.Element)
				{
					System.Xml.XmlElement child = n as System.Xml.XmlElement;
					if (child.Name == TEST_SUITE_TAG)
					{
						parseTestSuiteTag(child, parent);
					}
					if (child.Name == TEST_CASE_TAG)
					{
						parseTestCaseTag(child, parent);
					}
				}
			}
		}

		private void parseTestSuiteTag(System.Xml.XmlElement e, TestNode parent)
		{
			string name = e.GetAttribute(NAME_ATTR);
			string res = e.GetAttribute(SUCCESS_ATTR);
			bool success = false;
			// Only the exact text True counts as success. A missing attribute comes back as an
			// empty string, so that suite is marked failed.
			if (res != null && res == "True")
			{
				success = true;
			}

			// The node is attached to its parent before its children are parsed, so nested suites
			// hang under it in document order.
			TestNode node = new TestNode(name, success);
			parent.add(node);

			foreach (System.Xml.XmlNode n in e.ChildNodes)
			{
				if (n.NodeType == System.Xml.XmlNodeType.Element)
				{
					System.Xml.XmlElement child = n as System.Xml.XmlElement;
					if (child.Name == RESULTS_TAG)
					{
						parseResultsTag(child, node);
					}
				}
			}
		}


		private void parseTestCaseTag(System.Xml.XmlElement e, TestNode parent)
		{
			string name = e.GetAttribute(NAME_ATTR);
			string res = e.GetAttribute(SUCCESS_ATTR);
			string exec = e.GetAttribute(EXECUTED_ATTR);
			bool success = false;
			if (res != null && res == "True")
			{
				success = true;
			}

			// Test cases become TestCaseNode with their status set afterwards. A failure element
			// beneath the case adds the message subtree.
			TestNode node = new TestCaseNode(name);
			node.status = success;
			parent.add(node);

			foreach (System.Xml.XmlNode n in e.ChildNodes)
			{
				if (n.NodeType == System.Xml.XmlNodeType.Element)
				{
					System.Xml.XmlElement child = n as System.Xml.XmlElement;
					if (child.Name == FAILURE_TAG)
					{
						parseFailureTag(child, node);
					}
				}
			}
		}

		/// <summary>
		/// Builds case, then message, then Stack Trace: a TestFailure node under the test case and
		/// a Stack Trace node under that. A missing message or stack-trace element leaves an empty
		/// string.
		/// </summary>
		private void parseFailureTag(System.Xml.XmlElement e, TestNode parent)
		{
			string message = "";
			string stackTrace = "";
			foreach (System.Xml.XmlNode n in e.ChildNodes)
			{
				if (n.NodeType == System.Xml.XmlNodeType.Element)
				{
					System.Xml.XmlElement child = n as System.Xml.XmlElement;
					if (child.Name == MESSAGE_TAG)
					{
                        message = child.InnerText;
                    }
					if (child.Name == STACK_TRACE_TAG)
					{
						stackTrace = child.InnerText;
					}
				}
			}
			TestNode messageNode = new TestFailure(message);
			messageNode.status = false;
			parent.add(messageNode);

			TestNode stNode = new TestNode("Stack Trace", false, "", 0);
			stNode.description = stackTrace;

			if (stackTrace.Length != 0)
			{
				System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("in (?<path>.*?)\\:line (?<linenumber>[0-9]+)");
				System.Text.RegularExpressions.Match m = regex.Match(stackTrace);
				if (m.Success)
				{
					string	path = m.Groups["path"].Value;
					uint	line = uint.Parse(m.Groups["linenumber"].Value);
					messageNode.filename = path;
					messageNode.lineNumber = line;
					stNode.filename = path;
					stNode.lineNumber = line;
				}
			}
			messageNode.add(stNode);
		}

	    /// <summary>
	    /// Expects a configuration root holding exactly one nunit_console element at any depth,
	    /// whose value attribute is the console path. Zero or several such elements leave the path
	    /// unchanged, and parse errors are logged rather than thrown.
	    /// </summary>
	    private void readConfig(string xml)
	    {
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.XmlResolver = null;
			try
			{
				doc.LoadXml(xml);
				System.Xml.XmlElement root = doc.DocumentElement;
				if (root.Name != "configuration") return;
			
				System.Xml.XmlNodeList nl = root.GetElementsByTagName("nunit_console");
				if (nl.Count == 1)
				{
					System.Xml.XmlElement el = nl[0] as System.Xml.XmlElement;
					if (el != null)
					{
						m_nunit_console_path = el.GetAttribute("value");
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.error("Can't parse configuration:" + xml);
				Tracer.error(ex.Message);
				Tracer.error(ex.StackTrace);
			}
		}
		#endregion private
	}

    /// <summary>
    /// Manages reload options command
    /// </summary>
    public class ReloadOptions: UTMCommand
    {
		#region implementation

		public override string name { get { return "ReloadOptions"; } }

		public override string shortDescription { get { return "To handle callback from Tools->Options"; } }

		public override string longDescription { get { return "To handle callback from Tools->Options"; } }

		public override int iconId { get { return -1; } }

		/// <summary>
		/// The holder is shared with other parts of the add-in; exec replaces the manager it holds.
		/// </summary>
		public ReloadOptions(UTMConfiguration conf, LayoutManagerHolder holder, ILicense lc)
			: base(conf, lc)
		{
			m_holder = holder;
		}

		/// <summary>
		/// Always enabled, whether or not a solution is open, because it handles the callback from
		/// the options page.
		/// </summary>
		protected override vsCommandStatus queryStatus()
		{
			return vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
		}

		protected override bool exec()
		{
            // Builds a fresh manager on the same root directory instead of editing the current
            // one. The holder keeps the complete old manager until the final assignment swaps in
            // the filled one.
            LayoutManager newManager = new LayoutManager(m_holder.manager.rootDir);

            // add solution directories

            if (m_env.solutionOpened)
            {
                // Solution directories are re-added against the folder of the solution file that
                // is open now. With no solution open they are dropped, and the new manager gets
                // only local directories.
                string solnDir = Path.GetDirectoryName(m_env.appObject.Solution.FullName);

                foreach (string dir in m_holder.manager.solutionDirs)
                {
                    newManager.addSolutionDir(dir, solnDir);
                }
            }

            // add local directories

            string[] localDirs = m_conf.localLayouts;
            // A null local layout list simply adds nothing.
            if (localDirs != null)
            {
                foreach (string dir in localDirs)
                {
                    newManager.addLocalDir(dir);
                }
            }

			// replace m_holder.manager with a new manager.

			m_holder.manager = newManager;

			return true;
		}

		#endregion
		#region private
		private LayoutManagerHolder m_holder = null;
		#endregion
    }

    /// <summary>
    /// Manages run tests for current project command
    /// </summary>
    public class RunProjectTestCases : UTMCommand
	{
		#region implementation

		public override string name { get { return "RunProjectTestCases"; } }

		public override string shortDescription { get { return "Run Project Tests"; } }

		public override string longDescription { get { return "Run Test Cases For Current Project"; } }

		public override int iconId { get { return 1010; } }

		public override bool msOfficeIcon { get { return false; } }

		/// <summary>
		/// Registers on three context menus and adds a toolbar button whose command name is the
		/// add-in name, a dot, then this command's name.
		/// </summary>
		public RunProjectTestCases(UTMConfiguration conf, ILicense lc, ToolBar bar, TypeMap addinObjects)
			: base(conf, lc, bar)
		{
			m_addinObjects = addinObjects;

			addToCommandBar(m_env.solutionExplorerProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.classViewProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.codeWindowName, m_env.addInMenuName);

			toolBar.addCommand(m_env.addInName + "." + name, name, longDescription, iconId);
		}

		protected override vsCommandStatus queryStatus()
		{
			// Offered when the current project is eligible and owns at least one test project;
			// marking a project as a test project is handled by MarkAsTestProject.
			if (m_env.solutionOpened && m_conf.solutionConfiguration != null && m_conf.solutionConfiguration.isEnabled &&
				m_env.currentProject != null && TestProjectHelper.isEligible(m_env.currentProject) &&
				TestProjectHelper.hasTestProjects(m_env.currentProject))
			{
				return vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
			}

        	return vsCommandStatus.vsCommandStatusUnsupported;
		}

        protected override bool exec()
		{
			// Collects the test projects that belong to the current project within the current
			// solution.
			ArrayList testProjects = TestProjectHelper.getTestProjects(m_env.currentSolution, m_env.currentProject);

			TestProjectRunner runner = new TestProjectRunner(m_conf, m_addinObjects, testProjects);
			return runner.run();
		}

		#endregion
		#region private
		private TypeMap m_addinObjects;
		#endregion
	}

    /// <summary>
    /// Manages run all tests in solution command
    /// </summary>
    public class RunSolutionTestCases : UTMCommand
    {
		#region implementation

		public override string name { get { return "RunSolutionTestCases"; } }

		public override string shortDescription { get { return "Run Solution Tests"; } }

		public override string longDescription { get { return "Run All Tests In Solution"; } }

		public override int iconId { get { return 1009; } }

		public override bool msOfficeIcon { get { return false; } }

		public RunSolutionTestCases(UTMConfiguration conf, ILicense lc, ToolBar bar, TypeMap addinObjects)
			: base(conf, lc, bar)
		{
			m_addinObjects = addinObjects;

			addToCommandBar(m_env.solutionExplorerSolutionName, m_env.addInMenuName);

			toolBar.addCommand(m_env.addInName + "." + name, name, longDescription, iconId);
		}

		protected override vsCommandStatus queryStatus()
		{
			// Scans every project in the solution on each status query and enables the command at
			// the first eligible project that has test projects.
			if (m_env.solutionOpened && m_conf.solutionConfiguration != null && m_conf.solutionConfiguration.isEnabled)
			{
				foreach (Project prj in m_env.appObject.Solution)
				{
					if (TestProjectHelper.isEligible(prj) && TestProjectHelper.hasTestProjects(prj))
					{
						return vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
					}
				}
			}

			return vsCommandStatus.vsCommandStatusUnsupported;
        }

        protected override bool exec()
        {
			// Gathers test projects from the whole solution and runs them in one pass of
			// TestProjectRunner.
			ArrayList testProjects = TestProjectHelper.getAllTestProjects(m_env.currentSolution);

			TestProjectRunner runner = new TestProjectRunner(m_conf, m_addinObjects, testProjects);
			return runner.run();
        }

		#endregion
		#region private
		private TypeMap m_addinObjects;
		#endregion
    }

    /// <summary>
    /// Manages run tests for selection command
    /// </summary>
    public class RunTestCases : UTMCommand
    {
		#region implementation

		public override string name { get { return "RunTestCases"; } }

		public override string shortDescription { get { return "Run Tests"; } }

		public override string longDescription { get { return "Run Tests For Current Selection"; } }

        public override int iconId { get { return 1003; } }

        public override bool msOfficeIcon { get { return false; } }

 		public RunTestCases(UTMConfiguration conf, ILicense lc, ToolBar bar, TypeMap addinObjects)
			: base(conf, lc, bar)
		{
			m_addinObjects = addinObjects;

			addToCommandBar(m_env.classViewProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.codeWindowName, m_env.addInMenuName);
			addToCommandBar(m_env.classViewItemName, m_env.addInMenuName);
			addToCommandBar(m_env.solutionExplorerProjectName, m_env.addInMenuName);
			addToCommandBar(m_env.objectBrowserObjectsPaneName, m_env.addInMenuName);
			addToCommandBar(m_env.objectBrowserMembersPaneName, m_env.addInMenuName);
			addToCommandBar(m_env.solutionExplorerItemName, m_env.addInMenuName);

			toolBar.addCommand(m_env.addInName + "." + name, name, longDescription, iconId);
		}

		protected override vsCommandStatus queryStatus()
		{
			// Unlike RunProjectTestCases, the current project must itself be a test project.
			if (m_env.solutionOpened && m_conf.solutionConfiguration != null && m_conf.solutionConfiguration.isEnabled && 
                m_env.currentProject != null && TestProjectHelper.isTestProject(m_env.currentProject))
			{
				return vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
			}

            return vsCommandStatus.vsCommandStatusUnsupported;
        }

        protected override bool exec()
		{
			// Wraps the single current project in a list so it goes through the same
			// TestProjectRunner path as the multi-project commands.
			ArrayList projs = new ArrayList();
			projs.Add(m_env.currentProject);

			TestProjectRunner runner = new TestProjectRunner(m_conf, m_addinObjects, projs);
			return runner.run();
        }

		#endregion
		#region private
		private TypeMap m_addinObjects;
		#endregion
    }
}
