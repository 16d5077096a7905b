/*
 * Dialog that lets the user pick the active layout from the names a LayoutManager reports and edit
 * a list of extra layout repository folders, stored as paths relative to the solution directory.
 * The constructor reads the current active layout and the manager's solution dirs, then fills the
 * combo box and the folder list. Each add or remove builds a fresh LayoutManager from the old
 * one's root and local dirs plus the listed folders, then refills the combo box. After the dialog
 * closes with OK, the caller reads the manager and activeLayout properties to get the edited
 * state.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Dalvelix.AnyUnit.CodeGenerator;

namespace UnitTestMonitor
{
	/// <summary>
	/// Dialog for selecting the active layout and the solution's layout repositories.
	/// </summary>
	public class LayoutConfigurationForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label active_layout_label;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.ComboBox m_layouts;
		private System.Windows.Forms.Button addLineButton;
		private System.Windows.Forms.Button removeLineButton;
		/// <summary>
		/// Replaced by a new instance on every folder edit, so the manager property returns the
		/// edited manager and not the one passed in.
		/// </summary>
		private LayoutManager m_manager;
		private string m_solution_dir;
		/// <summary>
		/// May name a layout the manager no longer lists; in that case updateLayoutList leaves
		/// nothing selected and disables OK.
		/// </summary>
		private string m_active_layout;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.ListView m_dirs;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public LayoutConfigurationForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		public LayoutConfigurationForm(LayoutManager manager, UTMConfiguration configuration, string solutionDir) : this()
		{
			m_manager=manager;
			m_solution_dir=solutionDir;
			// Read before updateLayoutList so the stored active layout can be reselected in the
			// freshly filled combo box.
			m_active_layout=configuration.solutionConfiguration.layoutSection.activeLayout;
			updateLayoutList();
			string[] solutionDirs=m_manager.solutionDirs;
			foreach(string dir in solutionDirs)
			{
				m_dirs.Items.Add(new ListViewItem(dir));
			}
			// Stays off until the list gets focus while it has items; see m_dirs_Enter.
			removeLineButton.Enabled=false;
		}
		public LayoutManager manager
		{
			get
			{
				return m_manager;
			}
		}
		public string activeLayout
		{
			get
			{
				return m_active_layout;
			}
		}
		public string formTitle
		{
			set
			{
				this.Text=value;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LayoutConfigurationForm));
			this.active_layout_label = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.m_layouts = new System.Windows.Forms.ComboBox();
			this.addLineButton = new System.Windows.Forms.Button();
			this.m_dirs = new System.Windows.Forms.ListView();
			this.removeLineButton = new System.Windows.Forms.Button();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			// 
			// active_layout_label
			// 
			this.active_layout_label.Location = new System.Drawing.Point(8, 10);
			this.active_layout_label.Name = "active_layout_label";
			this.active_layout_label.Size = new System.Drawing.Size(88, 16);
			this.active_layout_label.TabIndex = 0;
			this.active_layout_label.Text = "Active Layout:";
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(192, 256);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(90, 26);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(96, 256);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(90, 26);
			this.okButton.TabIndex = 4;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// m_layouts
			// 
			this.m_layouts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_layouts.Location = new System.Drawing.Point(96, 8);
			this.m_layouts.Name = "m_layouts";
			this.m_layouts.Size = new System.Drawing.Size(188, 24);
			this.m_layouts.TabIndex = 0;
			this.m_layouts.SelectedIndexChanged += new System.EventHandler(this.m_layouts_SelectedIndexChanged);
			// 
			// addLineButton
			// 
			this.addLineButton.Location = new System.Drawing.Point(192, 80);
			this.addLineButton.Name = "addLineButton";
			this.addLineButton.Size = new System.Drawing.Size(90, 27);
			this.addLineButton.TabIndex = 1;
			this.addLineButton.Text = "Add";
			this.addLineButton.Click += new System.EventHandler(this.addLineButton_Click);
			// 
			// m_dirs
			// 
			this.m_dirs.AutoArrange = false;
			this.m_dirs.FullRowSelect = true;
			this.m_dirs.Location = new System.Drawing.Point(8, 80);
			this.m_dirs.Name = "m_dirs";
			this.m_dirs.Size = new System.Drawing.Size(176, 160);
			this.m_dirs.TabIndex = 3;
			this.m_dirs.View = System.Windows.Forms.View.List;
			this.m_dirs.Leave += new System.EventHandler(this.m_dirs_Leave);
			this.m_dirs.Enter += new System.EventHandler(this.m_dirs_Enter);
			// 
			// removeLineButton
			// 
			this.removeLineButton.Location = new System.Drawing.Point(192, 120);
			this.removeLineButton.Name = "removeLineButton";
			this.removeLineButton.Size = new System.Drawing.Size(90, 27);
			this.removeLineButton.TabIndex = 2;
			this.removeLineButton.TabStop = false;
			this.removeLineButton.Text = "Remove";
			this.removeLineButton.Click += new System.EventHandler(this.removeLineButton_Click);
			// 
			// folderBrowserDialog
			// 
			this.folderBrowserDialog.ShowNewFolderButton = false;
			this.folderBrowserDialog.HelpRequest += new System.EventHandler(this.folderBrowserDialog_HelpRequest);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(307, 18);
			this.label1.TabIndex = 11;
			this.label1.Text = "Additional Layout Repositories For This Solution";
			// 
			// groupBox2
			// 
			this.groupBox2.Location = new System.Drawing.Point(8, 240);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(272, 9);
			this.groupBox2.TabIndex = 14;
			this.groupBox2.TabStop = false;
			// 
			// LayoutConfigurationForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(290, 290);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_layouts);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.active_layout_label);
			this.Controls.Add(this.addLineButton);
			this.Controls.Add(this.m_dirs);
			this.Controls.Add(this.removeLineButton);
			this.Controls.Add(this.groupBox2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LayoutConfigurationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);

		}
		#endregion

		private void addLineButton_Click(object sender, System.EventArgs e)
		{
			folderBrowserDialog.SelectedPath=m_solution_dir;
			folderBrowserDialog.Description="Select AnyUnit Layout Repository:";
			if(folderBrowserDialog.ShowDialog()==DialogResult.OK)
			{
				string selectedPath=folderBrowserDialog.SelectedPath;
				// relativeTo gives null when the paths share no root and an empty string when the
				// chosen folder is the solution directory itself; the branches below handle these
				// two cases and the valid path.
				string relativePath=relativeTo(m_solution_dir, Path.GetFullPath(selectedPath));
				if(relativePath!=null && relativePath.Length!=0)
				{
					//	Check if this is already in the list
					//
					bool found=false;
					foreach(ListViewItem line in m_dirs.Items)
					{
						// Exact, case-sensitive comparison, so the same folder spelled with
						// different casing is not treated as a duplicate.
						if(line.Text.Equals(relativePath))
						{
							found=true;
						}
					}
					if(found)
					{
						MessageBox.Show("This layout directory already in the list", "Warning", MessageBoxButtons.OK,
								MessageBoxIcon.Warning);
					}
					else
					{
						//	Add this solution dir to the list
						//
						m_dirs.Items.Add(new ListViewItem(relativePath));
						m_dirs.Update();
						updateLayoutManager();
					}
				}
				else if(relativePath==null)
				{
					MessageBox.Show("Can't add layout repository from different drive. Impossible to deduce relative path to the solution", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
                    MessageBox.Show("Can not add solution directory to layout repository list. The solution directory cannot be used to store layouts", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		#region	Path Functions

		private string relativeTo(string solutionPath, string targetPath)
		{
			//	Using Relative path:
			//
			//	1st device can be different - return null when no common device found
			//
			//	1. search for common part
			//	2. if found cut off common part and insert ..\ instead
			//	3. if not found - return null
			//

			if(solutionPath.Equals(targetPath))
			{
				return "";
			}

			ArrayList solutionPathParts=new ArrayList();
			ArrayList targetPathParts=new ArrayList();

			//	Split path to parts
			//
			getPathParts(solutionPath, solutionPathParts);
			getPathParts(targetPath, targetPathParts);

			//  Search for common part
			//
			int length=(solutionPathParts.Count<targetPathParts.Count) ? solutionPathParts.Count : targetPathParts.Count;
			int idx=0;
			// Parts are full path prefixes, so matching at index i means the paths agree up to
			// that level; a different drive fails at index 0.
			while(idx<length && ((string)solutionPathParts[idx]).Equals(targetPathParts[idx]))
			{
				idx++;
			}
			if(idx==0)
			{
				//	Common device not found, so can't make relative path - return null
				//
				return null;
			}
			else if(idx==solutionPathParts.Count)
			{
				//  Solution path fully included into target path - so remove solution with device in front
				//
				string strRes=targetPath.Substring(solutionPath.Length);
				//  remove hanging '/' in front (happens only if solution not device!)
				//
				if(strRes.Length!=0 && strRes[0]=='/')
				{
					strRes=strRes.Substring(1);
				}
				return strRes;
			}
			else
			{
				//	Cut off common part and insert ..\ instead (from target)
				//
				string strRes=targetPath.Substring(((string)solutionPathParts[idx-1]).Length);
				//	remove hanging '/' in front
				//
				if(strRes.Length!=0 && strRes[0]=='/')
				{
					strRes=strRes.Substring(1);
				}
				//	Insert ../ for each remaining solution path part
				//
				length=solutionPathParts.Count-idx;
				for(int i=0; i<length; i++)
				{
					strRes=Path.Combine("..", strRes);
				}
				return strRes;
			}
		}

		//  Split path to parts and add in reverse order
		//
		private void getPathParts(string path, ArrayList list)
		{
			//	Split path to parts
			//
			for(string part=path; part!=null; part=Path.GetDirectoryName(part))
			{
				// Path.GetDirectoryName returns null at the root, which ends the loop; each entry
				// is a progressively shorter prefix of the path.
				list.Add(part);
			}
			// Reversed so the root comes first and index 0 is the drive, which relativeTo's prefix
			// scan relies on.
			list.Reverse();
		}
		#endregion

		private void removeLineButton_Click(object sender, System.EventArgs e)
		{
			if(m_dirs.Items.Count!=0 && m_dirs.SelectedItems.Count!=0)
			{
				foreach(ListViewItem line in m_dirs.SelectedItems)
				{
					m_dirs.Items.Remove(line);
				}
				m_dirs.Update();
				// Remove is turned off once nothing is left to delete.
				if(m_dirs.Items.Count==0)
				{
					removeLineButton.Enabled=false;
				}
				updateLayoutManager();
			}
		}
		private void updateLayoutManager()
		{
			// Keeps the root and local dirs but rebuilds the solution dirs entirely from the list,
			// each resolved against the solution directory.
			LayoutManager lmgr=new LayoutManager(m_manager.rootDir);
			string[] dirs=m_manager.localDirs;
			foreach(string dir in dirs)
			{
				lmgr.addLocalDir(dir);
			}
			foreach (ListViewItem item in m_dirs.Items)
			{
				lmgr.addSolutionDir(item.Text, m_solution_dir);
			}
			m_manager=lmgr;
			updateLayoutList();
		}
		private void updateLayoutList()
		{
			m_layouts.Items.Clear();
			string[] layouts=manager.layouts;
			foreach (string str in layouts)
			{
				m_layouts.Items.Add(str);
			}
			if(m_layouts.Items.Contains(m_active_layout))
			{
				//	Select active layout
				//
				m_layouts.SelectedItem=m_active_layout;
			}
			else
			{
				// OK stays disabled until the user picks a layout, which
				// m_layouts_SelectedIndexChanged re-enables.
				this.okButton.Enabled=false;
			}
		}

		private void m_layouts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_active_layout=m_layouts.SelectedItem as string;
			this.okButton.Enabled=true;
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Set here because the OK button, unlike Cancel, is given no DialogResult in
			// InitializeComponent.
			this.DialogResult=DialogResult.OK;
			Close();
		}

		private void folderBrowserDialog_HelpRequest(object sender, System.EventArgs e)
		{
		
		}

		private void m_dirs_Enter(object sender, System.EventArgs e)
		{
			// Enabled on focus so that a selection can then be removed.
			if(m_dirs.Items.Count!=0)
			{
				removeLineButton.Enabled=true;
			}
		}

		private void m_dirs_Leave(object sender, System.EventArgs e)
		{
			// Clicking Remove takes focus from the list and fires Leave first; keeping the button
			// enabled while items are selected lets that click still reach removeLineButton_Click.
			if(m_dirs.SelectedItems.Count==0)
			{
				removeLineButton.Enabled=false;
			}
		}
	}
}
