using System;

namespace Lormevex.Management.ConsoleManager {
	/// <summary>
	/// The base class for all the console commands.
	/// </summary>
	internal abstract class Command {

		#region Properties

		/// <summary>
		/// Gers the command name.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Gets the command short description that will be shown
		/// when user lists all commands or when user requests
		/// the command help message and doesn't specifies detailed command description.
		/// </summary>
		public abstract string Description { get; }

		/// <summary>
		/// Gets the command detailed description that will be shown
		/// when the user requests the command help message.
		/// </summary>
		public abstract string FullDescription { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="context">The command execution context.</param>
		public virtual void Execute(CommandExecutionContext context) {
			// Overrides call this first so a null context fails before any work; AddRoleCommand
			// skips it.
			if (context == null) {
				throw new ArgumentNullException("context");
			}
		}

		#endregion

	}
}
