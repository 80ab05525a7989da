/*
 * Deletes every unit of the Domain held by a unit-list node after a Yes/No confirmation, then
 * refreshes that node. The dialog defaults to No, so only an explicit Yes continues; the deletion
 * itself is one call to domain.DeleteAllUnits wrapped by ErrorHandler.
 */
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class DatabaseExplorerDropAllUnitsAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "UnitList"; }
        }

        public override string DisplayName
        {
            get { return "Drop All Units"; }
        }

        /// <summary>
        /// Larger than the 1 used by the create command on the same node.
        /// </summary>
        public override double OrderIndex
        {
            get { return 2; }
        }

        private Domain CurrentDomain
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return Node.DataContext as Domain;
            }
        }

        public override bool HasPermissions
        {
            get { return CurrentDomain != null && CurrentDomain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            var domain = CurrentDomain;
            if (domain == null || Node == null) return;
            if (!domain.CurrentUserCanChangeSecurity()) return;
            
            // Any result other than Yes, including closing the box, aborts.
            if (MessageBox.Show("Do you want to drop all units inside the current domain?", "Confirm dropping all units", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;

            ErrorHandler.TryExecuteDbAction(() => domain.DeleteAllUnits(), domain);
            Node.Refresh();
        }
    }
}
