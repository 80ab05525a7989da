/*
 * Offers a confirmed drop of every table of the domain behind a TableList node; unlike the table
 * actions, the node's DataContext is the Domain itself, which is both the object checked for
 * rights and the one passed to the error handler.
 */
using System.Linq;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Attached to "TableList" nodes, whose DataContext is the Domain; drops every table
    /// after confirmation.
    /// </summary>
    internal class DatabaseExplorerDropAllTablesAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "TableList"; }
        }

        public override string DisplayName
        {
            get { return "Drop All Tables"; }
        }

        public override double OrderIndex
        {
            get { return 2; }
        }

        private Domain Current
        {
            // Null when no node is attached or the node holds something other than a Domain, which
            // also makes HasPermissions false.
            get { return Node == null ? null : Node.DataContext as Domain; }
        }

        public override bool HasPermissions
        {
            get { return Current != null && Current.CurrentUserCanChangeSchema(); }
        }

        public override void Execute()
        {
            var current = Current;
            if (current == null || !current.CurrentUserCanChangeSchema())
                return;

            // No is the default button, so pressing Enter does not go on.
            if (MessageBox.Show("Do you want to drop all tables inside the current domain?", "Confirm dropping all tables", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;

            // A single DeleteAllTables call does the work, and the refresh below follows even if
            // it fails.
            ErrorHandler.TryExecuteDbAction(() => current.DeleteAllTables(), current);
            Node.Refresh();
        }
    }
}
