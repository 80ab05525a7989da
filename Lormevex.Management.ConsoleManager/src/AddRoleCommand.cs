/*
 * Handles the addrole command. It checks for a role name, an open domain and the current user's
 * security permission. It then gets the role or creates it, and can set its display name. Errors
 * come back as printed messages rather than thrown exceptions.
 */
using System;
using System.Data.Common;

namespace Lormevex.Management.ConsoleManager {
	internal class AddRoleCommand : Command {
		public const string RoleNameParameter = "name";
		public const string RoleNameShortParameter = "n";
		public const string RoleDisplayNameParameter = "displayname";
		public const string RoleDisplayNameShortParameter = "dn";

		public override string Name {
			get { return "addrole"; }
		}

		public override string Description {
			get { return Messages.AddRoleCommandDescription; }
		}

		public override string FullDescription {
			get { return Messages.AddRoleCommandFullDescription; }
		}

		public override void Execute(CommandExecutionContext context) {
			if (!context.ParameterValueIsNotEmpty(RoleNameParameter, RoleNameShortParameter)) {
				Console.WriteLine(Messages.AddRoleCommandNotAllParametersSpecifiedError);
				return;
			}

			var domain = context.CurrentDomain;
			// With no current domain the command ends silently, with no message.
			if (domain == null) {
				return;
			}

			if (!domain.CurrentUser.CanChangeSecurity) {
				Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
				return;
			}

			var roleName = context.GetParameterValue(RoleNameParameter, RoleNameShortParameter);

			// Any existing role with this name is reused rather than created again, so a repeat
			// run only changes the display name.
			try {
				// Create a new role and set its description.
				var role = domain.GetRole(roleName) ?? domain.AddRole(roleName);

				// If the role diaplay name parameter value has been
				// specified, then set it to the created role.
				if (context.ParameterValueIsNotEmpty(RoleDisplayNameParameter,
					RoleDisplayNameShortParameter)) {
					role.DisplayName = context.GetParameterValue(RoleDisplayNameParameter,
						RoleDisplayNameShortParameter);
				}
			} catch (ArgumentException e) {
				// ArgumentException and DbException print their message and a blank line, and the
				// completion message is skipped.
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			} catch (DbException e) {
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			}

			Console.WriteLine(Messages.CommandCompletedMessage);
		}
	}
}
