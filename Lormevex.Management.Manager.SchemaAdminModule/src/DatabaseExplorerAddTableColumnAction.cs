/*
 * Offers "Create Column..." on table column list nodes to users who may change the schema, and
 * opens NewColumnWindow for the node's Table. Execute checks the table and the permission again,
 * confirms the table through ErrorHandler, and shows the dialog modally over the shell's owner
 * window.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Attached to "TableColumnList" nodes, whose DataContext is the Table; opens NewColumnWindow.
    /// </summary>
    internal class DatabaseExplorerAddTableColumnAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "TableColumnList"; }
        }

        public override string DisplayName
        {
            get { return "Create Column..."; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        private Table CurrentTable
        {
            // This is null before Initialize attaches a node, and also when the node's DataContext
            // is not a Table.
            get { return Node == null ? null : Node.DataContext as Table; }
        }

        public override bool HasPermissions
        {
            get { return CurrentTable != null && CurrentTable.Domain.CurrentUserCanChangeSchema(); }
        }

        public override void Execute()
        {
            var table = CurrentTable;
            if (table == null || !table.Domain.CurrentUserCanChangeSchema())
                return;

            // If TryExecuteDbAction returns false, the dialog never opens.
            if (!ErrorHandler.TryExecuteDbAction(() => table.Exists(), table.Domain))
                return;

            var w = new NewColumnWindow(table) { Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows };

            // Only a confirmed dialog that made the object refreshes and expands the list.
            if (w.ShowDialog() == true && w.NewColumn != null)
            {
                // Refreshing rebuilds the node's children so the new column is listed, and
                // expanding the node shows it.
                Node.Refresh();
                Node.IsExpanded = true;
            }
        }
    }
}
