using System;

namespace UnitTestMonitor
{
	/// <summary>
	/// Workbench for our toolbox button
	/// </summary>
	public class ToolBar
	{
		private System.Collections.ArrayList m_commands = new System.Collections.ArrayList();
		private Dalvelix.StudioEnvironment m_env = null;
		private Microsoft.VisualStudio.CommandBars.CommandBar m_toolBar = null;

		public ToolBar(Dalvelix.StudioEnvironment env, string caption)
		{
			m_env = env;
			Microsoft.VisualStudio.CommandBars.CommandBars commandBars = (Microsoft.VisualStudio.CommandBars.CommandBars)m_env.appObject.CommandBars;
			// Looking up a command bar that does not exist throws, so the catch creates the
			// toolbar under the main menu bar instead.
			try
			{
				m_toolBar = commandBars[caption] as Microsoft.VisualStudio.CommandBars.CommandBar;
			}
			catch(System.Exception)
			{
				Microsoft.VisualStudio.CommandBars.CommandBar menubar = commandBars["MenuBar"] as Microsoft.VisualStudio.CommandBars.CommandBar;
				m_toolBar = m_env.appObject.Commands.AddCommandBar(caption,EnvDTE.vsCommandBarType.vsCommandBarTypeToolbar, menubar,m_env.appObject.Commands.Count+1) as Microsoft.VisualStudio.CommandBars.CommandBar;
			}

			// Both paths must leave m_toolBar set, since this line and every later member use it
			// without a null check.
			m_toolBar.Position = Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarTop;
		}

		/// <summary>
		/// Toolbar visibility
		/// </summary>
		public bool visible
		{
			get
			{
				return m_toolBar.Visible;
			}
			set
			{
				m_toolBar.Visible = value;
			}
		}

		/// <summary>
		/// Add command to ToolBar
		/// </summary>
		/// <param name="name">Command name</param>
		/// <param name="buttonText">Text on the button</param>
		/// <param name="toolTip">Tool tip text</param>
		/// <param name="bitmapId">OfficeIcon resource id</param>
		public void addCommand(string name, string buttonText, string toolTip, int bitmapId)
		{
			// Adding the same name twice through this instance is a no-op, so the toolbar never
			// gets a duplicate button.
			foreach(string commandName in m_commands)
				if (commandName.Equals(name))
					return;

			object[] contextUIGUIDs = new object[] { };
			EnvDTE.Command command = null;
			// A command registered in an earlier session is reused instead of registered again,
			// because adding a named command that already exists fails. name is the full name;
			// the IDE prefixes the short name it is given with the add-in's name.
			if (!isCommandInstalled(name,out command))
				command = m_env.appObject.Commands.AddNamedCommand(m_env.addIn,name.Substring(m_env.addInName.Length + 1), buttonText,
					toolTip,true,bitmapId,ref contextUIGUIDs,0);
                        
			// The cast assumes the control the command creates is a button; the new button goes at
			// the end of the toolbar.
			Microsoft.VisualStudio.CommandBars.CommandBarButton button = (Microsoft.VisualStudio.CommandBars.CommandBarButton)
				command.AddControl(m_toolBar,m_toolBar.Controls.Count+1);
			button.Style = Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIcon;
			m_commands.Add(name);
		}

		/// <summary>
		/// Check if another command with same name is installed previously
		/// </summary>
		/// <param name="commandName">Command name</param>
		/// <param name="command">EnvDTE Command</param>
		/// <returns>True if command already exists</returns>
		private bool isCommandInstalled(string commandName,out EnvDTE.Command command)
		{
			try
			{
				EnvDTE.Commands commands = m_env.appObject.Commands;
				// Item throws when no command has the name, so the exception here just means "not
				// installed".
				command = commands.Item(commandName,-1);
				return true;
			}
			catch(System.Exception)
			{
				//ignore
			}
			// The out parameter must be set on every path, so the catch path sets it to null.
			command = null;
			return false;
		}


	}

}
