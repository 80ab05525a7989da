/*
 * Offers a "Drop all objects" command on explorer nodes whose data context is a Domain. The
 * getters read the node's domain each time and gate availability on it and on the user's schema
 * and security rights. Execute confirms with the user, runs the domain's DeleteAll through the
 * shared error handler, then refreshes the node.
 */
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.BackupRestoreModule
{
    internal class DatabaseExplorerDropAllAction : DatabaseExplorerNodeActionBase
    {
        private Domain CurrentDomain
        {
            get
            {
                // Yields null when no node is attached or the node is bound to something other
                // than a Domain, which disables the action.
                return Node == null ? null : Node.DataContext as Domain;
            }
        }

        public override string TargetNodeName
        {
            get
            {
                return "Domain";
            }
        }

        public override string DisplayName
        {
            get
            {
                return "Drop all objects";
            }
        }

        public override double OrderIndex
        {
            get
            {
                return 4;
            }
        }

        public override bool CanExecute
        {
            get
            {
                return CurrentDomain != null;
            }
        }

        public override bool HasPermissions
        {
            get
            {
                // Both rights are required; a missing domain counts as no permission.
                return CurrentDomain == null
                    ? false
                    : CurrentDomain.CurrentUserCanChangeSchema() && CurrentDomain.CurrentUserCanChangeSecurity();
            }
        }

        public override void Execute()
        {
            if (CurrentDomain == null || Node == null)
            {
                return;
            }
            if (!CurrentDomain.CurrentUserCanChangeSchema())
            {
                return;
            }

            // confirm removing
            if (
                MessageBox.Show(
                    "Drop all objects inside the current domain?", "Confirm dropping all objects",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)

                return;

            ErrorHandler.TryExecuteDbAction(
                () => CurrentDomain.DeleteAll(), CurrentDomain, ErrorTypes.DeleteItems);

            // Reloads the node so the tree shows the domain's contents after the drop attempt.
            Node.Refresh();
        }
    }
}
