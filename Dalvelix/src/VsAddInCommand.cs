using System;
using EnvDTE;

namespace Dalvelix
{
	// представляет комаду в меню/тулбаре визуалки
	public abstract class VsAddInCommand
	{
		// имя команды
		public abstract string name { get; }
		public abstract string shortDescription { get; }
		public abstract string longDescription { get; }
		public abstract int menuPosition { get; }
		public abstract int iconId { get; }
		public abstract bool msOfficeIcon { get; }

		protected StudioEnvironment m_env = null;
		private string m_qualifiedName = null;

		private EnvDTE.Command m_command = null;

		protected ILicense m_license;

		// query status 
		protected abstract vsCommandStatus queryStatus();

		// Действие при запуске комманды
		protected abstract bool exec();

		protected VsAddInCommand( StudioEnvironment env )
		{
			m_env = env;

			// создать имя системной комманды
			m_qualifiedName = m_env.addInName + "." + name;

			Commands cmds = m_env.appObject.Commands;

			// если комманда уже зарегистрирована, то 
			// сначала удалим ее
			try 
			{
				// A command left from an earlier load is deleted first; the lookup throws when
				// none exists, which is ignored.
				m_command = cmds.Item( qualifiedName, -1 );
				if( m_command != null )
				{
					m_command.Delete();
					m_command = null;
				}
			} 
			catch( Exception ) {}

			// создать комманду
			object[] contextUIGUIDs = new object[0];
			// The command is registered as enabled and supported from the start, before
			// queryStatus is first asked.
			m_command = cmds.AddNamedCommand( m_env.addIn, name, shortDescription, longDescription, 
				msOfficeIcon, iconId, ref contextUIGUIDs, 
				(int)vsCommandStatus.vsCommandStatusEnabled + (int)vsCommandStatus.vsCommandStatusSupported );			
		}

		// конструктор с лицензией
		protected VsAddInCommand( StudioEnvironment env, ILicense lc ) : this( env )
		{ 
			// The license is set after the base constructor finishes, so it is still null while
			// the command is being registered.
			m_license = lc;
		}

		// полностью квалифицированное имя
		public string qualifiedName
		{
			get {	return m_qualifiedName;	}
		}
		
		// Определить состояние команды
		public vsCommandStatus QueryStatus()
		{
			return queryStatus();
		}

		// Выполнить команду
		public bool Exec()
		{
			return exec();
		}
		
		// лицензия команды
		public ILicense license
		{
			get {	return m_license; }
		}

		// Добавить в указанное меню
		public void addToCommandBar( string cmdBarName, string controlName )
		{
			// получить строку меню
			Microsoft.VisualStudio.CommandBars.CommandBar menuBar =
				((Microsoft.VisualStudio.CommandBars._CommandBars) m_env.appObject.CommandBars) [ cmdBarName ];
			
			if( menuBar == null ) 
			{ 
				// The indexer may throw for an unknown name before this null check is reached.
				throw new ArgumentNullException( "CommandBar", "Command Bar '" + cmdBarName + "' was not found" );
			} 
			
			if( controlName != null ) 
			{
				// если указано имя подменю controlName, то
				// команда помещается в подменю с этим именем,
				// которое в свою очередь находится в строке меню

				Microsoft.VisualStudio.CommandBars.CommandBarControl myMenu = null;
				object tmp = true;
				
				// An exception from the Controls indexer is taken to mean the submenu is missing,
				// and a popup is created at position 1.
				try 
				{
					// найти существующее подменю
					myMenu = menuBar.Controls[ controlName ];
				}
				catch( Exception ) 
				{ 
					// если произошла эскепция, то меню отсутствует
					// ==> нужно создать его
					
					myMenu = menuBar.Controls.Add(
						(int)Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPopup,
						System.Reflection.Missing.Value,
						System.Reflection.Missing.Value,
						1, // позиция в меню
						tmp ); 
					
					myMenu.Caption = controlName;
				}

				// команда добавляется в подменю
				Microsoft.VisualStudio.CommandBars.CommandBarPopup par = (Microsoft.VisualStudio.CommandBars.CommandBarPopup) myMenu;
				// From here on the command goes into the submenu's own bar rather than the
				// top-level menu.
				menuBar = par.CommandBar;
			}

			// удалить из меню элементы с тем же заголовком, что и у команды
			clearControls( menuBar, shortDescription );

			// удалить элементы без заголовка
            clearControls( menuBar, "" );

			Microsoft.VisualStudio.CommandBars.CommandBarControl mc = (Microsoft.VisualStudio.CommandBars.CommandBarControl)m_command.AddControl( 
				menuBar, menuPosition );
			mc.Enabled = true;
			mc.Visible = true;
		}

		protected void clearControls( Microsoft.VisualStudio.CommandBars.CommandBar cmdBar, string caption )
		{
			// Walks the controls from the last one back, so deleting one does not skip the next.
			for( int i = cmdBar.Controls.Count; i >= 1; i-- )
			{
				Microsoft.VisualStudio.CommandBars.CommandBarControl cbc = cmdBar.Controls[ i ];
				if( cbc.Caption == caption )
				{
					cbc.Delete( System.Reflection.Missing.Value );
                }
			}
		}
	}
}
