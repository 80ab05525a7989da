using Lormevex.Core;
using Lormevex.Mananagement.Manager.ConnectionComponent;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents the action for changing the current user's password.
    /// </summary>
    internal class DatabaseExplorerChangeCurrentUserPasswordAction : DatabaseExplorerNodeActionBase
    {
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
            get { return "Change Current User Password..."; }
        }

        /// <summary>
        /// Gets the order index of the execution of this action.
        /// </summary>
        public override double OrderIndex
        {
            // Actions on a node are ordered by this index, so 5 places this one after Edit
            // Connection at 3.
            get { return 5; }
        }

        /// <summary>
        /// Gets the current database domain.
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

        /// <summary>
        /// Gets a value indicating whether the action can be executed.
        /// </summary>
        public override bool CanExecute
        {
            // Execute also needs a domain node, so the action may be offered but then do nothing.
            get { return (CurrentDomain != null); }
        }

        /// <summary>
        /// Executes the current action.
        /// </summary>
        public override void Execute()
        {
            var domainExplorerNode = Node as DomainDatabaseExplorerNode;

            // A domain node is required because the reconnect steps use node members.
            if (CurrentDomain == null || domainExplorerNode == null)
                return;

            var changePasswordWindow = new ChangeCurrentUserPasswordWindow(CurrentDomain)
            {
                Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows
            };

            // The old session was opened with the old password, so the node disconnects and
            // reconnects with the new one.
            if (changePasswordWindow.ShowDialog() == true)
            {
                // disconnecting from the database
                domainExplorerNode.Disconnect();

                // changing the password in the database connection string if it's used
                if (domainExplorerNode.ConnectionUsesDefaultCredentials)
                {
                    // Only connections that store their own credentials are rewritten; the
                    // provider and schema are copied from the current configuration.
                    var newConnectionStringBuilder = domainExplorerNode.DomainConfig.GetConnectionStringBuilder();
                    newConnectionStringBuilder.UserPassword = changePasswordWindow.NewUserPassword;

                    var newDomainConfig = new DomainConfiguration()
                    {
                        DbConnectionString = newConnectionStringBuilder.Build(),
                        DbProviderName = domainExplorerNode.DomainConfig.DbProviderName,
                        DbSchemaName = domainExplorerNode.DomainConfig.DbSchemaName
                    };

                    // The saved domain list is updated under the same id and alias, so the new
                    // password persists across runs.
                    IoC.Default.Get<IDomainListOptions>().UpdateDomain(domainExplorerNode.Id,
                        domainExplorerNode.ConnectionAlias, newDomainConfig);

                    // The node takes the new configuration before Connect so that Connect uses it.
                    domainExplorerNode.DomainConfig = newDomainConfig;
                }

                // asking for the user credentials next time only if they are not stored in the connection string
                domainExplorerNode.AskForUserCredentialsNextTime = !domainExplorerNode.ConnectionUsesDefaultCredentials;

                // Connecting again after the change loads the tree with the new credentials.
                domainExplorerNode.Connect();
            }
        }
    }
}
