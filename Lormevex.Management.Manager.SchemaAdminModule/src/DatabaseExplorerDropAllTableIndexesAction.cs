/*
 * Offers a confirmed drop of all indexes of the table behind a TableIndexList node: the node's
 * DataContext is read as a Table, schema rights are checked, the user is asked, and then every
 * index is deleted inside one TryExecuteDbAction call before the node is refreshed.
 */
using System.Linq;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Attached to "TableIndexList" nodes, whose DataContext is the Table; drops every
    /// index after confirmation.
    /// </summary>
    internal class DatabaseExplorerDropAllTableIndexesAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "TableIndexList"; }
        }

        public override string DisplayName
        {
            get { return "Drop All Indexes"; }
        }

        public override double OrderIndex
        {
            get { return 2; }
        }

        private Table Current
        {
            get { return Node == null ? null : Node.DataContext as Table; }
        }

        public override bool HasPermissions
        {
            get { return Current != null && Current.Domain.CurrentUserCanChangeSchema(); }
        }

        public override void Execute()
        {
            // Taken once into a local, so the checks and the lambda below all use the same table
            // even if Node changes meanwhile.
            var current = Current;
            if (current == null || !current.Domain.CurrentUserCanChangeSchema())
                return;

            // No is the default button, so pressing Enter does not go on.
            if (MessageBox.Show("Do you want to drop all indexes of the table?", "Confirm dropping all indexes", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;

            // ToList copies the indexes first, so the loop walks a list that Delete cannot change;
            // a table with no indexes deletes nothing.
            ErrorHandler.TryExecuteDbAction(() => { foreach (var index in current.Indexes.ToList()) index.Delete(); }, current.Domain);
            // Runs whether or not the deletions went through, so the list is reloaded either way.
            Node.Refresh();
        }
    }
}
