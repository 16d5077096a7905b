using System;
using System.Collections;
using System.Windows.Forms;

namespace UnitTestMonitor
{
	/// <summary>
	/// Dialog for choosing the test runner of a test project from the runners offered for its kind.
	/// </summary>
	public class SetTestRunnerDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label runner_label;
		private System.Windows.Forms.ComboBox m_runners;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="currentRunner">Runner the project uses now; preselected when offered.</param>
		/// <param name="runners">Names of the runners to offer.</param>
		public SetTestRunnerDialog(string currentRunner, ArrayList runners)
		{
			InitializeComponent();

			foreach (string runner in runners)
			{
				m_runners.Items.Add(runner);
			}
			// OK stays disabled until a runner is picked when the current one is not offered.
			if (m_runners.Items.Contains(currentRunner))
				m_runners.SelectedItem = currentRunner;
			else
				ok_button.Enabled = false;
		}

		/// <summary>
		/// The runner chosen in the list.
		/// </summary>
		public string selectedRunner
		{
			get { return m_runners.SelectedItem as string; }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the controls.
		/// </summary>
		private void InitializeComponent()
		{
			this.runner_label = new System.Windows.Forms.Label();
			this.m_runners = new System.Windows.Forms.ComboBox();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// runner_label
			// 
			this.runner_label.Location = new System.Drawing.Point(8, 12);
			this.runner_label.Name = "runner_label";
			this.runner_label.Size = new System.Drawing.Size(88, 16);
			this.runner_label.TabIndex = 3;
			this.runner_label.Text = "Test Runner:";
			// 
			// m_runners
			// 
			this.m_runners.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_runners.Location = new System.Drawing.Point(96, 8);
			this.m_runners.Name = "m_runners";
			this.m_runners.Size = new System.Drawing.Size(188, 24);
			this.m_runners.TabIndex = 0;
			this.m_runners.SelectedIndexChanged += new System.EventHandler(this.m_runners_SelectedIndexChanged);
			// 
			// ok_button
			// 
			this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok_button.Location = new System.Drawing.Point(96, 48);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(90, 26);
			this.ok_button.TabIndex = 1;
			this.ok_button.Text = "OK";
			// 
			// cancel_button
			// 
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(194, 48);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(90, 26);
			this.cancel_button.TabIndex = 2;
			this.cancel_button.Text = "Cancel";
			// 
			// SetTestRunnerDialog
			// 
			this.AcceptButton = this.ok_button;
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(292, 82);
			this.Controls.Add(this.runner_label);
			this.Controls.Add(this.m_runners);
			this.Controls.Add(this.ok_button);
			this.Controls.Add(this.cancel_button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetTestRunnerDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Set Test Runner";
			this.ResumeLayout(false);
		}
		#endregion

		private void m_runners_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ok_button.Enabled = true;
		}
	}
}
