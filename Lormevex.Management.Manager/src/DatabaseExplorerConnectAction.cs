/*
 * Connects an unconnected domain node by handing it to the explorer's connect command.
 */
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents the action for connecting to a domain; DatabaseExplorerVM does the work.
    /// </summary>
    internal class DatabaseExplorerConnectAction : DatabaseExplorerNodeActionBase
    {
        private DomainDatabaseExplorerNode DomainNode
        {
            get { return Node as DomainDatabaseExplorerNode; }
        }

        public override string TargetNodeName
        {
            get { return "Domain"; }
        }

        public override string DisplayName
        {
            get { return "Connect"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        public override bool CanExecute
        {
            // False for nodes that are not a DomainDatabaseExplorerNode and for domains already
            // connected, so Execute does nothing on a connected domain.
            get { return (DomainNode != null) && (!DomainNode.IsConnected); }
        }

        public override void Execute()
        {
            if (!CanExecute)
                return;

            // Execute(null) passes no parameter, so the node reaches the command only through this
            // selection, which must be set first.
            DatabaseExplorerVM.Default.SelectedNode = Node;
            DatabaseExplorerVM.Default.ConnectToSelectedDomainCommand.Execute(null);
        }
    }
}
