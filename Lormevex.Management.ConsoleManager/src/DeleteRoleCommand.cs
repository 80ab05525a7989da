/*
 * Handles the deleterole command. When only a role name is given, it deletes the whole role. When
 * a parent role is also given, it only removes the role's nesting inside that parent. It needs an
 * open domain and security permission, and lookups that fail print not-found messages.
 */
using System;
using System.Data.Common;

namespace Lormevex.Management.ConsoleManager {
	internal class DeleteRoleCommand : Command {
		public const string RoleNameParameter = "role";
		public const string RoleNameShortParameter = "r";
		public const string ParentRoleNameParameter = "parentrole";
		public const string ParentRoleNameShortParameter = "pr";

		public override string Name {
			get { return "deleterole"; }
		}

		public override string Description {
			get { return Messages.DeleteRoleCommandDescription; }
		}

		public override string FullDescription {
			get { return Messages.DeleteRoleCommandFullDescription; }
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);

			if (!context.ParameterValueIsNotEmpty(RoleNameParameter, RoleNameShortParameter)) {
				Console.WriteLine(Messages.DeleteRoleCommandNotAllParametersSpecifiedError);
				return;
			}

			var domain = context.CurrentDomain;
			// No current domain makes the command return silently.
			if (domain == null) {
				return;
			}

			if (!domain.CurrentUser.CanChangeSecurity) {
				Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
				return;
			}

			var roleName = context.GetParameterValue(RoleNameParameter, RoleNameShortParameter);

			try {
				// The role must exist in both modes; a missing role prints the not-found message
				// and stops.
				var role = domain.GetRole(roleName);
				if (role == null) {
					Console.WriteLine(Messages.CannotFindRoleError, roleName);
					return;
				}
				// The optional parent parameter picks the mode. With it, only the link to that
				// parent is removed and the role itself survives.
				if (context.ParameterValueIsNotEmpty(ParentRoleNameParameter, ParentRoleNameShortParameter)) {
					// Remove the nested role from the specified role.
					var parentRoleName = context.GetParameterValue(ParentRoleNameParameter,
					                                               ParentRoleNameShortParameter);
					var parentRole = domain.GetRole(parentRoleName);
					if (parentRole == null) {
						Console.WriteLine(Messages.CannotFindRoleError, parentRoleName);
						return;
					}

					// If the parent does not contain the role, nothing is removed, yet the
					// completion message still prints.
					if (parentRole.ContainsRole(role)) {
						parentRole.RemoveRole(role);
					}
				} else {
					// Remove the whole role.
					role.Delete();
				}
			} catch (DbException e) {
				// DbException from the lookups, the removal or the deletion is printed; other
				// exceptions propagate.
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			}

			Console.WriteLine(Messages.CommandCompletedMessage);
		}
	}
}
