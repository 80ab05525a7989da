/*
 * Opens the rename dialog for the column behind a TableColumn node, from the menu or F2: after the
 * rights check it confirms the column still exists, shows ColumnRenamingWindow owned by the
 * shell's dialog owner, and refreshes the node only when the dialog is accepted.
 */
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Explorer action on "TableColumn" nodes that opens the column rename dialog from the menu or
    /// from F2.
    /// </summary>
    internal class DatabaseExplorerRenameTableColumnAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "TableColumn"; }
        }

        private Column CurrentColumn
        {
            get { return Node == null ? null : Node.DataContext as Column; }
        }

        public override string DisplayName
        {
            get { return "Rename Column..."; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        public override bool HasPermissions
        {
            get { return CurrentColumn != null && CurrentColumn.Domain.CurrentUserCanChangeSchema(); }
        }

        public override void Execute()
        {
            var column = CurrentColumn;
            // Rights are checked again here rather than trusting that HasPermissions was consulted
            // before the call.
            if (column == null || !column.Domain.CurrentUserCanChangeSchema())
                return;

            // A column dropped since the tree was loaded only refreshes the parent list.
            if (!ErrorHandler.TryExecuteDbAction(() => column.Exists(), column.Domain))
            {
                if (Node.ParentNode != null)
                    Node.ParentNode.Refresh();
                return;
            }

            // The shell is resolved from the Ninject kernel at call time, and its dialog owner
            // becomes this window's owner.
            var dlg = new ColumnRenamingWindow
                      {
                          Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows,
                          EditedColumn = column
                      };
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as cancel and skips the refresh.
            if (dlg.ShowDialog() == true)
                Node.Refresh();
        }

        public override bool IsTriggeredByKeys(Key key)
        {
            return key == Key.F2;
        }
    }
}
