using System;
using System.Collections.Generic;

namespace Lormevex.Management.ConsoleManager {
	/// <summary>
	/// Defines the base class for groups of commands that can be executed:
	/// before the user logs in, after the user logs in, etc.
	/// </summary>
	internal abstract class CommandSet {
		#region Fields

		/// <summary>
		/// Keyed by command name, so at most one command per name is held; lookups are
		/// case-sensitive with the default comparer.
		/// </summary>
		private readonly Dictionary<string, Command> _commands = new Dictionary<string, Command>();

		#endregion

		#region Constructor

		/// <summary>
		/// Every set starts with help and exit, so both stay available whichever set is current.
		/// </summary>
		protected CommandSet() {
			PopulateCommandSet();
		}

		#endregion

		#region Properties

		public IEnumerable<Command> Commands {
			get { return _commands.Values;  }
		}

		#endregion

		#region  Methods

		/// <summary>
		/// Returns the command with the specifid name from the
		/// commands that are registered in the current command collection.
		/// </summary>
		public Command GetCommandByName(string commandName) {
			if (commandName == null) {
				throw new ArgumentNullException("commandName");
			}

			// Returns null for an unknown name rather than throwing.
			return (_commands.ContainsKey(commandName) ? _commands[commandName] : null);
		}

		protected void RegisterCommand(Command command) {
			if (command == null) {
				throw new ArgumentNullException("command");
			}

			// A second command with an already registered name is ignored; the first one
			// registered wins.
			if (!_commands.ContainsKey(command.Name)) {
				_commands.Add(command.Name, command);
			}
		}

		protected void UnregisterCommand(Command command) {
			if (command == null) {
				throw new ArgumentNullException("command");
			}

			// Removing a name that is not registered does nothing.
			if (_commands.ContainsKey(command.Name)) {
				_commands.Remove(command.Name);
			}
		}

		private void PopulateCommandSet() {
			RegisterCommand(new HelpCommand());
			RegisterCommand(new ExitCommand());
		}

		#endregion
	}
}
