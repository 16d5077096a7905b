using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Dalvelix.AnyUnit.CodeGenerator;

namespace UnitTestMonitor
{
	/// <summary>
	/// Dialog for picking the classes and functions of the code under test that test cases are
	/// generated for. Every item starts checked; the checked ones are read back through
	/// selectedCode.
	/// </summary>
	public class AddFromCodeDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TreeView m_codeTree;
		private System.Windows.Forms.Button ok_button;
		private System.Windows.Forms.Button cancel_button;
		private System.ComponentModel.Container components = null;

		private CodeInformation m_selected = null;

		/// <param name="code">The code under test</param>
		/// <param name="classMembersOnly">Leaves out global functions. TestSuiteBuilder puts them
		/// into a separate Globals suite, so they are left out where a single suite is filled (Add
		/// Test Suite)</param>
		public AddFromCodeDialog(CodeInformation code, bool classMembersOnly)
		{
			InitializeComponent();
			foreach (ICodeReference cRef in code.references)
			{
				if (cRef.refType() == RefType.refClass)
				{
					ClassInformation ci = cRef as ClassInformation;
					TreeNode classNode = m_codeTree.Nodes.Add(ci.ToString());
					classNode.Tag = ci;
					foreach (MethodInformation mi in ci.methods)
					{
						classNode.Nodes.Add(mi.name + "()").Tag = mi;
					}
					foreach (PropertyInformation pi in ci.properties)
					{
						classNode.Nodes.Add(pi.name).Tag = pi;
					}
				}
				else if (!classMembersOnly)
				{
					m_codeTree.Nodes.Add(cRef.ToString()).Tag = cRef;
				}
			}
			foreach (TreeNode node in m_codeTree.Nodes)
			{
				node.Checked = true;
				foreach (TreeNode member in node.Nodes)
				{
					member.Checked = true;
				}
			}
			m_codeTree.ExpandAll();
		}

		/// <summary>
		/// The checked items, set when OK is clicked. A class is taken when it or one of its
		/// members is checked, with its checked members only.
		/// </summary>
		public CodeInformation selectedCode
		{
			get { return m_selected; }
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
			this.m_codeTree = new System.Windows.Forms.TreeView();
			this.ok_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_codeTree
			// 
			this.m_codeTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_codeTree.CheckBoxes = true;
			this.m_codeTree.Location = new System.Drawing.Point(8, 8);
			this.m_codeTree.Name = "m_codeTree";
			this.m_codeTree.Size = new System.Drawing.Size(400, 320);
			this.m_codeTree.TabIndex = 0;
			this.m_codeTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.codeTree_AfterCheck);
			// 
			// ok_button
			// 
			this.ok_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ok_button.Location = new System.Drawing.Point(222, 336);
			this.ok_button.Name = "ok_button";
			this.ok_button.Size = new System.Drawing.Size(90, 27);
			this.ok_button.TabIndex = 1;
			this.ok_button.Text = "OK";
			this.ok_button.Click += new System.EventHandler(this.ok_button_Click);
			// 
			// cancel_button
			// 
			this.cancel_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.Location = new System.Drawing.Point(318, 336);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.Size = new System.Drawing.Size(90, 27);
			this.cancel_button.TabIndex = 2;
			this.cancel_button.Text = "Cancel";
			// 
			// AddFromCodeDialog
			// 
			this.AcceptButton = this.ok_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(416, 372);
			this.Controls.Add(this.m_codeTree);
			this.Controls.Add(this.ok_button);
			this.Controls.Add(this.cancel_button);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddFromCodeDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add From Code...";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// A class follows its members when checked or unchecked by the user.
		/// </summary>
		private void codeTree_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (e.Action != TreeViewAction.Unknown)
			{
				foreach (TreeNode member in e.Node.Nodes)
				{
					member.Checked = e.Node.Checked;
				}
			}
		}

		private void ok_button_Click(object sender, System.EventArgs e)
		{
			m_selected = new CodeInformation();
			foreach (TreeNode node in m_codeTree.Nodes)
			{
				ClassInformation ci = node.Tag as ClassInformation;
				if (ci == null)
				{
					if (node.Checked)
					{
						m_selected.addRef(node.Tag as ICodeReference);
					}
					continue;
				}
				ClassInformation picked = new ClassInformation(ci.name, ci.nsName);
				picked.encloseClass = ci.encloseClass;
				picked.accessSpecifier = ci.accessSpecifier;
				bool any = node.Checked;
				foreach (TreeNode member in node.Nodes)
				{
					if (!member.Checked)
					{
						continue;
					}
					any = true;
					if (member.Tag is MethodInformation)
					{
						picked.addMethod(new MethodInformation((member.Tag as MethodInformation).name, picked));
					}
					else
					{
						picked.addProperty(new PropertyInformation((member.Tag as PropertyInformation).name, picked));
					}
				}
				if (any)
				{
					m_selected.addRef(picked);
				}
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
