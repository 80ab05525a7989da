/*
 * Reconnects a domain node under credentials typed again: a live connection is closed first, the
 * node is flagged to ask for credentials, and the explorer's connect command runs on it as the
 * selected node.
 */
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents the action for connecting to a domain as another user: the user credentials are
    /// asked even when the connection stores them.
    /// </summary>
    internal class DatabaseExplorerConnectAsAction : DatabaseExplorerNodeActionBase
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
            get { return "Connect As..."; }
        }

        public override double OrderIndex
        {
            get { return 1.5; }
        }

        public override bool CanExecute
        {
            // Unlike Connect, a connected domain also qualifies, because Execute disconnects it
            // first.
            get { return (DomainNode != null); }
        }

        public override void Execute()
        {
            if (DomainNode == null)
                return;

            var explorer = DatabaseExplorerVM.Default;
            explorer.SelectedNode = Node;

            if (DomainNode.IsConnected)
                explorer.DisconnectFromSelectedDomainCommand.Execute(null);

            // Set after the disconnect and before the connect, so that the very next connection
            // attempt asks.
            DomainNode.AskForUserCredentialsNextTime = true;
            explorer.ConnectToSelectedDomainCommand.Execute(null);
        }
    }
}
