/*
 * Handles the addunit command. It checks for a unit name, an open domain and security permission.
 * It then fetches the unit with that name or adds a new one, and sets its display name when one is
 * given. Argument and database errors print their message and stop the command before the
 * completion message.
 */
using System;
using System.Data.Common;

namespace Lormevex.Management.ConsoleManager {
	internal class AddUnitCommand : Command {
		public const string UnitNameParameter = "name";
		public const string UnitNameShortParameter = "n";
		public const string UnitDisplayNameParameter = "displayname";
		public const string UnitDisplayNameShortParameter = "dn";

		public override string Name {
			get { return "addunit"; }
		}

		public override string Description {
			get { return Messages.AddUnitCommandDescription; }
		}

		public override string FullDescription {
			get { return Messages.AddUnitCommandFullDescription; }
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);

			if (!context.ParameterValueIsNotEmpty(UnitNameParameter, UnitNameShortParameter)) {
				Console.WriteLine(Messages.AddUnitCommandNotAllParametersSpecifiedError);
				return;
			}

			var domain = context.CurrentDomain;
			// A null domain returns quietly, with no message.
			if (domain == null) {
				return;
			}

			if (!domain.CurrentUser.CanChangeSecurity) {
				Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
				return;
			}

			var unitName = context.GetParameterValue(UnitNameParameter, UnitNameShortParameter);

			// Because an existing unit with the same name is reused, running addunit again for a
			// known unit only updates its display name.
			try {
				// Create a new unit and set its description.
				var unit = domain.GetUnit(unitName) ?? domain.AddUnit(unitName);

				// If the unit display name parameter value has been
				// specified, then set it to the created unit.
				if (context.ParameterValueIsNotEmpty(UnitDisplayNameParameter,
					UnitDisplayNameShortParameter)) {
					// The display name is only assigned when its parameter has a non-empty value,
					// so omitting it keeps the unit's current display name.
					unit.DisplayName = context.GetParameterValue(UnitDisplayNameParameter,
					                                             UnitDisplayNameShortParameter);
				}
			} catch (ArgumentException e) {
				// The ArgumentException and DbException handlers print the same message and blank
				// line, and both return before the completion message.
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
