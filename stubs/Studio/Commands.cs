// Stand-in for the IDE (Visual Studio's automation model host): named commands, command bars and
// their controls.
using System;
using System.Collections;
using CB = Microsoft.VisualStudio.CommandBars;

namespace Studio
{
	/// <summary>
	/// The IDE's named commands: its own few and those add-ins register.
	/// </summary>
	public class CommandsModel : ListModel
	{
		public const string IDE_GUID = "{5EFC7975-14BC-11CF-9B2B-00AA00573819}";

		private DteModel m_dte;
		private int m_nextId = 1;

		public CommandsModel(DteModel dte) : base(typeof(EnvDTE.Commands))
		{
			m_dte = dte;
			foreach (string name in new string[] { "File.SaveAll", "View.NextTask", "View.PreviousTask" })
				items.Add(new CommandModel(this, name, name, IDE_GUID, m_nextId++, null));
		}

		public DteModel DTE { get { return m_dte; } }

		/// <summary>
		/// By full name; throws for an unknown name as the IDE does.
		/// </summary>
		public CommandModel Item(object index, int id)
		{
			// The id is ignored here and the index goes to the plain lookup only; in the IDE, a
			// GUID index together with an ID selects the command by that pair.
			return (CommandModel) base.Item(index);
		}

		public CommandModel AddNamedCommand(AddInModel addIn, string name, string buttonText, string tooltip,
			bool msoButton, int bitmap, ref object[] contextUIGuids, int disabledFlags)
		{
			string fullName = addIn.ProgID + "." + name;
			foreach (CommandModel c in items)
				if (c.Name == fullName)
					throw new ArgumentException("The command \"" + fullName + "\" already exists.");
			CommandModel command = new CommandModel(this, fullName, buttonText, addIn.Guid, m_nextId++, addIn);
			items.Add(command);
			return command;
		}

		public CommandBarModel AddCommandBar(string name, EnvDTE.vsCommandBarType type, object commandBarParent, int position)
		{
			// The type, parent and position are ignored here, and the bar always joins the
			// top-level bars; in the IDE a menu-type bar is placed under its parent bar.
			CommandBarModel bar = new CommandBarModel(name);
			m_dte.commandBars.items.Add(bar);
			return bar;
		}

		/// <summary>
		/// The command of a full name, or null.
		/// </summary>
		public CommandModel find(string fullName)
		{
			foreach (CommandModel c in items)
				if (c.Name == fullName)
					return c;
			return null;
		}
	}

	public class CommandModel : Model
	{
		private CommandsModel m_commands;
		private string m_name;
		private string m_buttonText;
		private string m_guid;
		private int m_id;
		private AddInModel m_addIn;

		public CommandModel(CommandsModel commands, string name, string buttonText, string guid, int id, AddInModel addIn)
			: base(typeof(EnvDTE.Command))
		{
			m_commands = commands;
			m_name = name;
			m_buttonText = buttonText;
			m_guid = guid;
			m_id = id;
			m_addIn = addIn;
		}

		public string Name { get { return m_name; } }
		public string Guid { get { return m_guid; } }
		public int ID { get { return m_id; } }
		/// <summary>
		/// Always true in this stub, unlike the IDE, where it reports whether the command is
		/// currently enabled.
		/// </summary>
		public bool IsAvailable { get { return true; } }

		/// <summary>
		/// Removes the command and the controls it placed.
		/// </summary>
		public void Delete()
		{
			m_commands.items.Remove(this);
			CommandBarsModel bars = m_commands.DTE.commandBars;
			foreach (CommandBarModel bar in bars.allBars())
				foreach (CommandBarControlModel c in (ArrayList) bar.controls.items.Clone())
					if (c.command == this)
						bar.controls.items.Remove(c);
		}

		public object AddControl(object owner, int position)
		{
			CommandBarModel bar = (CommandBarModel) owner;
			CommandBarControlModel button = new CommandBarControlModel(bar, CB.MsoControlType.msoControlButton);
			button.Caption = m_buttonText;
			button.command = this;
			bar.controls.insert(button, position);
			return button;
		}

		/// <summary>
		/// The add-in whose command target runs the command; null for the IDE's own.
		/// </summary>
		public AddInModel addIn { get { return m_addIn; } }
	}

