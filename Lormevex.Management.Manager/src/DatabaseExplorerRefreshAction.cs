using System.Windows.Input;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents the action for refreshing a node (F5); DatabaseExplorerVM does the work.
    /// Its empty TargetNodeName offers it on every node.
    /// </summary>
    internal class DatabaseExplorerRefreshAction : DatabaseExplorerNodeActionBase
    {
        public override string DisplayName
        {
            get { return "Refresh"; }
        }

        public override double OrderIndex
        {
            get { return 900; }
        }

        public override bool IsTriggeredByKeys(Key key)
        {
            return (key == Key.F5);
        }

        public override void Execute()
        {
            DatabaseExplorerVM.Default.SelectedNode = Node;
            DatabaseExplorerVM.Default.RefreshSelectedNodeCommand.Execute(null);
        }
    }
}
