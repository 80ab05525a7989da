using System.Windows;
using Lormevex.Core;
using Lormevex.Mananagement.Manager.ConnectionComponent;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents the action for reinstalling the LoBDb.NET metadata.
    /// </summary>
    internal class DatabaseExplorerReinstallMetadataAction : DatabaseExplorerNodeActionBase
    {
        /// <summary>
        /// Gets the current database domain.
        /// </summary>
        private Domain CurrentDomain
        {
            // Null when there is no node or its DataContext is not a Domain.
            get { return (Node == null) ? null : Node.DataContext as Domain; }
        }

        /// <summary>
        /// Gets the name of the node to which to apply the action.
        /// </summary>
        public override string TargetNodeName
        {
            get { return "Domain"; }
        }

        /// <summary>
        /// Gets the display name of the action.
        /// </summary>
        public override string DisplayName
        {
            get { return "Reinstall LoBDb.NET..."; }
        }

        /// <summary>
        /// Gets the order index of the execution of this action.
        /// </summary>
        public override double OrderIndex
        {
            // Index 999 places this destructive action after the others.
            get { return 999; }
        }

        /// <summary>
        /// Gets a value indicating whether the action can be executed.
        /// </summary>
        public override bool CanExecute
        {
            // Offered for any node whose DataContext is a Domain.
            get { return (CurrentDomain != null); }
        }

        /// <summary>
        /// Executes the current action.
        /// </summary>
        public override void Execute()
        {
            if (CurrentDomain == null)
                return;

            // The warning offers only OK, so it cannot cancel; cancelling is left to the
            // installation window.
            MessageBox.Show(@"Reinstalling the LoBDb.NET metadata results in losing all your data. Please make sure you have a valid backup.",
                "Caution!", MessageBoxButton.OK, MessageBoxImage.Warning);

            // getting the connection string for setting default values on the installation form
            var connStrBuilder = CurrentDomain.Configuration.GetConnectionStringBuilder();

            // creating the window
            var metadataWindow = new MetadataInstallationWindow()
            {
                DbName = CurrentDomain.DbName,
                Host = connStrBuilder.Host,
                PortNumber = (connStrBuilder.PortNumber == 0) ? (int?)null : connStrBuilder.PortNumber,
                DriverName = connStrBuilder.Driver,
                DriverType = CurrentDomain.DbProviderName,
                AppUserName = CurrentDomain.DbSchemaName
            };

            // inserting the current user name if it's an admin user
            if (CurrentDomain.CurrentUser.CanChangeSecurity)
                metadataWindow.AdminUserName = CurrentDomain.CurrentUser.Name;

            // The installation form is prefilled from the current connection; a port of 0 appears
            // as empty.
            var result = metadataWindow.ShowDialogWindow(IoC.Default.Get<IShell>().OwnerForDialogWindows);

            // disconnecting from the database since the metadata has been reinstalled
            if (result && Node != null && Node is DomainDatabaseExplorerNode)
                ((DomainDatabaseExplorerNode)Node).Disconnect();
        }
    }
}
