/*
 * Handles the exit command, which ends the whole process with exit code 0.
 */
using System;

namespace Lormevex.Management.ConsoleManager {
	internal class ExitCommand : Command {
		public override string Name {
			get { return "exit"; }
		}

		public override string Description {
			get { return Messages.ExitCommandDescription; }
		}

		public override string FullDescription {
			get { return string.Empty; }
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);
			// Environment.Exit terminates the process immediately, so nothing after this call
			// runs.
			Environment.Exit(0);
		}
	}
}
