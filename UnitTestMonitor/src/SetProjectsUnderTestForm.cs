using System;
using System.Collections;
using System.Windows.Forms;

using EnvDTE;

namespace UnitTestMonitor
{
	/// <summary>
	/// Dialog for choosing the projects a test project tests. OK stores the choice, which also
	/// makes the test project's build depend on exactly those projects.
	/// </summary>
	public class SetProjectsUnderTestForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckedListBox m_projectListBox;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;

		/// <summary>
		/// The test project being edited.
		/// </summary>
		private Project m_testProject;

		/// <summary>
		/// The solution's non-test projects, in the order of the list's items.
		/// </summary>
		private ArrayList m_projects;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="conf">Configuration.</param>
		/// <param name="testProject">The test project whose projects under test are set.</param>
		public SetProjectsUnderTestForm(UTMConfiguration conf, Project testProject)
		{
			m_testProject = testProject;
			InitializeComponent();
			this.Text = "Projects Under Test of '" + testProject.Name + "'";

			m_projects = TestProjectHelper.getAllNonTestProjects(conf.studioEnvironment.currentSolution);
			ArrayList underTest = TestProjectHelper.getProjectsUnderTest(testProject);
			foreach (Project prj in m_projects)
			{
				// Projects are compared by unique name, since each lookup may hand out a new wrapper.
				bool tested = false;
				foreach (Project one in underTest)
				{
					if (one.UniqueName == prj.UniqueName)
						tested = true;
				}
				m_projectListBox.Items.Add(prj.Name, tested);
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the controls.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.m_projectListBox = new System.Windows.Forms.CheckedListBox();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(288, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Projects Under Test";
			// 
			// m_projectListBox
			// 
			this.m_projectListBox.CheckOnClick = true;
			this.m_projectListBox.Location = new System.Drawing.Point(8, 32);
			this.m_projectListBox.Name = "m_projectListBox";
			this.m_projectListBox.Size = new System.Drawing.Size(288, 200);
			this.m_projectListBox.TabIndex = 0;
			// 
			// ok_button
			// 
			this.ok_button.Location = new System.Drawing.Point(110, 244);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(90, 26);
			this.ok_button.TabIndex = 1;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			// 
			// cancel_button
			// 
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(206, 244);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(90, 26);
			this.cancel_button.TabIndex = 2;
			this.cancel_button.Text = "Cancel";
			// 
			// SetProjectsUnderTestForm
			// 
			this.AcceptButton = this.ok_button;
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(304, 278);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_projectListBox);
			this.Controls.Add(this.ok_button);
			this.Controls.Add(this.cancel_button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetProjectsUnderTestForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Stores the checked projects as the projects under test.
		/// </summary>
		private void ok_button_Click(object sender, System.EventArgs e)
		{
			ArrayList chosen = new ArrayList();
			foreach (int index in m_projectListBox.CheckedIndices)
			{
				chosen.Add(m_projects[index]);
			}
			TestProjectHelper.setProjectsUnderTest(m_testProject, chosen);

			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
