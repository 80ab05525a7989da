/*
 * Handles the adduserinrole command, which adds an existing user to an existing role. It needs
 * both names, an open domain and security permission. The user is looked up first, then the role,
 * and each missing one prints a not-found message. Membership is added only when the role does not
 * already contain the user.
 */
using System;
using System.Data.Common;

namespace Lormevex.Management.ConsoleManager {
	internal class AddUserInRoleCommand : Command {
		public const string UserNameParameter = "user";
		public const string UserNameShortParameter = "u";
		public const string RoleNameParameter = "role";
		public const string RoleNameShortParameter = "r";

		public override string Name {
			get { return "adduserinrole"; }
		}

		public override string Description {
			get { return Messages.AddUserInRoleCommandDescription; }
		}

		public override string FullDescription {
			get { return Messages.AddUserInRoleCommandFullDescription; }
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);

			if (!context.ParameterValueIsNotEmpty(UserNameParameter, UserNameShortParameter)
				|| !context.ParameterValueIsNotEmpty(RoleNameParameter, RoleNameShortParameter)) {
				Console.WriteLine(Messages.AddUserInRoleCommandNotAllParametersSpecifiedError);
				return;
			}

			var domain = context.CurrentDomain;
			// No domain means the command returns without printing anything.
			if (domain == null) {
				return;
			}

			if (!domain.CurrentUser.CanChangeSecurity) {
				Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
				return;
			}

			var userName = context.GetParameterValue(UserNameParameter, UserNameShortParameter);
			var roleName = context.GetParameterValue(RoleNameParameter, RoleNameShortParameter);

			try {
				// Nothing is created: the user must already exist, and the role lookup only runs
				// once the user is found.
				var user = domain.GetUser(userName);
				if (user == null) {
					Console.WriteLine(Messages.CannotFindUserError, userName);
					return;
				}

				var role = domain.GetRole(roleName);
				if (role == null) {
					Console.WriteLine(Messages.CannotFindRoleError, roleName);
					return;
				}

				// The ContainsUser check makes repeats harmless. A user already in the role is
				// left as is, and completion is still reported.
				if (!role.ContainsUser(user)) {
					role.AddUser(user);
				}
			} catch (DbException e) {
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			}

			Console.WriteLine(Messages.CommandCompletedMessage);
		}
	}
}
