/*
 * Handles the deleteunit command. With only a unit name it deletes the unit. With a parent unit
 * name it detaches the unit from that parent and leaves the unit in place. The parameter, domain
 * and security-permission checks run first, and an unknown unit or parent name prints a not-found
 * message and stops.
 */
using System;
using System.Data.Common;
using System.Linq;

namespace Lormevex.Management.ConsoleManager {
	internal class DeleteUnitCommand : Command {
		public const string UnitNameParameter = "unit";
		public const string UnitNameShortParameter = "u";
		public const string ParentUnitNameParameter = "parentunit";
		public const string ParentUnitNameShortParameter = "pu";

		public override string Name {
			get { return "deleteunit"; }
		}

		public override string Description {
			get { return Messages.DeleteUnitCommandDescription; }
		}

		public override string FullDescription {
			get { return Messages.DeleteUnitCommandFullDescription; }
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);

			if (!context.ParameterValueIsNotEmpty(UnitNameParameter, UnitNameShortParameter)) {
				Console.WriteLine(Messages.DeleteUnitCommandNotAllParametersSpecifiedError);
				return;
			}

			var domain = context.CurrentDomain;
			// A null domain ends the command without output.
			if (domain == null) {
				return;
			}

			if (!domain.CurrentUser.CanChangeSecurity) {
				Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
				return;
			}

			var unitName = context.GetParameterValue(UnitNameParameter, UnitNameShortParameter);

			try {
				var unit = domain.GetUnit(unitName);
				if (unit == null) {
					Console.WriteLine(Messages.CannotFindUnitError, unitName);
					return;
				}
				// The presence of a non-empty parent name decides between detaching the unit and
				// deleting it outright.
				if (context.ParameterValueIsNotEmpty(ParentUnitNameParameter, ParentUnitNameShortParameter)) {
					var parentUnitName = context.GetParameterValue(ParentUnitNameParameter, ParentUnitNameShortParameter);
					var parentUnit = domain.GetUnit(parentUnitName);
					if (parentUnit == null) {
						Console.WriteLine(Messages.CannotFindUnitError, parentUnitName);
						return;
					}

					// The parent's ChildUnits are matched by Id, so RemoveUnit is called only for
					// a real child. For a non-child nothing changes, but completion is still
					// reported.
					if (parentUnit.ChildUnits.Any(u => u.Id == unit.Id)) {
						parentUnit.RemoveUnit(unit);
					}
				} else {
					unit.Delete();
				}
			} catch (DbException e) {
				// Only DbException is caught and printed; other exceptions escape.
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			}

			Console.WriteLine(Messages.CommandCompletedMessage);
		}
	}
}
