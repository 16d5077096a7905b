using System;
using System.Windows.Forms;

using Dalvelix;

namespace UnitTestMonitor
{
	/// <summary>
	/// Editor of the solution's configuration as its meta-information describes it: the groups as
	/// a tree, the selected group's variables beside it. It edits a copy; OK copies the copy back
	/// and saves it through the storage, Cancel drops it.
	/// </summary>
	public class SolutionConfigurationForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView m_groupTree;
		private System.Windows.Forms.Panel m_variablesPanel;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;

		/// <summary>
		/// The configuration OK writes back to.
		/// </summary>
		private AddinConfiguration m_conf;

		/// <summary>
		/// The copy being edited.
		/// </summary>
		private AddinConfiguration m_copy;

		private IConfigurationStorage m_storage;

		/// <summary>
		/// Group whose variables the panel shows.
		/// </summary>
		private Group m_group;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="conf">Configuration to edit.</param>
		/// <param name="storage">Storage OK saves the configuration to.</param>
		/// <param name="env">Studio environment.</param>
		public SolutionConfigurationForm(AddinConfiguration conf, IConfigurationStorage storage, StudioEnvironment env)
		{
			m_conf = conf;
			m_copy = new AddinConfiguration(conf);
			m_storage = storage;
			InitializeComponent();

			TreeNode root = groupNode(m_copy.main);
			m_groupTree.Nodes.Add(root);
			m_groupTree.ExpandAll();
			m_groupTree.SelectedNode = root;
		}

		/// <summary>
		/// Title of the form.
		/// </summary>
		public string formTitle
		{
			set { this.Text = value; }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Builds the controls.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_groupTree = new System.Windows.Forms.TreeView();
			this.m_variablesPanel = new System.Windows.Forms.Panel();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_groupTree
			// 
			this.m_groupTree.HideSelection = false;
			this.m_groupTree.Location = new System.Drawing.Point(8, 8);
			this.m_groupTree.Name = "m_groupTree";
			this.m_groupTree.Size = new System.Drawing.Size(180, 320);
			this.m_groupTree.TabIndex = 0;
			this.m_groupTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_groupTree_AfterSelect);
			// 
			// m_variablesPanel
			// 
			this.m_variablesPanel.AutoScroll = true;
			this.m_variablesPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_variablesPanel.Location = new System.Drawing.Point(196, 8);
			this.m_variablesPanel.Name = "m_variablesPanel";
			this.m_variablesPanel.Size = new System.Drawing.Size(356, 320);
			this.m_variablesPanel.TabIndex = 1;
			// 
			// ok_button
			// 
			this.ok_button.Location = new System.Drawing.Point(366, 340);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(90, 26);
			this.ok_button.TabIndex = 2;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			// 
			// cancel_button
			// 
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(462, 340);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(90, 26);
			this.cancel_button.TabIndex = 3;
			this.cancel_button.Text = "Cancel";
			// 
			// SolutionConfigurationForm
			// 
			this.AcceptButton = this.ok_button;
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(560, 374);
			this.Controls.Add(this.m_groupTree);
			this.Controls.Add(this.m_variablesPanel);
			this.Controls.Add(this.ok_button);
			this.Controls.Add(this.cancel_button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SolutionConfigurationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Tree node of a group and its visible subgroups; its Tag is the group.
		/// </summary>
		private TreeNode groupNode(Group g)
		{
			TreeNode node = new TreeNode(displayName(g.fullPath, g.name));
			node.Name = g.name;
			node.Tag = g;
			foreach (string sub in g.groups)
			{
				Group child = g.group(sub);
				VariableInfo info = m_copy.metaInfo.varInfo(child.fullPath);
				if (info == null || !info.hidden)
					node.Nodes.Add(groupNode(child));
			}
			return node;
		}

		/// <summary>
		/// The name the meta-information gives a path, else the given one.
		/// </summary>
		private string displayName(VariablePath path, string name)
		{
			VariableInfo info = m_copy.metaInfo.varInfo(path);
			if (info != null && info.name != null && info.name.Length != 0)
				return info.name;
			return name;
		}

		/// <summary>
		/// Shows the selected group's described, visible variables: a check box for a bool, a
		/// list of its values for an enum, a text box otherwise. Each control is named after its
		/// variable and writes its changes straight into the copy.
		/// </summary>
		private void m_groupTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			m_group = e.Node.Tag as Group;
			m_variablesPanel.Controls.Clear();
			int y = 8;
			foreach (string var in m_group.vars)
			{
				VariablePath path = m_group.fullPath;
				path.append(var);
				VariableInfo info = m_copy.metaInfo.varInfo(path);
				if (info == null || info.isGroup || info.hidden)
					continue;

				string text = (info.description != null && info.description.Length != 0) ? info.description : info.name;
				Control editor;
				if (info.isBool)
				{
					CheckBox check = new CheckBox();
					check.Text = text;
					check.Checked = (m_group[var] == "Yes");
					check.CheckedChanged += new System.EventHandler(this.variable_Changed);
					editor = check;
				}
				else
				{
					Label label = new Label();
					label.Text = text;
					label.Location = new System.Drawing.Point(8, y);
					label.Size = new System.Drawing.Size(320, 16);
					m_variablesPanel.Controls.Add(label);
					y += 20;
					if (info.isEnum)
					{
						ComboBox combo = new ComboBox();
						combo.DropDownStyle = ComboBoxStyle.DropDownList;
						foreach (string value in info.enumValues)
						{
							combo.Items.Add(value);
						}
						combo.SelectedItem = m_group[var];
						combo.SelectedIndexChanged += new System.EventHandler(this.variable_Changed);
						editor = combo;
					}
					else
					{
						TextBox box = new TextBox();
						box.Text = m_group[var];
						box.TextChanged += new System.EventHandler(this.variable_Changed);
						editor = box;
					}
				}
				editor.Name = var;
				editor.Tag = var;
				editor.Location = new System.Drawing.Point(8, y);
				editor.Size = new System.Drawing.Size(320, 22);
				m_variablesPanel.Controls.Add(editor);
				y += 30;
			}
		}

		/// <summary>
		/// Writes an edited value into the copy's selected group.
		/// </summary>
		private void variable_Changed(object sender, System.EventArgs e)
		{
			Control editor = sender as Control;
			string var = editor.Tag as string;
			if (editor is CheckBox)
				m_group[var] = ((CheckBox)editor).Checked ? "Yes" : "No";
			else if (editor is ComboBox)
				m_group[var] = ((ComboBox)editor).SelectedItem as string;
			else
				m_group[var] = editor.Text;
		}

		/// <summary>
		/// Copies the edited copy back into the configuration and saves it.
		/// </summary>
		private void ok_button_Click(object sender, System.EventArgs e)
		{
			m_conf.copyFrom(m_copy);
			m_storage.save(m_conf);

			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
