/*
 * Shows a modal dialog for a test set's name and description, which the caller reads back through
 * the properties after OK. In add mode the OK handler checks the name against the shared
 * TestSetCollection and adds the new set itself. Setting testSetName beforehand turns that off and
 * leaves any change to the caller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Dialog for the name and description of a test set. In add mode OK adds the set to the
	/// collection; once testSetName is set (rename mode) OK only returns the new name.
	/// </summary>
	public class AddTestSetForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label name_label;
		private System.Windows.Forms.Label description_label;
		private System.Windows.Forms.TextBox m_testSetName;
		private System.Windows.Forms.TextBox m_testSetDescription;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;
		private TestSetCollection m_collection;
		/// <summary>
		/// Set only by the testSetName setter and never cleared, so a form once switched to rename
		/// mode stays in it.
		/// </summary>
		private bool m_rename = false;

		public AddTestSetForm(TestSetCollection collection)
		{
			m_collection = collection;
			InitializeComponent();
		}

		public string formTitle
		{ set { this.Text = value; } }

		/// <summary>
		/// Setting the name puts the form in rename mode: the description is not used then.
		/// </summary>
		public string testSetName
		{
			get { return m_testSetName.Text; }
			set
			{
				m_testSetName.Text = value;
				m_testSetDescription.Enabled = false;
				m_rename = true;
			}
		}

		public string testSetDescription
		{ get { return m_testSetDescription.Text; } }

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.name_label = new System.Windows.Forms.Label();
			this.description_label = new System.Windows.Forms.Label();
			this.m_testSetName = new System.Windows.Forms.TextBox();
			this.m_testSetDescription = new System.Windows.Forms.TextBox();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// name_label, m_testSetName
			// 
			this.name_label.Location = new System.Drawing.Point(8, 11);
			this.name_label.Name = "name_label";
			this.name_label.Size = new System.Drawing.Size(80, 20);
			this.name_label.Text = "Name:";
			this.m_testSetName.Location = new System.Drawing.Point(96, 8);
			this.m_testSetName.Name = "m_testSetName";
			this.m_testSetName.Size = new System.Drawing.Size(296, 22);
			this.m_testSetName.TabIndex = 0;
			// 
			// description_label, m_testSetDescription
			// 
			this.description_label.Location = new System.Drawing.Point(8, 43);
			this.description_label.Name = "description_label";
			this.description_label.Size = new System.Drawing.Size(80, 20);
			this.description_label.Text = "Description:";
			this.m_testSetDescription.Location = new System.Drawing.Point(96, 40);
			this.m_testSetDescription.Name = "m_testSetDescription";
			this.m_testSetDescription.Size = new System.Drawing.Size(296, 22);
			this.m_testSetDescription.TabIndex = 1;
			// 
			// ok_button
			// 
			this.ok_button.Location = new System.Drawing.Point(206, 76);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(90, 27);
			this.ok_button.TabIndex = 2;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			// 
			// cancel_button
			// 
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(302, 76);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(90, 27);
			this.cancel_button.TabIndex = 3;
			this.cancel_button.Text = "Cancel";
			// 
			// AddTestSetForm
			// 
			this.AcceptButton = this.ok_button;
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(400, 112);
			this.Controls.Add(this.name_label);
			this.Controls.Add(this.m_testSetName);
			this.Controls.Add(this.description_label);
			this.Controls.Add(this.m_testSetDescription);
			this.Controls.Add(this.ok_button);
			this.Controls.Add(this.cancel_button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddTestSetForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Test Set";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// In add mode an empty name or one the collection already has is refused with a warning
		/// and the dialog stays open.
		/// </summary>
		private void ok_button_Click(object sender, System.EventArgs e)
		{
			if (!m_rename)
			{
				if (testSetName.Length == 0)
				{
					VsUIHelper.warning("Please enter a test set name.");
					return;
				}
				if (m_collection.hasTestSet(testSetName))
				{
					VsUIHelper.warning("Duplicate test set name. Test set " + testSetName + " already exists.");
					return;
				}
				m_collection.addTestSet(new TestSet(testSetName, testSetDescription));
			}
			// The designer gives OK no DialogResult of its own, so the result is set here only
			// after the checks pass; a refused name returns earlier and leaves the dialog open.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
