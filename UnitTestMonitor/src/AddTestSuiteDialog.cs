/*
 * Shows a modal dialog that gathers a new test suite: its name, the test project it goes into, a
 * layout, whether that layout becomes the project's default, and its test cases. The test cases
 * live in a SuiteInformation that the dialog owns. The list view shows that suite: it is rebuilt
 * from the suite after removals and code imports, while in-place edits of the Name column update
 * the suite and the row together. Two flags track in-place editing, so that OK and Cancel end an
 * open edit instead of closing the dialog. Callers read suite, projectName, layoutName and
 * useAsDefault after ShowDialog returns OK.
 */
namespace UnitTestMonitor {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections;
	using System.Collections.Generic;
	using EnvDTE;
	using VSLangProj;

	using Dalvelix.AnyUnit.CodeGenerator;

	public class AddTestSuiteDialog : System.Windows.Forms.Form {
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox m_projects;
		private System.Windows.Forms.TextBox m_suiteName;
		private System.Windows.Forms.Button cancel_button;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button remove_button;
		private System.Windows.Forms.Button add_button;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox m_layouts;
		private Dalvelix.PropertyList testcaseList;
		private ColumnHeader caseName;
		private System.Windows.Forms.TextBox edit_control;
		private System.Windows.Forms.CheckBox m_useAsDefault;
		private System.Windows.Forms.GroupBox groupBox2;
		private ColumnHeader testFor;
		private System.Windows.Forms.Button fromCodeButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True from the moment a Name cell starts being edited until an edit is accepted; while
		/// set, OK and Cancel (also reached by Enter and Escape) finish the edit rather than close
		/// the dialog.
		/// </summary>
		private bool m_in_control = false;
		/// <summary>
		/// Set only when an existing row's Name cell is clicked, so ending the edit renames a case;
		/// Add New leaves it false, so ending that edit adds a case.
		/// </summary>
		private bool m_in_edit = false;
		private UTMConfiguration m_conf = null;
		/// <summary>
		/// Starts named with the configured default suite name.
		/// </summary>
		private SuiteInformation m_suite = null;

		protected AddTestSuiteDialog() {
			this.InitializeComponent();
		}

		/// <summary>
		/// Every element of projectList must be a string, since the foreach casts each one; the
		/// first project is selected when the list is not empty.
		/// </summary>
		public AddTestSuiteDialog(UTMConfiguration conf, ArrayList projectList, string[] layouts)
			: this() {
				m_conf = conf;

				m_suite = new SuiteInformation(m_conf.solutionConfiguration.unitTestSection.defaultSuiteName);

				this.m_suiteName.Text = m_suite.name;

				foreach (string projName in projectList) {
					m_projects.Items.Add(projName);
				}
				if (m_projects.Items.Count != 0) {
					this.m_projects.SelectedIndex = 0;
				}

				foreach (string layout in layouts) {
					m_layouts.Items.Add(layout);
				}

				// With no test project listed nothing is selected: there is no layout to start from,
				// and no suite can be added, so OK and From Code stay disabled.
				if (this.m_projects.SelectedItem != null) {
					string tstPrName = this.m_projects.SelectedItem.ToString();
					// SelectionChangeCommitted fires only on user changes, so the layout of the
					// initially selected project is applied here by hand.
					Project tstPr = Dalvelix.VsSolutionHelper.getProjectByName(m_conf.studioEnvironment.currentSolution, tstPrName);
					if (tstPr != null) {
						setTestProjectLayout(tstPr);
					}
				}
				this.ok_button.Enabled = this.fromCodeButton.Enabled = (this.m_projects.SelectedItem != null);
				// Disable remove button
				this.remove_button.Enabled = false;
		}

		public SuiteInformation suite {
			get {
				return m_suite;
			}
		}

		/// <summary>
		/// Throws when no project is selected; OK is enabled only when one is.
		/// </summary>
		public string projectName {
			get {
				return m_projects.SelectedItem.ToString();
			}
		}