	/// <summary>
	/// The IDE's command bars: the menu bar, the context menus the add-in names, and bars added later.
	/// </summary>
	public class CommandBarsModel : ListModel
	{
		public CommandBarsModel() : base(typeof(CB._CommandBars), typeof(CB.CommandBars))
		{
			foreach (string name in new string[] { "MenuBar", "Help", "Solution", "Project", "Item",
				"Class View Project", "Class View Item", "Code Window", "Cross Project Multi Project",
				"Object Browser Objects Pane", "Object Browser Members Pane" })
				items.Add(new CommandBarModel(name));
		}

		public CommandBarModel this[object index]
		{
			get { return (CommandBarModel) Item(index); }
		}

		/// <summary>
		/// Every bar, popups' own bars included.
		/// </summary>
		public ArrayList allBars()
		{
			ArrayList bars = new ArrayList();
			foreach (CommandBarModel bar in items)
				bar.collect(bars);
			return bars;
		}
	}

	public class CommandBarModel : Model
	{
		private string m_name;
		private CommandBarControlsModel m_controls;
		private bool m_visible = true;

		public CommandBarModel(string name) : base(typeof(CB.CommandBar))
		{
			m_name = name;
			m_controls = new CommandBarControlsModel(this);
		}

		public string Name { get { return m_name; } }
		public CommandBarControlsModel Controls { get { return m_controls; } }

		public bool Visible
		{
			get { return m_visible; }
			set { m_visible = value; }
		}

		public CommandBarControlsModel controls { get { return m_controls; } }

		public void collect(ArrayList bars)
		{
			bars.Add(this);
			foreach (CommandBarControlModel c in m_controls.items)
				if (c.popupBar != null)
					c.popupBar.collect(bars);
		}
	}

	public class CommandBarControlsModel : ListModel
	{
		private CommandBarModel m_bar;

		public CommandBarControlsModel(CommandBarModel bar) : base(typeof(CB.CommandBarControls))
		{
			m_bar = bar;
		}

		public CommandBarControlModel this[object index]
		{
			get { return (CommandBarControlModel) Item(index); }
		}

		protected override string nameOf(object item)
		{
			return ((CommandBarControlModel) item).Caption;
		}

		public CommandBarControlModel Add(object type, object id, object parameter, object before, object temporary)
		{
			// The id, parameter and temporary arguments are ignored here, so no built-in control
			// is created from an id as the IDE would create it.
			CB.MsoControlType t = type is int ? (CB.MsoControlType) (int) type : CB.MsoControlType.msoControlButton;
			CommandBarControlModel control = new CommandBarControlModel(m_bar, t);
			insert(control, before is int ? (int) before : items.Count + 1);
			return control;
		}

		public void insert(CommandBarControlModel control, int position)
		{
			items.Insert(Math.Max(0, Math.Min(position - 1, items.Count)), control);
		}
	}

	/// <summary>
	/// A button (placed by a command) or a popup with its own bar.
	/// </summary>
	public class CommandBarControlModel : Model
	{
		private CommandBarModel m_parent;
		private CB.MsoControlType m_type;
		private string m_caption = "";
		private bool m_enabled = true;
		private bool m_visible = true;
		private CommandBarModel m_popupBar = null;
		private CommandModel m_command = null;

		public CommandBarControlModel(CommandBarModel parent, CB.MsoControlType type)
			: base(type == CB.MsoControlType.msoControlPopup ? new Type[] { typeof(CB.CommandBarPopup), typeof(CB.CommandBarControl) }
				: new Type[] { typeof(CB.CommandBarButton), typeof(CB.CommandBarControl), typeof(CB._CommandBarButton) })
		{
			m_parent = parent;
			m_type = type;
			if (type == CB.MsoControlType.msoControlPopup)
				m_popupBar = new CommandBarModel("");
		}

		public CB.MsoControlType Type { get { return m_type; } }
		public CommandBarModel Parent { get { return m_parent; } }

		public string Caption
		{
			get { return m_caption; }
			set { m_caption = value; }
		}

		public bool Enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public bool Visible
		{
			get { return m_visible; }
			set { m_visible = value; }
		}

		public CommandBarModel CommandBar { get { return m_popupBar; } }
		public CommandBarControlsModel Controls { get { return m_popupBar != null ? m_popupBar.Controls : null; } }

		public void Delete(object temporary)
		{
			m_parent.controls.items.Remove(this);
		}

		public CommandBarModel popupBar { get { return m_popupBar; } }

		public CommandModel command
		{
			get { return m_command; }
			set { m_command = value; }
		}
	}
}
