/*
 * Removes all users from the Unit behind a unit-user list node once the user confirms a dialog
 * naming the unit, then refreshes that node. Each entry of unit.Users is passed to unit.RemoveUser
 * inside a single ErrorHandler call scoped to the unit's domain.
 */
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class DatabaseExplorerRemoveAllUnitUsersAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "UnitUserList"; }
        }

        public override string DisplayName
        {
            get { return "Remove All Unit Users"; }
        }

        /// <summary>
        /// Places this after the add-user command on the same node, whose index is 1.
        /// </summary>
        public override double OrderIndex
        {
            get { return 2; }
        }

        private Unit CurrentUnit
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return Node.DataContext as Unit;
            }
        }

        /// <summary>
        /// Permission is judged on the unit's domain, not on the individual users.
        /// </summary>
        public override bool HasPermissions
        {
            get { return CurrentUnit != null && CurrentUnit.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            var unit = CurrentUnit;
            if (unit == null || Node == null) return;
            if (!unit.Domain.CurrentUserCanChangeSecurity()) return;

            // Aborts on anything but Yes; the No default keeps an accidental Enter from clearing
            // the unit.
            if (MessageBox.Show(string.Format("Do you want to remove all users from the unit '{0}'?", ErrorHandler.TryExecuteDbAction(() => unit.Name, unit.Domain)), "Confirm removing all users from the unit", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;

            ErrorHandler.TryExecuteDbAction(() =>
                {
                    foreach (var item in unit.Users)
                    {
                        unit.RemoveUser(item);
                    }
                }, unit.Domain);
            Node.Refresh();
        }
    }
}
