namespace Lormevex.Management.ConsoleManager {
	/// <summary>
	/// Defines the commands that can be executed before the user
	/// has successfully logged in or when there is no connection
	/// with the database server established.
	/// </summary>
	internal class PreLoginCommandSet : CommandSet {
		/// <summary>
		/// Help and exit come from the base constructor; login, install and uninstall are added
		/// here.
		/// </summary>
		public PreLoginCommandSet() {
			PopulateCommandSet();
		}

		private void PopulateCommandSet() {
			RegisterCommand(new LoginCommand());
			RegisterCommand(new InstallCommand());
			RegisterCommand(new UninstallCommand());
		}
	}
}
