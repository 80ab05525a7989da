using System;
using System.Linq;

namespace Lormevex.Management.ConsoleManager {
	/// <summary>
	/// Defines the help command. This command is one of the two
	/// that can be executed without the connection the management server:
	/// the exit command is the other one.
	/// </summary>
	internal class HelpCommand : Command {
		public const string CommandNameParameter = "command";
		public const string CommandNameShortParameter = "c";

		public override string Name {
			get { return "help"; }
		}

		public override string Description {
			get { return Messages.HelpCommandDescription; }
		}

		public override string FullDescription {
			get { return string.Empty; }
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);

			// Without a command name, list every command in the current set; with one, show only
			// that command's help.
			if (!context.ParameterValueIsNotEmpty(CommandNameParameter, CommandNameShortParameter)) {
				Console.WriteLine(Messages.HelpCommandHintMessage);
				Console.WriteLine();

				// We display all commands that are currently registered in the current command set.
				// This prevents from showing, for example, logged in commands before the user is logged in.
				foreach (var command in context.ManagementConsole.CurrentCommandSet.Commands.OrderBy(c => c.Name)) {
					// Names are upper-cased and left-aligned in a fifteen-character column for
					// display only.
					Console.WriteLine("{0,-15} {1}", command.Name.ToUpper(), command.Description);
				}
			} else {
				// Lower-cased because command names are matched exactly and all registered names
				// are lower-case.
				var commandName = context.GetParameterValue(CommandNameParameter, CommandNameShortParameter).ToLower();
				var command = context.ManagementConsole.CurrentCommandSet.Commands.FirstOrDefault(c => c.Name == commandName);

				if (command != null) {
					Console.WriteLine(command.Description);
					// Commands with an empty full description print only the short one.
					if (!string.IsNullOrEmpty(command.FullDescription)) {
						Console.WriteLine();
						Console.WriteLine(command.FullDescription);
					}
				} else {
					Console.WriteLine(Messages.NoCommandWithTheSpecifiedName);
				}
			}

			Console.WriteLine();
		}
	}
}
