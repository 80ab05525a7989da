/*
 * Handles the addroleinrole command, which nests one existing role inside another. Both names are
 * required, and the user needs security permission. Each role is looked up by name. The child is
 * added only if the parent does not already contain it. Database errors are printed rather than
 * thrown.
 */
using System;
using System.Data.Common;

namespace Lormevex.Management.ConsoleManager {
	internal class AddRoleInRoleCommand : Command {
		public const string RoleNameParameter = "role";
		public const string RoleNameShortParameter = "r";
		public const string ParentRoleNameParameter = "parentrole";
		public const string ParentRoleNameShortParameter = "pr";

		public override string Name {
			get { return "addroleinrole"; }
		}

		public override string Description {
			get { return Messages.AddRoleInRoleCommandDescription; }
		}

		public override string FullDescription {
			get { return Messages.AddRoleInRoleCommandFullDescription; }
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);

			if (!context.ParameterValueIsNotEmpty(RoleNameParameter, RoleNameShortParameter)
				|| !context.ParameterValueIsNotEmpty(ParentRoleNameParameter, ParentRoleNameShortParameter)) {
				Console.WriteLine(Messages.AddRoleInRoleCommandNotAllParametersSpecifiedError);
				return;
			}

			var domain = context.CurrentDomain;
			// A null domain ends the command without printing anything.
			if (domain == null) {
				return;
			}

			if (!domain.CurrentUser.CanChangeSecurity) {
				Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
				return;
			}

			var roleName = context.GetParameterValue(RoleNameParameter, RoleNameShortParameter);
			var parentRoleName = context.GetParameterValue(ParentRoleNameParameter, ParentRoleNameShortParameter);

			try {
				// Neither role is created here: a missing role prints the not-found message with
				// its name and stops before any change.
				var role = domain.GetRole(roleName);
				if (role == null) {
					Console.WriteLine(Messages.CannotFindRoleError, roleName);
					return;
				}

				var parentRole = domain.GetRole(parentRoleName);
				if (parentRole == null) {
					Console.WriteLine(Messages.CannotFindRoleError, parentRoleName);
					return;
				}

				// The containment check keeps the call idempotent. If the role is already nested,
				// nothing changes, but the completion message still prints.
				if (!parentRole.ContainsRole(role)) {
					parentRole.AddRole(role);
				}
			} catch (DbException e) {
				// Only DbException is caught here; any other exception propagates to the caller.
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			}

			Console.WriteLine(Messages.CommandCompletedMessage);
		}
	}
}
