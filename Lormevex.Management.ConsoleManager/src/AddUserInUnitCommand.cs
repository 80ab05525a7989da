/*
 * Handles the adduserinunit command, which adds an existing user to an existing unit. After the
 * parameter, domain and security-permission checks, it looks up the user and then the unit. It
 * adds the user only when no user with the same name is already in the unit's Users.
 */
using System;
using System.Data.Common;
using System.Linq;

namespace Lormevex.Management.ConsoleManager {
	internal class AddUserInUnitCommand : Command {
		public const string UnitNameParameter = "unit";
		public const string UserNameParameter = "user";


		public override string Name {
			get { return "adduserinunit"; }
		}

		public override string Description {
			get { return Messages.AddUserInUnitCommandDescription; }
		}

		public override string FullDescription {
			get { return Messages.AddUserInUnitCommandFullDescription; }
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);

			if (!context.ParameterValueIsNotEmpty(UserNameParameter, "")
				|| !context.ParameterValueIsNotEmpty(UnitNameParameter, "")) {
				Console.WriteLine(Messages.AddUserInUnitCommandNotAllParametersSpecifiedError);
				return;
			}

			var domain = context.CurrentDomain;
			// A null domain ends the command silently.
			if (domain == null) {
				return;
			}

			if (!domain.CurrentUser.CanChangeSecurity) {
				Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
				return;
			}

			var userName = context.GetParameterValue(UserNameParameter, "");
			var unitName = context.GetParameterValue(UnitNameParameter, "");

			try {
				// A missing user or unit prints the not-found message with the given name, and the
				// command stops without changes.
				var user = domain.GetUser(userName);
				if (user == null) {
					Console.WriteLine(Messages.CannotFindUserError, userName);
					return;
				}

				var unit = domain.GetUnit(unitName);
				if (unit == null) {
					Console.WriteLine(Messages.CannotFindUnitError, unitName);
					return;
				}

				// Membership is matched by user Name, not by object or Id. A user whose name
				// already appears in the unit is not added again.
				if (!unit.Users.Any(u => u.Name == user.Name)) {
					unit.AddUser(user);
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
