using System.Data.Common;
using Lormevex.Mananagement.Manager.ConnectionComponent;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents the action for editing the database connection.
    /// </summary>
    internal class DatabaseExplorerEditConnectionAction : DatabaseExplorerNodeActionBase
    {
        /// <summary>
        /// Gets the current domain node.
        /// </summary>
        private DomainDatabaseExplorerNode DomainNode
        {
            get { return Node as DomainDatabaseExplorerNode; }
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
            get { return "Edit Connection..."; }
        }

        /// <summary>
        /// Gets the order index of the execution of this action.
        /// </summary>
        public override double OrderIndex
        {
            // Index 3 lists this before Change Current User Password at 5.
            get { return 3; }
        }

        /// <summary>
        /// Gets a value indicating whether the action can be executed.
        /// </summary>
        public override bool CanExecute
        {
            // Editing is offered only while disconnected, so the live configuration is never
            // replaced.
            get { return (DomainNode != null) && (!DomainNode.IsConnected); }
        }

        /// <summary>
        /// Executes the current action.
        /// </summary>
        public override void Execute()
        {
            if (DomainNode == null)
                return;

            // Repeating the check guards against a call made while connected despite CanExecute.
            if (DomainNode.IsConnected)
                return;

            var connectionWindow = new ConnectionWindow()
            {
                ConnectionAlias = DomainNode.ConnectionAlias,
                DomainConfiguration = DomainNode.DomainConfig
            };

            // Nothing changes unless the dialog returns true.
            if (connectionWindow.ShowDialogWindow(MainWindow.Default))
            {
                // updating the domain info in the domain list
                IoC.Default.Get<IDomainListOptions>().UpdateDomain(DomainNode.Id,
                    connectionWindow.ConnectionAlias, connectionWindow.DomainConfiguration);
                
                // The node is updated after the saved list, so both hold the same alias and
                // configuration.
                DomainNode.ConnectionAlias = connectionWindow.ConnectionAlias;
                DomainNode.DomainConfig = connectionWindow.DomainConfiguration;

                // Refreshing shows the new alias before the connection attempt, which may fail.
                DomainNode.Refresh();
                
                // trying to connect to the specified database
                try
                {
                    // Argument and database errors from a bad connection string or server are
                    // shown in a message window; the edited settings stay saved either way.
                    DomainNode.Connect();
                }
                catch (System.ArgumentException arEx)
                {
                    new MessageWindow(arEx.Message, "Connection Error", DomainNode.DomainConfig.DbConnectionString, false)
                    {
                        Owner = MainWindow.Default
                    }.ShowDialog();
                }
                catch (DbException dbEx)
                {
                    new MessageWindow(dbEx.Message, "Connection Error", DomainNode.DomainConfig.DbConnectionString, false)
                    {
                        Owner = MainWindow.Default
                    }.ShowDialog();
                }
            }
        }
    }
}
