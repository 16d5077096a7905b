/*
 * Two Windows Forms dialogs for a Visual Studio add-in: one collects the data needed to add a test
 * case, and this one does it. The constructor fills the project list and selects its first entry,
 * then fills the layout list. It then looks up the selected project in the current solution and
 * preselects that project's layout and its first suite. Changing the project repeats that lookup.
 * Callers read the chosen values through the public properties after the dialog returns OK, which
 * only becomes possible once the name box is non-empty.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using EnvDTE;

using Dalvelix;
using Dalvelix.AnyUnit.CodeGenerator;

namespace UnitTestMonitor
{
	/// <summary>
	/// Dialog for adding a new test case to a test project.
	/// </summary>
	public class AddTestCaseForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label testProjectLlabel;
		private System.Windows.Forms.TextBox testCaseNameTextBox;
		private System.Windows.Forms.Label TestCaseNameLabel;
		private System.Windows.Forms.Button cancel_button;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.ComboBox testProjectComboBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox layoutComboBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox m_suites;
		private System.Windows.Forms.CheckBox m_useDefault;
		
		/// <summary>
		/// Returns the text of the selected layout; the setter selects an item only if an equal
		/// string is already in the list.
		/// </summary>
		public string layout
		{
			get
			{
				return layoutComboBox.SelectedItem.ToString();
			}
			set
			{
				layoutComboBox.SelectedItem = value;
			}
		}
		
		public bool useAsDefault
		{
			get { return m_useDefault.Checked; }
			set { m_useDefault.Checked = value; }
		}
		/// <summary>
		/// The suite list gets a selection only when the chosen project has at least one suite.
		/// </summary>
		public string suiteName
		{
			get { return m_suites.SelectedItem.ToString(); }
		}
		
		private System.ComponentModel.Container components = null;
		
		private UTMConfiguration m_conf;
		
		/// <summary>
		/// The steps must run in this order: the project list must be filled before its selection
		/// is read, and the layouts must be loaded before setTestProjectLayout, which only selects
		/// a layout already in the list. Setting testCaseName to a non-empty caseName raises
		/// TextChanged, which enables OK straight away.
		/// </summary>
		public AddTestCaseForm(UTMConfiguration conf, LayoutManager manager, ArrayList projectNames, string caseName)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_conf = conf;
			this.testProjectNames = projectNames;
			this.testCaseName = caseName;
			string[] layouts = manager.layouts;
			foreach ( string layout in layouts )
			{
				this.layoutComboBox.Items.Add( layout );
			}
			string projectName = this.testProjectComboBox.SelectedItem.ToString();
			// If the project is not found, the layout and suite lists are left unselected and
			// empty.
			Project prj = VsSolutionHelper.getProjectByName( m_conf.studioEnvironment.currentSolution, projectName );
			if ( prj != null )
			{
				setTestProjectLayout( prj );				
				updateSuiteList(prj);
			}
		}
		
		public string formTitle
		{
			set { this.Text = value; }
		}
		
		public string testCaseName
		{
			get { return this.testCaseNameTextBox.Text; } 
			set { this.testCaseNameTextBox.Text = value; }
		}
		
		public string testProjectName
		{
			get
			{
				// The combo box is a DropDownList, so its Text is the selected project name.
				return this.testProjectComboBox.Text;
			}
		}
		
		/// <summary>
		/// Write-only property that appends names and selects index 0; the list being sorted means
		/// index 0 is the alphabetically first name, not the first one passed in.
		/// </summary>
		public ArrayList testProjectNames
		{
			set
			{
				foreach ( string projectName in value )
				{
					this.testProjectComboBox.Items.Add( projectName );
				}
				this.testProjectComboBox.SelectedIndex = 0;// select the first one by default
			}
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
        	ResourceManager res = new ResourceManager( typeof( AddTestCaseForm ) );
            this.testProjectLlabel = new System.Windows.Forms.Label();
            this.testCaseNameTextBox = new System.Windows.Forms.TextBox();
            this.TestCaseNameLabel = new System.Windows.Forms.Label();
            this.cancel_button = new System.Windows.Forms.Button();
            this.ok_button = new System.Windows.Forms.Button();
            this.testProjectComboBox = new System.Windows.Forms.ComboBox();
            this.layoutComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_suites = new System.Windows.Forms.ComboBox();
            this.m_useDefault = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // testProjectLlabel
            // 
            this.testProjectLlabel.Location = new System.Drawing.Point(8, 8);
            this.testProjectLlabel.Name = "testProjectLlabel";
            this.testProjectLlabel.Size = new System.Drawing.Size(78, 16);
            this.testProjectLlabel.TabIndex = 0;
            this.testProjectLlabel.Text = "Test Project:";
            // 
            // testCaseNameTextBox
            // 
            this.testCaseNameTextBox.Location = new System.Drawing.Point(128, 152);
            this.testCaseNameTextBox.Name = "testCaseNameTextBox";
            this.testCaseNameTextBox.Size = new System.Drawing.Size(216, 22);
            this.testCaseNameTextBox.TabIndex = 4;
            this.testCaseNameTextBox.Text = "";
            this.testCaseNameTextBox.TextChanged += new System.EventHandler(this.testCaseNameEdited);
            // 
            // TestCaseNameLabel
            // 
            this.TestCaseNameLabel.Location = new System.Drawing.Point(8, 152);
            this.TestCaseNameLabel.Name = "TestCaseNameLabel";
            this.TestCaseNameLabel.Size = new System.Drawing.Size(112, 15);
            this.TestCaseNameLabel.TabIndex = 2;
            this.TestCaseNameLabel.Text = "Test Case Name:";
            // 
            // cancel_button
            // 
            this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel_button.Location = new System.Drawing.Point(256, 184);
            this.cancel_button.Name = "cancel_button";
            this.cancel_button.Size = new System.Drawing.Size(90, 27);
            this.cancel_button.TabIndex = 6;
            this.cancel_button.Text = "Cancel";
            this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
            // 
            // ok_button
            // 
            this.ok_button.Enabled = false;
            this.ok_button.Location = new System.Drawing.Point(160, 184);
            this.ok_button.Name = "ok_button";
            this.ok_button.Size = new System.Drawing.Size(90, 27);
            this.ok_button.TabIndex = 5;
            this.ok_button.Text = "OK";
            this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
            // 
            // testProjectComboBox
            // 
            this.testProjectComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.testProjectComboBox.Location = new System.Drawing.Point(128, 8);
            this.testProjectComboBox.MaxDropDownItems = 100;
            this.testProjectComboBox.Name = "testProjectComboBox";
            this.testProjectComboBox.Size = new System.Drawing.Size(216, 24);
            this.testProjectComboBox.Sorted = true;
            this.testProjectComboBox.TabIndex = 0;
            this.testProjectComboBox.SelectionChangeCommitted += new System.EventHandler(this.testProjectChanged);
            // 
            // layoutComboBox
            // 
            this.layoutComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.layoutComboBox.Location = new System.Drawing.Point(128, 40);
            this.layoutComboBox.Name = "layoutComboBox";
            this.layoutComboBox.Size = new System.Drawing.Size(216, 24);
            this.layoutComboBox.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = "Test Layout:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 120);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 23);
            this.label2.TabIndex = 7;
            this.label2.Text = "Test suite";
            // 
            // m_suites
            // 
            this.m_suites.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_suites.Location = new System.Drawing.Point(128, 120);
            this.m_suites.Name = "m_suites";
            this.m_suites.Size = new System.Drawing.Size(216, 24);
            this.m_suites.TabIndex = 3;
            // 
            // m_useDefault
            // 
            this.m_useDefault.Location = new System.Drawing.Point(128, 72);
            this.m_useDefault.Name = "m_useDefault";
            this.m_useDefault.Size = new System.Drawing.Size(208, 24);
            this.m_useDefault.TabIndex = 2;
            this.m_useDefault.Text = "Default layout for the project";
            // 
            // AddTestCaseForm
            // 
            this.AcceptButton = this.ok_button;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.CancelButton = this.cancel_button;
            this.ClientSize = new System.Drawing.Size(354, 218);
            this.Controls.Add(this.m_useDefault);
            this.Controls.Add(this.m_suites);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.layoutComboBox);
            this.Controls.Add(this.testProjectComboBox);
            this.Controls.Add(this.cancel_button);
            this.Controls.Add(this.ok_button);
            this.Controls.Add(this.TestCaseNameLabel);
            this.Controls.Add(this.testCaseNameTextBox);
            this.Controls.Add(this.testProjectLlabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(res.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddTestCaseForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
        #endregion
        
		private void ok_button_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		
		private void cancel_button_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Keeps OK enabled exactly while the name is non-empty; for example, typing "A" enables it
		/// and deleting it disables it again.
		/// </summary>
		private void testCaseNameEdited(object sender, System.EventArgs e)
		{
			if ( this.testCaseNameTextBox.Text != "" )
			{
				ok_button.Enabled = true;
			}
			else
			{
				ok_button.Enabled = false;
			}
		}
		/// <summary>
		/// Raised only on a user selection, not on the programmatic SelectedIndex set in
		/// testProjectNames, so the constructor performs the initial update itself.
		/// </summary>
		private void testProjectChanged(object sender, System.EventArgs e)
		{
			string projectName = this.testProjectComboBox.SelectedItem.ToString();
			Project prj = VsSolutionHelper.getProjectByName( m_conf.studioEnvironment.currentSolution, projectName );
			setTestProjectLayout( prj );
			updateSuiteList( prj );
			
		}
		/// <summary>
		/// Rebuilds the suite list from the project and selects the first suite, leaving no
		/// selection when there are none.
		/// </summary>
		void updateSuiteList( Project prj )
		{
			string[] suites = TestProjectHelper.getTestSuites( prj );
			m_suites.Items.Clear();
			foreach( string suite in suites )
			{
				m_suites.Items.Add( suite );
			}
			if( m_suites.Items.Count > 0 )
			{
				m_suites.SelectedIndex = 0;
			}
		}
		
		/// <summary>
		/// Selects the layout stored for the project; if the list has no such entry, it shows a
		/// warning and falls back to the first listed layout, if any.
		/// </summary>
		void setTestProjectLayout( Project prj )
		{
			string layout = TestProjectHelper.getTestProjectLayout( prj );
			if ( layoutComboBox.Items.Contains( layout ) )
			{
				layoutComboBox.SelectedItem = layout;
			}
			else
			{
				VsUIHelper.warning( "Can not find layout \"" + layout + "\". The layout may have been renamed or delated." );
				if( layoutComboBox.Items.Count > 0 )
				{
					layoutComboBox.SelectedItem = layoutComboBox.Items[0];
				}
			}
		}
	}
}
