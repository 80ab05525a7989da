/*
 * Handles the addunitinunit command, which places one existing unit under another. It requires
 * both names, an open domain and security permission. The link is added through the parent unit,
 * and only when the child does not already list that parent. Database errors are printed rather
 * than thrown.
 */
using System;
using System.Data.Common;
using System.Linq;

namespace Lormevex.Management.ConsoleManager {
	internal class AddUnitInUnitCommand : Command {
		public const string UnitNameParameter = "unit";
		public const string UnitNameShortParameter = "u";
		public const string ParentUnitNameParameter = "parentunit";
		public const string ParentUnitNameShortParameter = "pu";

		public override string Name {
			get { return "addunitinunit"; }
		}

		public override string Description {
			get { return Messages.AddUnitInUnitCommandDescription; }
		}

		public override string FullDescription {
			get { return Messages.AddUnitInUnitCommandFullDescription; }
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);

			if (!context.ParameterValueIsNotEmpty(UnitNameParameter, UnitNameShortParameter)
				|| !context.ParameterValueIsNotEmpty(ParentUnitNameParameter, ParentUnitNameShortParameter)) {
				Console.WriteLine(Messages.AddUnitInUnitCommandNotAllParametersSpecifiedError);
				return;
			}

			var domain = context.CurrentDomain;
			// A missing domain ends the command without output.
			if (domain == null) {
				return;
			}

			if (!domain.CurrentUser.CanChangeSecurity) {
				Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
				return;
			}

			var unitName = context.GetParameterValue(UnitNameParameter, UnitNameShortParameter);
			var parentUnitName = context.GetParameterValue(ParentUnitNameParameter, ParentUnitNameShortParameter);

			try {
				// Units are never created here: an unknown child or parent name prints the
				// not-found message with that name and stops.
				var unit = domain.GetUnit(unitName);
				if (unit == null) {
					Console.WriteLine(Messages.CannotFindUnitError, unitName);
					return;
				}

				var parentUnit = domain.GetUnit(parentUnitName);
				if (parentUnit == null) {
					Console.WriteLine(Messages.CannotFindUnitError, parentUnitName);
					return;
				}

				// Duplicates are detected by comparing unit Ids in the child's Parents collection.
				// For example, if the child already lists the parent, AddUnit is skipped, yet the
				// command still reports completion.
				if (!unit.Parents.Any(p => p.Id == parentUnit.Id)) {
					parentUnit.AddUnit(unit);
				}
			} catch (DbException e) {
				// Only DbException is handled; other exceptions escape to the caller.
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			}

			Console.WriteLine(Messages.CommandCompletedMessage);
		}
	}
}
