/*
 * Registers the commands that become available after login. The base CommandSet constructor runs
 * first and registers help and exit through its own private method. Then this constructor adds the
 * management commands. Duplicate names are skipped by RegisterCommand.
 */
namespace Lormevex.Management.ConsoleManager {
	/// <summary>
	/// Defines the commands that can be executed after the user
	/// has successfully logged in.
	/// </summary>
	internal class LoggedInCommandSet : CommandSet {
		public LoggedInCommandSet() {
			PopulateCommandSet();
		}

		/// <summary>
		/// Registration order does not affect help output, which sorts by name. Each command is
		/// keyed by its Name, so two commands sharing a name would keep only the first.
		/// </summary>
		private void PopulateCommandSet() {
			RegisterCommand(new AddRoleCommand());
			RegisterCommand(new AddRoleInRoleCommand());
			RegisterCommand(new AddUnitCommand());
			RegisterCommand(new AddUserCommand());
			RegisterCommand(new AddUserInRoleCommand());
			RegisterCommand(new AddUserInUnitCommand());
			RegisterCommand(new DeleteRoleCommand());
			RegisterCommand(new DeleteUnitCommand());
			RegisterCommand(new DeleteUserCommand());
			RegisterCommand(new GrantCommand());
			RegisterCommand(new ListPermissionsCommand());
			RegisterCommand(new ListRolesCommand());
			RegisterCommand(new ListTablesCommand());
			RegisterCommand(new ListUnitsCommand());
			RegisterCommand(new ListUsersCommand());
			RegisterCommand(new LogoutCommand());
			RegisterCommand(new RevokeCommand());
			RegisterCommand(new ListRolePrincipalsCommand());
			RegisterCommand(new ListUnitUsersCommand());
			RegisterCommand(new AddUnitInUnitCommand());
			RegisterCommand(new ListUnitChildrenCommand());
			RegisterCommand(new BackupCommand());
			RegisterCommand(new RestoreCommand());
		}
	}
}
