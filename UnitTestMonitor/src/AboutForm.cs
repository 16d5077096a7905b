/*
 * Shows a fixed-size about dialog with five stacked labels, filled by the caller through
 * properties that add their own prefixes. The dialog takes its title from the environment's add-in
 * menu name. The OK button closes it with DialogResult.OK and also answers Enter and Escape.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// About box: product, version, build number and the registered owner and organisation.
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_productInfo;
		private System.Windows.Forms.Label m_versionNumber;
		private System.Windows.Forms.Label m_buildNumber;
		private System.Windows.Forms.Label m_registeredOwner;
		private System.Windows.Forms.Label m_registeredOrg;
		private System.Windows.Forms.Button ok_button;

		/// <summary>
		/// The title names the add-in's menu.
		/// </summary>
		public AboutForm(StudioEnvironment env)
		{
			InitializeComponent();
			this.Text = "About " + env.addInMenuName;
		}

		/// <summary>
		/// Each setter replaces its label's text instead of appending to it; only productInfo can
		/// be read back.
		/// </summary>
		public string versionNumber
		{ set { m_versionNumber.Text = "Version " + value; } }

		/// <summary>
		/// Starts as the product name, so callers can append the edition.
		/// </summary>
		public string productInfo
		{
			get { return m_productInfo.Text; }
			set { m_productInfo.Text = value; }
		}

		public string buildNumber
		{ set { m_buildNumber.Text = "Build " + value; } }

		public string registeredOwner
		{ set { m_registeredOwner.Text = "Registered to: " + value; } }

		public string registeredOrg
		{ set { m_registeredOrg.Text = "Organization: " + value; } }

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.m_productInfo = new System.Windows.Forms.Label();
			this.m_versionNumber = new System.Windows.Forms.Label();
			this.m_buildNumber = new System.Windows.Forms.Label();
			this.m_registeredOwner = new System.Windows.Forms.Label();
			this.m_registeredOrg = new System.Windows.Forms.Label();
			this.ok_button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labels, one line each
			// 
			this.m_productInfo.Name = "m_productInfo";
			this.m_productInfo.Text = "AnyUnit";
			this.m_productInfo.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
			this.m_versionNumber.Name = "m_versionNumber";
			this.m_buildNumber.Name = "m_buildNumber";
			this.m_registeredOwner.Name = "m_registeredOwner";
			this.m_registeredOrg.Name = "m_registeredOrg";
			Label[] labels = new Label[] { m_productInfo, m_versionNumber, m_buildNumber, m_registeredOwner, m_registeredOrg };
			for (int i = 0; i < labels.Length; i++)
			{
				labels[i].Location = new System.Drawing.Point(16, 16 + i * 24);
				labels[i].Size = new System.Drawing.Size(320, 20);
				this.Controls.Add(labels[i]);
			}
			// 
			// ok_button
			// 
			this.ok_button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok_button.Location = new System.Drawing.Point(246, 144);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(90, 27);
			this.ok_button.Text = "OK";
			// 
			// AboutForm
			// 
			this.AcceptButton = this.ok_button;
			this.CancelButton = this.ok_button;
			this.ClientSize = new System.Drawing.Size(352, 184);
			this.Controls.Add(this.ok_button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
