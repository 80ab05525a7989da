/*
 * Adds a "Restore..." action to database explorer nodes named Domain, working on the Domain held
 * in the node's data context. CanExecute needs only that Domain, while HasPermissions and Execute
 * also need the current user to hold both the schema-change and the security-change rights.
 * Execute opens a modal restore window for the Domain and refreshes the node once that window
 * closes.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.BackupRestoreModule
{
    internal class DatabaseExplorerRestoreAction : DatabaseExplorerNodeActionBase
    {

        public override string TargetNodeName
        {
            get { return "Domain"; }
        }

        public override string DisplayName
        {
            get { return "Restore..."; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.BackupRestoreModule;component/Images/restore.png"; }
        }

        public override double OrderIndex
        {
            get { return 3; }
        }

        public override bool CanExecute
        {
            get { return CurrentDomain != null; }
        }

        /// <summary>
        /// Null when there is no node, no data context, or a data context that is not a Domain;
        /// every other member treats null as having nothing to restore.
        /// </summary>
        private Domain CurrentDomain
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                    return null;
                
                return Node.DataContext as Domain;
            }
        }

        public override bool HasPermissions
        {
            get { 
                return (CurrentDomain != null) &&
                    CurrentDomain.CurrentUserCanChangeSchema() &&
                    CurrentDomain.CurrentUserCanChangeSecurity();
            }
        }

        public override void Execute()
        {
            // Repeats the HasPermissions checks, so a direct call without a Domain or without both
            // rights does nothing.
            if (CurrentDomain == null)
                return;

            if (!(CurrentDomain.CurrentUserCanChangeSchema() && CurrentDomain.CurrentUserCanChangeSecurity()))
                return;

            var restoreWindow = new RestoreWindow(CurrentDomain) {Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows};
            // ShowDialog blocks until the window closes, and the node is then refreshed whether or
            // not the restore succeeded.
            restoreWindow.ShowDialog();

            if (Node == null) 
                return;

            Node.Refresh();
        }

    }
}
