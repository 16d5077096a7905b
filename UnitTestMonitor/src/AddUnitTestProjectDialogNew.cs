/*
 * Gathers the settings for a new test project in a modal dialog. The constructor fills the name
 * and folder, lists the layouts from the LayoutManager and the runners the ExecFactory offers for
 * the project's kind, and shows the suites of the given ProjectInformation as a checked tree. The
 * From Code button can replace that tree with suites built from code picked in the project under
 * test. After OK the caller reads the name, folder, layout, runner and the checked subset of the
 * tree back through the properties.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using EnvDTE;

using Dalvelix.AnyUnit.CodeGenerator;

namespace UnitTestMonitor
{
	/// <summary>
	/// Dialog for the test project to create: its name and folder, the layout, the test runner
	/// and the suites and test cases to generate. The checked suites and cases are read back
	/// through projectInfo.
	/// </summary>
	public class AddUnitTestProjectDialogNew : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox m_name;
		private System.Windows.Forms.TextBox m_folder;
		private System.Windows.Forms.Button browse_button;
		private System.Windows.Forms.ComboBox m_layouts;
		private System.Windows.Forms.ComboBox m_runners;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TreeView m_suites;
		private System.Windows.Forms.Button fromCode_button;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The configuration supplies the test case prefix, the default suite name and the
		/// global-function setting when From Code builds suites; the project supplies the code
		/// model.
		/// </summary>
		private UTMConfiguration m_conf;
		private Project m_project;
		private string m_startDir;

		public AddUnitTestProjectDialogNew(UTMConfiguration conf, Project project, LayoutManager manager, ProjectInformation projectInfo)
		{
			InitializeComponent();
			m_conf = conf;
			m_project = project;

			m_name.Text = projectInfo.name;
			m_folder.Text = projectInfo.projectDir;
			foreach (string layout in manager.layouts)
			{
				m_layouts.Items.Add(layout);
			}
			// The solution's active layout is preselected, as the non-interactive path uses it.
			m_layouts.SelectedItem = conf.solutionConfiguration.layoutSection.activeLayout;
			// Assigning a SelectedItem the list lacks leaves no selection, so a missing active
			// layout falls back to the first one; with no layouts at all, layout gives an empty
			// string.
			if (m_layouts.SelectedIndex < 0 && m_layouts.Items.Count != 0)
			{
				m_layouts.SelectedIndex = 0;
			}
			foreach (string runner in new ExecFactory().getTestRunnersForKind(project.Kind))
			{
				m_runners.Items.Add(runner);
			}
			// If the factory lists no runner named "generic", nothing is selected and testRunner
			// gives an empty string.
			m_runners.SelectedItem = "generic";
			showSuites(projectInfo);
		}

		/// <summary>
		/// Folder the folder browser opens in when the test folder does not exist yet.
		/// </summary>
		public string startDir
		{
			set { m_startDir = value; }
		}

		public void setTitle(string title)
		{
			this.Text = title;
		}

		/// <summary>
		/// A new ProjectInformation with the name, the folder and the checked suites, each with
		/// its checked test cases.
		/// </summary>
		public ProjectInformation projectInfo
		{
			get
			{
				// Each read builds a new object from the tree as it is at that moment, so reading
				// twice gives two separate objects.
				ProjectInformation info = new ProjectInformation(m_name.Text);
				info.projectDir = m_folder.Text;
				foreach (TreeNode suiteNode in m_suites.Nodes)
				{
					// An unchecked suite is left out even if some of its cases are still checked;
					// a checked suite with no checked cases is still added, empty.
					if (!suiteNode.Checked)
					{
						continue;
					}
					SuiteInformation suite = new SuiteInformation(suiteNode.Text);
					foreach (TreeNode caseNode in suiteNode.Nodes)
					{
						if (caseNode.Checked)
						{
							// The Tag holds the TestCaseInformation that showSuites stored, so the
							// original case objects are passed back rather than rebuilt from the
							// node text.
							suite.addTestCase(caseNode.Tag as TestCaseInformation);
						}
					}
					info.addSuite(suite);
				}
				return info;
			}
		}

		/// <summary>
		/// With the DropDownList style, Text equals the selected layout name.
		/// </summary>
		public string layout
		{
			get { return m_layouts.Text; }
		}

		public string testRunner
		{
			get { return m_runners.Text; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.m_name = new System.Windows.Forms.TextBox();
			this.m_folder = new System.Windows.Forms.TextBox();
			this.browse_button = new System.Windows.Forms.Button();
			this.m_layouts = new System.Windows.Forms.ComboBox();
			this.m_runners = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_suites = new System.Windows.Forms.TreeView();
			this.fromCode_button = new System.Windows.Forms.Button();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Test project";
			// 
			// m_name
			// 
			this.m_name.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_name.Location = new System.Drawing.Point(120, 8);
			this.m_name.Name = "m_name";
			this.m_name.Size = new System.Drawing.Size(384, 22);
			this.m_name.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 44);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(104, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Folder";
			// 
			// m_folder
			// 
			this.m_folder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_folder.Location = new System.Drawing.Point(120, 40);
			this.m_folder.Name = "m_folder";
			this.m_folder.Size = new System.Drawing.Size(384, 22);
			this.m_folder.TabIndex = 3;
			// 
			// browse_button
			// 
			this.browse_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.browse_button.Location = new System.Drawing.Point(512, 38);
			this.browse_button.Name = "browse_button";
			this.browse_button.Size = new System.Drawing.Size(90, 26);
			this.browse_button.TabIndex = 4;
			this.browse_button.Text = "Browse...";
			this.browse_button.Click += new System.EventHandler(this.browse_button_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 76);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(104, 20);
			this.label3.TabIndex = 5;
			this.label3.Text = "Layout";
			// 
			// m_layouts
			// 
			this.m_layouts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_layouts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_layouts.Location = new System.Drawing.Point(120, 72);
			this.m_layouts.Name = "m_layouts";
			this.m_layouts.Size = new System.Drawing.Size(384, 24);
			this.m_layouts.TabIndex = 6;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 108);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(104, 20);
			this.label4.TabIndex = 7;
			this.label4.Text = "Test runner";
			// 
			// m_runners
			// 
			this.m_runners.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_runners.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_runners.Location = new System.Drawing.Point(120, 104);
			this.m_runners.Name = "m_runners";
			this.m_runners.Size = new System.Drawing.Size(384, 24);
			this.m_runners.TabIndex = 8;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.m_suites);
			this.groupBox1.Controls.Add(this.fromCode_button);
			this.groupBox1.Location = new System.Drawing.Point(8, 140);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(600, 256);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Test suites and test cases";
			// 
			// m_suites
			// 
			this.m_suites.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_suites.CheckBoxes = true;
			this.m_suites.Location = new System.Drawing.Point(8, 20);
			this.m_suites.Name = "m_suites";
			this.m_suites.Size = new System.Drawing.Size(488, 228);
			this.m_suites.TabIndex = 0;
			this.m_suites.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.suites_AfterCheck);
			// 
			// fromCode_button
			// 
			this.fromCode_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.fromCode_button.Location = new System.Drawing.Point(504, 20);
			this.fromCode_button.Name = "fromCode_button";
			this.fromCode_button.Size = new System.Drawing.Size(90, 26);
			this.fromCode_button.TabIndex = 1;
			this.fromCode_button.Text = "From Code...";
			this.fromCode_button.Click += new System.EventHandler(this.fromCode_button_Click);
			// 
			// ok_button
			// 
			this.ok_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok_button.Location = new System.Drawing.Point(420, 404);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(90, 27);
			this.ok_button.TabIndex = 10;
			this.ok_button.Text = "OK";
			// 
			// cancel_button
			// 
			this.cancel_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(516, 404);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(90, 27);
			this.cancel_button.TabIndex = 11;
			this.cancel_button.Text = "Cancel";
			// 
			// AddUnitTestProjectDialogNew
			// 
			this.AcceptButton = this.ok_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(616, 440);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_name);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_folder);
			this.Controls.Add(this.browse_button);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.m_layouts);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.m_runners);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.ok_button);
			this.Controls.Add(this.cancel_button);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddUnitTestProjectDialogNew";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Add Unit Test Project...";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fills the tree with the suites and their test cases, all checked.
		/// </summary>
		private void showSuites(ProjectInformation info)
		{
			// Clearing first makes the call from From Code replace the tree instead of adding to
			// it; any checks the user changed are lost.
			m_suites.Nodes.Clear();
			foreach (SuiteInformation suite in info.suites.Values)
			{
				TreeNode suiteNode = m_suites.Nodes.Add(suite.name);
				suiteNode.Checked = true;
				foreach (TestCaseInformation tci in suite.allTestCases)
				{
					TreeNode caseNode = suiteNode.Nodes.Add(tci.name);
					caseNode.Tag = tci;
					caseNode.Checked = true;
				}
			}
			m_suites.ExpandAll();
		}

		/// <summary>
		/// A suite follows its test cases when checked or unchecked by the user.
		/// </summary>
		private void suites_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Only a check made by the user is copied down to the node's direct children; the
			// changes made here arrive with action Unknown and go no further, so checking a test
			// case never changes its suite.
			if (e.Action != TreeViewAction.Unknown)
			{
				foreach (TreeNode caseNode in e.Node.Nodes)
				{
					caseNode.Checked = e.Node.Checked;
				}
			}
		}

		private void browse_button_Click(object sender, System.EventArgs e)
		{
			// The typed folder is kept when it exists; otherwise the browser opens at startDir,
			// which is null if the caller never set it.
			folderBrowserDialog.SelectedPath = System.IO.Directory.Exists(m_folder.Text) ? m_folder.Text : m_startDir;
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				m_folder.Text = folderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// Replaces the suites with ones built, as AddUnitTestProject builds them, from the code
		/// picked in the project under test.
		/// </summary>
		private void fromCode_button_Click(object sender, System.EventArgs e)
		{
			ICodeInformationProvider provider = new VsCodeInformationProvider(m_project.CodeModel);
			AddFromCodeDialog cgDlg = new AddFromCodeDialog(provider.getCodeInformation(), false);
			if (cgDlg.ShowDialog() == DialogResult.OK)
			{
				TestSuiteBuilder builder = new TestSuiteBuilder(
					new DefaultNameProvider(
						m_conf.solutionConfiguration.unitTestSection.testcasePrefix,
						m_conf.solutionConfiguration.unitTestSection.defaultSuiteName));
				builder.caseForGlobalFunction = m_conf.testcaseFromFunctions;
				// Only the suites of this temporary object are used, to refill the tree; the name
				// and folder stay in their text boxes.
				ProjectInformation info = new ProjectInformation(m_name.Text);
				foreach (SuiteInformation suite in builder.build(cgDlg.selectedCode))
				{
					info.addSuite(suite);
				}
				showSuites(info);
			}
		}
	}
}