		public bool useAsDefault {
			get {
				return m_useAsDefault.Checked;
			}
		}

		public string layoutName {
			get {
				return m_layouts.SelectedItem.ToString();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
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
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddTestSuiteDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.m_projects = new System.Windows.Forms.ComboBox();
			this.m_suiteName = new System.Windows.Forms.TextBox();
			this.cancel_button = new System.Windows.Forms.Button();
			this.ok_button = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.fromCodeButton = new System.Windows.Forms.Button();
			this.testcaseList = new Dalvelix.PropertyList();
			this.testFor = new System.Windows.Forms.ColumnHeader();
			this.caseName = new System.Windows.Forms.ColumnHeader();
			this.remove_button = new System.Windows.Forms.Button();
			this.add_button = new System.Windows.Forms.Button();
			this.edit_control = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.m_layouts = new System.Windows.Forms.ComboBox();
			this.m_useAsDefault = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 56);
			this.label1.Name = "label1";
			this.label1.TabIndex = 0;
			this.label1.Text = "Test project";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 24);
			this.label2.Name = "label2";
			this.label2.TabIndex = 1;
			this.label2.Text = "Test suite name";
			// 
			// m_projects
			// 
			this.m_projects.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_projects.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_projects.Location = new System.Drawing.Point(120, 56);
			this.m_projects.Name = "m_projects";
			this.m_projects.Size = new System.Drawing.Size(376, 24);
			this.m_projects.TabIndex = 1;
			this.m_projects.SelectionChangeCommitted += new System.EventHandler(this.testProjectChanged);
			// 
			// m_suiteName
			// 
			this.m_suiteName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_suiteName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_suiteName.Location = new System.Drawing.Point(120, 24);
			this.m_suiteName.Name = "m_suiteName";
			this.m_suiteName.Size = new System.Drawing.Size(480, 22);
			this.m_suiteName.TabIndex = 0;
			this.m_suiteName.Text = "";
			this.m_suiteName.Validating += new System.ComponentModel.CancelEventHandler(this.suiteName_Validating);
			this.m_suiteName.Leave += new System.EventHandler(this.suiteName_Leave);
			// 
			// cancel_button
			// 
			this.cancel_button.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(536, 440);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(90, 27);
			this.cancel_button.TabIndex = 8;
			this.cancel_button.Text = "Cancel";
			this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
			// 
			// ok_button
			// 
			this.ok_button.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.ok_button.Location = new System.Drawing.Point(432, 440);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(90, 27);
			this.ok_button.TabIndex = 7;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.fromCodeButton);
			this.groupBox1.Controls.Add(this.testcaseList);
			this.groupBox1.Controls.Add(this.remove_button);
			this.groupBox1.Controls.Add(this.add_button);
			this.groupBox1.Controls.Add(this.edit_control);
			this.groupBox1.Location = new System.Drawing.Point(8, 168);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(616, 264);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Test cases";
			// 
			// fromCodeButton
			// 
			this.fromCodeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.fromCodeButton.Location = new System.Drawing.Point(512, 48);
			this.fromCodeButton.Name = "fromCodeButton";
			this.fromCodeButton.Size = new System.Drawing.Size(90, 26);
			this.fromCodeButton.TabIndex = 11;
			this.fromCodeButton.Text = "From Code...";
			this.fromCodeButton.Click += new System.EventHandler(this.fromCodeButton_Click);
			// 
			// testcaseList
			// 
			this.testcaseList.Alignment = System.Windows.Forms.ListViewAlignment.Default;
			this.testcaseList.AllowColumnReorder = true;
			this.testcaseList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.testcaseList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.testcaseList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																	this.testFor,
																	this.caseName});
			this.testcaseList.DoubleClickActivation = false;
			this.testcaseList.FullRowSelect = true;
			this.testcaseList.GridLines = true;
			this.testcaseList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.testcaseList.Location = new System.Drawing.Point(8, 16);
			this.testcaseList.Name = "testcaseList";
			this.testcaseList.Size = new System.Drawing.Size(496, 240);
			this.testcaseList.TabIndex = 6;
			this.testcaseList.View = System.Windows.Forms.View.Details;
			this.testcaseList.SelectedIndexChanged += new System.EventHandler(this.testcaseList_SelectedIndexChanged);
			this.testcaseList.SubItemEndEditing += new Dalvelix.SubItemEndEditingEventHandler(this.testcaseList_SubItemEndEditing);
			this.testcaseList.SubItemClicked += new Dalvelix.SubItemEventHandler(this.testcaseList_SubItemClicked);
			// 
			// testFor
			// 
			this.testFor.Text = "Test For";
			this.testFor.Width = 160;
			// 
			// caseName
			// 
			this.caseName.Text = "Name";
			this.caseName.Width = 215;
			// 
			// remove_button
			// 
			this.remove_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.remove_button.Location = new System.Drawing.Point(512, 80);
			this.remove_button.Name = "remove_button";
			this.remove_button.Size = new System.Drawing.Size(90, 26);
			this.remove_button.TabIndex = 5;
			this.remove_button.Text = "Remove";
			this.remove_button.Click += new System.EventHandler(this.remove_button_Click);
			// 
			// add_button
			// 
			this.add_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.add_button.Location = new System.Drawing.Point(512, 16);
			this.add_button.Name = "add_button";
			this.add_button.Size = new System.Drawing.Size(90, 26);
			this.add_button.TabIndex = 4;
			this.add_button.Text = "Add New...";
			this.add_button.Click += new System.EventHandler(this.add_button_Click);
			// 
			// edit_control
			// 
			this.edit_control.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.edit_control.Location = new System.Drawing.Point(520, 224);
			this.edit_control.Name = "edit_control";
			this.edit_control.Size = new System.Drawing.Size(88, 22);
			this.edit_control.TabIndex = 10;
			this.edit_control.Text = "";
			this.edit_control.Visible = false;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 88);
			this.label3.Name = "label3";
			this.label3.TabIndex = 8;
			this.label3.Text = "Layout";
			// 
			// m_layouts
			// 
			this.m_layouts.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.m_layouts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_layouts.Location = new System.Drawing.Point(120, 88);
			this.m_layouts.Name = "m_layouts";
			this.m_layouts.Size = new System.Drawing.Size(376, 24);
			this.m_layouts.TabIndex = 2;
			// 
			// m_useAsDefault
			// 
			this.m_useAsDefault.Location = new System.Drawing.Point(120, 120);
			this.m_useAsDefault.Name = "m_useAsDefault";
			this.m_useAsDefault.Size = new System.Drawing.Size(216, 24);
			this.m_useAsDefault.TabIndex = 3;
			this.m_useAsDefault.Text = "Default layout for the project";
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.m_useAsDefault);
			this.groupBox2.Controls.Add(this.label3);
			this.groupBox2.Controls.Add(this.m_suiteName);
			this.groupBox2.Controls.Add(this.m_layouts);
			this.groupBox2.Controls.Add(this.m_projects);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Location = new System.Drawing.Point(8, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(616, 152);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Test Suite";
			// 
			// AddTestSuiteDialog
			// 
			this.AcceptButton = this.ok_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(634, 474);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.cancel_button);
			this.Controls.Add(this.ok_button);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddTestSuiteDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Add Test Suite...";
			this.Load += new System.EventHandler(this.AddTestSuiteDialog_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void AddTestSuiteDialog_Load(object sender, System.EventArgs e) {
		}

		/// <summary>
		/// OK has no DialogResult of its own, so it is set here; during an in-place edit the click
		/// commits the edit instead, and the dialog stays open.
		/// </summary>
		private void ok_button_Click(object sender, System.EventArgs e) {
			if (!m_in_control) {
				// Enter accepts without focus leaving the name box, so the name is taken here too.
				m_suite.name = this.m_suiteName.Text;
				this.DialogResult = DialogResult.OK;
				this.Close();
			} else {
				this.testcaseList.EndEditing(true);
			}
		}

		private void cancel_button_Click(object sender, System.EventArgs e) {
			if (!m_in_control) {
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			} else {
				this.testcaseList.EndEditing(false);
				// The Cancel button's own DialogResult would close the modal form after this
				// handler, so it is reset to None to keep the dialog open while only the edit is
				// discarded.
				this.DialogResult = DialogResult.None;
			}
		}

		private void add_button_Click(object sender, System.EventArgs e) {
			string prefix = m_conf.solutionConfiguration.unitTestSection.testcasePrefix;
			// New rows get an empty Test For cell and the configured prefix as their name; for
			// example, prefix "test" gives a row named "test", ready to be extended.
			ListViewItem liv = this.testcaseList.Items.Add(new ListViewItem(new string[]{"", prefix}));
			if (null != liv) {
				this.testcaseList.EnsureVisible(liv.Index);
				m_in_control = true;
				// m_in_edit stays false, so ending this edit adds a case rather than renaming one.
				this.testcaseList.StartEditing(this.edit_control, liv, 1);
				// Starts the selection right after the prefix, so typing appends to it.
				this.edit_control.Select(prefix.Length, 1);
			}
		}

		private void remove_button_Click(object sender, System.EventArgs e) {
			ListView.SelectedListViewItemCollection selectedItems = this.testcaseList.SelectedItems;
  
			foreach (ListViewItem item in selectedItems) {
				// Cases are removed from the suite by the name in column 1.
				string tcname = item.SubItems[1].Text;
				m_suite.removeTestCase(tcname);
				this.testcaseList.Items.Remove(item);
			}
			// Rebuilds the rows from the suite, so the view matches what remains.
			this.updateTestCaseList();
		}

		private void testcaseList_SubItemClicked(object sender, Dalvelix.SubItemEventArgs e) {
			// Only the Name column (index 1) is editable; Test For is filled from code references.
			if (e.SubItem == 1) {
				m_in_control = true;
				this.testcaseList.StartEditing(this.edit_control, e.Item, e.SubItem);
				m_in_edit = true;
			}
		}

		private void testcaseList_SubItemEndEditing(object sender, Dalvelix.SubItemEndEditingEventArgs e) {
			string tcname = e.Item.SubItems[e.SubItem].Text;
			// A discarded edit falls back to the cell's text, so Escape on a row just added by Add
			// New still adds a case named with the bare prefix, unless that name is taken.
			string newName = e.Accept ? this.edit_control.Text : tcname;
			if (0 == newName.Length) {
				Dalvelix.VsUIHelper.warning("Test case name can not be empty.");
				// Setting Cancel keeps the editor open and leaves m_in_control true, so OK and
				// Cancel keep acting on the edit.
				e.Cancel = true;
			} else if (checkTestCase(newName, e.Item)) {
				if (m_in_edit) {
					// The suite is renamed only when it holds the old name.
					if (m_suite.hasTestCase(tcname)) {
						m_suite.renameCase(tcname, newName);
					}
					m_in_edit = false;
				} else {
					m_suite.addTestCase(new TestCaseInformation(newName));
				}
				m_in_control = false;
			} else {
				Dalvelix.VsUIHelper.warning("Test case with name:" + newName + " already exists. " +
											"Please define different name.");
				e.Cancel = true;
			}
		}

		/// <summary>
		/// True when no row other than item already uses subitemValue as its Name; the match is
		/// exact and case-sensitive, so "testA" against a row named "testa" passes.
		/// </summary>
		private bool checkTestCase(string subitemValue, ListViewItem item) {
			bool result = true;
			foreach (ListViewItem liv in this.testcaseList.Items) {
				if (liv != item && liv.SubItems[1].Text == subitemValue) {
					result = false;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Runs only on user selection, and then applies the chosen project's stored layout.
		/// </summary>
		private void testProjectChanged(object sender, System.EventArgs e) {
			string tstPrName = this.m_projects.SelectedItem.ToString();
			Project tstPr = Dalvelix.VsSolutionHelper.getProjectByName(m_conf.studioEnvironment.currentSolution, tstPrName);
			if (tstPr != null) {
				setTestProjectLayout(tstPr);
			}
		}

		private void setTestProjectLayout(Project prj) {
			string layoutName = TestProjectHelper.getTestProjectLayout(prj);
			if (m_layouts.Items.Contains(layoutName)) {
				m_layouts.SelectedItem = layoutName;
			} else {
				Dalvelix.VsUIHelper.warning("Can not find layout \"" + layoutName + "\". The layout may " +
											"have been renamed or delated.");
				// When the project's recorded layout is no longer offered, the first layout is
				// used after the warning; with no layouts, nothing is selected.
				if (m_layouts.Items.Count != 0) {
					m_layouts.SelectedItem = m_layouts.Items[0];
				}
			}
		}

		private void fromCodeButton_Click(object sender, System.EventArgs e) {
			string tstPrName = this.m_projects.SelectedItem.ToString();
			Project tstPr = Dalvelix.VsSolutionHelper.getProjectByName(m_conf.studioEnvironment.currentSolution, tstPrName);
			// Get project under test
			ArrayList prjUT = TestProjectHelper.getProjectsUnderTest(tstPr);
			// Currently we support scanning only one project
			Project prut = null;
			// Scanning proceeds only when the test project lists exactly one project under test;
			// with zero or several, the button does nothing.
			if (prjUT.Count == 1) {
				prut = prjUT[0] as Project;
			}
			if (prut == null) {
				return;
			}
			Dalvelix.AnyUnit.CodeGenerator.ICodeInformationProvider provider =
				new VsCodeInformationProvider(prut.CodeModel);
			// Lists the code of the project under test for the user to choose from.
			AddFromCodeDialog cgDlg = new AddFromCodeDialog(provider.getCodeInformation(), true);
			if (cgDlg.ShowDialog() == DialogResult.OK) {
				Dalvelix.AnyUnit.CodeGenerator.CodeInformation cgInfo = cgDlg.selectedCode;
				INameProvider nameProvider =
					new DefaultNameProvider(m_conf.solutionConfiguration.unitTestSection.testcasePrefix, 
											m_conf.solutionConfiguration.unitTestSection.defaultSuiteName);
				TestSuiteBuilder builder = new TestSuiteBuilder(nameProvider);
				// We want routine tests only
				builder.suiteForClass = false;
				SuiteInformation[] sis = builder.build(cgInfo); 
				// The chosen code is merged only when the builder yields exactly one suite; cases
				// whose names already exist in m_suite are skipped, so existing cases keep their
				// place.
				if (sis.Length == 1) {
					SuiteInformation si = sis[0];
					foreach (TestCaseInformation tci in si.allTestCases) {
						if (!m_suite.hasTestCase(tci.name)) {
							m_suite.addTestCase(tci);
						}
					}
				}
				// The list is rebuilt even when no suite was merged.
				updateTestCaseList();
			}
		}

		/// <summary>
		/// Replaces every row with the suite's cases in suite order; a case without a code
		/// reference shows an empty Test For cell.
		/// </summary>
		private void updateTestCaseList() {
			this.testcaseList.Items.Clear();
			string tstFor;
			foreach (TestCaseInformation tci in m_suite.allTestCases) {
				tstFor = tci.codeRef != null ? tci.codeRef.ToString() : "";
				this.testcaseList.Items.Add(new ListViewItem(new string[]{tstFor, tci.name}));
			}
 		}

		/// <summary>
		/// m_suite.name follows the text box once focus leaves it, and when OK accepts.
		/// </summary>
		private void suiteName_Leave(object sender, System.EventArgs e) {
			m_suite.name = this.m_suiteName.Text;
		}

		private void suiteName_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
		}

		private void testcaseList_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Remove stays disabled until at least one row is selected, just as the constructor
			// leaves it.
			this.remove_button.Enabled = (testcaseList.SelectedIndices.Count > 0);
		}
	}
}
