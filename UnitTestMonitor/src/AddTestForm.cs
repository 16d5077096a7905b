/*
 * A dialog that edits which test projects belong to a named test set. The constructor lists every
 * test project in the solution and pre-checks those the set already holds, remembering them in
 * m_originalTests. On OK, the checked list is compared with that remembered list: newly checked
 * projects are added through the TestRunner, and originally present projects that are now
 * unchecked are removed.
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
	/// Dialog for choosing the tests that belong to a test set.
	/// </summary>
	public class AddTestForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cancel_button;
		private System.Windows.Forms.Button ok_button;

		#region Control all the components used on AddTestForm.
		private System.Windows.Forms.CheckedListBox m_testListBox;
		private TestRunner m_testRunner;
		private string m_tsName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		#endregion

		public string setTitle
		{ set { this.Text = value; } }
		/// <summary>
		/// Set after any mouse or key interaction with the list and never reset, so OK stays
		/// enabled even when every box is unchecked; that lets the user remove all tests.
		/// </summary>
		private bool m_clicked = false;
		/// <summary>
		/// Projects that were in the set when the dialog opened; ok_button_Click consumes this
		/// list.
		/// </summary>
		private ArrayList m_originalTests = new ArrayList();

		private System.ComponentModel.Container components = null;
	
		public AddTestForm( UTMConfiguration conf, TestRunner testRunner, string tsName )
		{
			m_testRunner = testRunner;
			m_tsName = tsName;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ArrayList prjs = TestProjectHelper.getAllTestProjects( conf.studioEnvironment.currentSolution );
			bool hasTest = false;
			foreach( Project prj in prjs )
			{
				// Each project is checked against the set by name and added to the list with that
				// check state.
				hasTest = m_testRunner.testSetCollection.hasTest( m_tsName, prj.Name );
				if( hasTest )
				{ m_originalTests.Add( prj.Name ); }

				m_testListBox.Items.Add( prj.Name, hasTest );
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
        	ResourceManager res = new ResourceManager( typeof( AddTestForm ) );
			this.cancel_button = new System.Windows.Forms.Button();
			this.ok_button = new System.Windows.Forms.Button();
			this.m_testListBox = new System.Windows.Forms.CheckedListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			// 
			// cancel_button
			// 
			this.cancel_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(408, 352);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(90, 27);
			this.cancel_button.TabIndex = 2;
			this.cancel_button.Text = "Cancel";
			this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
			// 
			// ok_button
			// 
			this.ok_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ok_button.Enabled = false;
			this.ok_button.Location = new System.Drawing.Point(311, 352);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(90, 27);
			this.ok_button.TabIndex = 1;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			// 
			// m_testListBox
			// 
			this.m_testListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
							| System.Windows.Forms.AnchorStyles.Left) 
							| System.Windows.Forms.AnchorStyles.Right)));
			this.m_testListBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_testListBox.CheckOnClick = true;
			this.m_testListBox.Location = new System.Drawing.Point(8, 32);
			this.m_testListBox.Name = "m_testListBox";
			this.m_testListBox.Size = new System.Drawing.Size(488, 291);
			this.m_testListBox.Sorted = true;
			this.m_testListBox.TabIndex = 1;
			this.m_testListBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_testListBoxPressed);
			this.m_testListBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.m_testListBoxClicked);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Test List";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
							| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Location = new System.Drawing.Point(96, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(400, 8);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox2.Location = new System.Drawing.Point(8, 336);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(488, 8);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			// 
			// AddTestForm
			// 
			this.AcceptButton = this.ok_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(504, 384);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_testListBox);
			this.Controls.Add(this.cancel_button);
			this.Controls.Add(this.ok_button);
			this.Icon = ((System.Drawing.Icon)(res.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddTestForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion
		
		private void ok_button_Click(object sender, System.EventArgs e)
		{ 
			// Only the first test set whose name matches is updated, and the loop ends at the
			// break.
			foreach ( TestSet ts in m_testRunner.testSetCollection )
			{
				if ( ts.name == m_tsName )
				{
					if ( ts.isEmpty )
					{
						// For a set that is currently empty, the status is set to true before any
						// tests are added.
						m_testRunner.setTestSetStatus( ts.name, true );
					}

					string prjName = null;
					foreach ( object itm in m_testListBox.CheckedItems )
					{
						prjName = itm.ToString();
						// Removing a still-checked project from m_originalTests leaves only the
						// projects the user unchecked. The inner loop breaks right after Remove,
						// so the list is not enumerated again after it changes.
						foreach ( string orgPrjName in m_originalTests )
						{
							if ( orgPrjName == prjName )
							{
								m_originalTests.Remove ( orgPrjName );
								break;
							}
						}
						// Projects already in the set are not added twice.
						if( !ts.hasTest( itm.ToString() ) )
						{
							m_testRunner.addTest(m_tsName, itm.ToString(), true);
						}
					}

					foreach ( string orgPrjName in m_originalTests )
					{
						m_testRunner.removeTest( m_tsName, orgPrjName );
					}
					break;
				}
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		
		private void cancel_button_Click(object sender, System.EventArgs e)
		{ 
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		
		private void m_testListBoxClicked(object sender, System.Windows.Forms.MouseEventArgs e)
		{ 
			m_clicked = true;
			checkOkButtonState();			
		}
		
		private void m_testListBoxPressed(object sender, System.Windows.Forms.KeyEventArgs e)
		{ 
			m_clicked = true;
			checkOkButtonState();
		}

		/// <summary>
		/// For example, if the dialog opens with two tests pre-checked, OK stays disabled until the
		/// list is clicked or a key is pressed in it.
		/// </summary>
		private void checkOkButtonState()
		{
			if ( m_clicked || m_testListBox.CheckedItems.Count > 0 )
				ok_button.Enabled = true;
			else
				ok_button.Enabled = false;
		}
	} //class
}
