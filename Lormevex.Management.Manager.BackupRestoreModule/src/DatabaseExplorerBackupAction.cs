/*
 * Adds a Back Up entry to Domain nodes of the database explorer that opens BackupWindow modally
 * for the node's domain. The entry is available when the node's DataContext is a Domain, and
 * HasPermissions also requires the current user to be able to change both schema and security.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.BackupRestoreModule
{
	internal class DatabaseExplorerBackupAction : DatabaseExplorerNodeActionBase
	{
		public override string TargetNodeName { get { return "Domain"; } }

		public override string DisplayName { get { return "Back Up..."; } }

		public override string IconPath { get { return "pack://application:,,,/Lormevex.Management.Manager.BackupRestoreModule;component/Images/backup.png"; } }

		public override double OrderIndex { get { return 2; } }

		public override bool CanExecute { get { return CurrentDomain != null; } }

        private Domain CurrentDomain
		{
			get
			{
		        return Node == null || Node.DataContext == null ? null : Node.DataContext as Domain;
			}
		}

	    public override bool HasPermissions { get { return CurrentDomain != null && CurrentDomain.CurrentUserCanChangeSchema() && CurrentDomain.CurrentUserCanChangeSecurity(); } }

	    public override void Execute()
		{
			if (CurrentDomain == null) return;
			// Execute rechecks both conditions and returns without a message if either fails.
			if (!CurrentDomain.CurrentUserCanChangeSchema() || !CurrentDomain.CurrentUserCanChangeSecurity()) return;

			var dlg = new BackupWindow(CurrentDomain) {Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows};
			dlg.ShowDialog();
		}
	}
}
