/*
 * Drops a single unit from its node and is also bound to the Delete key. Execute first confirms
 * the unit still exists, then asks for confirmation using the unit's name, and deletes it. It then
 * refreshes the parent list rather than the unit's own node, since that node stands for the
 * removed unit.
 */
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class DatabaseExplorerDropUnitAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "Unit"; }
        }

        public override string DisplayName
        {
            get { return "Drop Unit"; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/drop_unit.png"; }
        }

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

        public override bool HasPermissions
        {
            get { return CurrentUnit != null && CurrentUnit.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            var unit = CurrentUnit;
            if (unit == null || Node == null) return;
            if (!unit.Domain.CurrentUserCanChangeSecurity()) return;

            // If the unit is gone already, for example dropped from another node, only the parent
            // list is refreshed so the stale entry disappears, and no dialog is shown.
            if (!ErrorHandler.TryExecuteDbAction(() => unit.Exists(), unit.Domain))
            {
                if (Node.ParentNode != null) Node.ParentNode.Refresh();
                return;
            }

            if (MessageBox.Show(string.Format("Do you want to drop the unit '{0}'?", ErrorHandler.TryExecuteDbAction(() => unit.Name, unit.Domain)), "Confirm dropping the unit", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;

            ErrorHandler.TryExecuteDbAction(() => unit.Delete(), unit.Domain);
            // ParentNode can be null, hence the guard before refreshing it.
            if (Node.ParentNode != null) Node.ParentNode.Refresh();
        }

        /// <summary>
        /// Returns true only for Key.Delete, mapping that key to this action.
        /// </summary>
        public override bool IsTriggeredByKeys(Key key)
        {
            return key == Key.Delete;
        }
    }
}
