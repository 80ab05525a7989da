/*
 * Offers an explorer action on "UnitChildUnitList" nodes that detaches every child unit from the
 * unit in the node's data context. The action asks for confirmation first, then runs all removals
 * inside one ErrorHandler call against the unit's domain. Afterwards it reloads the node.
 */
using System;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    class DatabaseExplorerRemoveAllChildUnitsAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "UnitChildUnitList"; }
        }

        public override string DisplayName
        {
            get { return "Remove All Child Units"; }
        }

        public override double OrderIndex
        {
            get { return 2; }
        }

        private Unit CurrentUnit
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                    return null;

                return this.Node.DataContext as Unit;
            }
        }

        public override bool HasPermissions
        {
            get { return (CurrentUnit != null) && CurrentUnit.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            if ((CurrentUnit == null) || (Node == null))
                return;

            if (!CurrentUnit.Domain.CurrentUserCanChangeSecurity())
                return;

            // The name is read through ErrorHandler only so the confirmation text can show it.
            var unitName = ErrorHandler.TryExecuteDbAction(() => CurrentUnit.Name, CurrentUnit.Domain);
            // No is the default result, and any answer other than Yes cancels the action without
            // touching the database.
            if (MessageBox.Show(
                String.Format("Do you want to remove all child units from the unit '{0}'?", unitName),
                "Confirm removing all child units from the unit",
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;

            // All removals run inside one TryExecuteDbAction call, so a failure is handled once
            // for the whole loop.
            ErrorHandler.TryExecuteDbAction(
                () =>
                    {
                        foreach (var unit in CurrentUnit.ChildUnits)
                            CurrentUnit.RemoveUnit(unit);
                    },
                CurrentUnit.Domain);

            // The node is the child-unit list itself, so reloading it is what shows the now-empty
            // list.
            Node.Refresh();
        }
    }
}
