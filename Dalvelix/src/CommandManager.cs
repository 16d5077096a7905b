using System;
using System.Collections;
using EnvDTE;

namespace Dalvelix {
	/// <summary>
	/// The command manager. 
	/// </summary>
	public class CommandManager {
		SortedList	m_commands = new SortedList();	// the VsAddInCommand commands

		/// The default construtor
		public CommandManager() {
		}
		
		/// Execute a command
		public bool exec(string commandName) {

			if (m_commands.ContainsKey(commandName)) {
				VsAddInCommand cmd = m_commands[commandName] as VsAddInCommand;
				if (cmd!=null) {
					return cmd.Exec();
				}
			}
			// Returns false both for unknown commands and for non-command entries, so callers
			// cannot tell these from a failed execution.
			return false;
		
		}
		
		
		/// Query the status of a command
		public vsCommandStatus status(string commandName) {
			

			if (m_commands.ContainsKey(commandName)) {
				VsAddInCommand cmd = m_commands[commandName] as VsAddInCommand;
				if (cmd!=null) {
					// check the license
					ILicense license = cmd.license;
					// A command with no licence object is treated as licensed; only a failed check
					// hides it.
					if ((license!=null)&&!license.checkLicense()) {
						return vsCommandStatus.vsCommandStatusUnsupported;
					}
					return cmd.QueryStatus();
				}
			}
			// Unknown names and entries that are not VsAddInCommand report unsupported rather than
			// throwing.
			return vsCommandStatus.vsCommandStatusUnsupported;
		
		}
		
		
		/// Add a command to be managed
		public bool add(VsAddInCommand cmdToAdd) {
			// Commands are keyed by qualified name; a second command with the same name is
			// refused, not replaced.
			if (m_commands.ContainsKey(cmdToAdd.qualifiedName)) {
				return false;
			}
			m_commands.Add(cmdToAdd.qualifiedName,cmdToAdd);
			return true;
		}
		
		/// Remove a command from being managed
		public bool remove(VsAddInCommand cmdToRemove) {
			if (!m_commands.ContainsKey(cmdToRemove.qualifiedName)) {
				return false;
			}
			m_commands.Remove(cmdToRemove.qualifiedName);
			return true;			
		}
	
		/// check if the command by the name given exists.
		public bool hasCommand(string cmdName) {
			return m_commands.ContainsKey(cmdName);
		}
		
		
		/// get all commands that have registered with us
		public string[] allCommands {
			get {
				// SortedList keeps keys ordered, so the returned names are in sorted order.
				string[] retValue = new string[m_commands.Count];
				m_commands.Keys.CopyTo(retValue,0);
				return retValue;
			}
		}
	}
}
