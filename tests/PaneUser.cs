using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// The add-in's Test Runner tool window, shown, and driven as a user drives it: a node selected,
/// a context-menu item or a button clicked.
/// </summary>
class PaneUser
{
	public const string RUNNER_WINDOW = "{A3435A00-1A20-45d3-9546-7414708694FA}";

	public EnvDTE.Window window;
	public Control pane;
	public TreeView tree;

	public PaneUser(AddinSession session)
	{
		window = session.host.dte.Windows.Item(RUNNER_WINDOW);
		pane = (Control)window.Object;
		((Studio.WindowModel)Studio.Model.unwrap(window)).form.Show();
		tree = (TreeView)control(typeof(TreeView), null);
	}

	/// <summary>The control of that type (and text, when given) anywhere under parent.</summary>
	public static Control find(Control parent, Type type, string text)
	{
		foreach (Control c in parent.Controls)
		{
			if (type.IsInstanceOfType(c) && (text == null || c.Text == text))
				return c;
			Control found = find(c, type, text);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>The node of a test set, or of a test when test is given.</summary>
	public TreeNode node(string set, string test)
	{
		TreeNode n = tree.Nodes[set];
		return test == null ? n : n.Nodes[test];
	}

	/// <summary>
	/// Selects the node (null: none) and clicks a context-menu item, or an item of its drop-down.
	/// </summary>
	public void click(TreeNode node, string item, string subItem)
	{
		tree.SelectedNode = node;
		ContextMenuStrip menu = tree.ContextMenuStrip;
		menu.Show(tree, Point.Empty);
		ToolStripMenuItem menuItem = (ToolStripMenuItem)entry(menu.Items, item);
		Assert.True(menuItem.Enabled, item);
		if (subItem == null)
			menuItem.PerformClick();
		else
			entry(menuItem.DropDownItems, subItem).PerformClick();
		menu.Close();
	}

	private static ToolStripItem entry(ToolStripItemCollection items, string text)
	{
		foreach (ToolStripItem i in items)
			if (i.Text == text)
				return i;
		throw new ArgumentException("no menu item " + text);
	}

	/// <summary>The pane's control of that type (and text, when given).</summary>
	public Control control(Type type, string text)
	{
		return find(pane, type, text);
	}
}
