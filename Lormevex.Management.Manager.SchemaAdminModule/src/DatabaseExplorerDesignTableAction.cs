/*
 * Adds a "Design Table" entry to explorer nodes named Table whose data context is a Table, shown
 * when the user may change that table's domain schema. Execute checks those conditions again. It
 * then asks through ErrorHandler.TryExecuteDbAction whether the table still exists. If it does
 * not, the parent node is refreshed; otherwise a TableDesigner for the table opens in the shell's
 * designer container.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal class DatabaseExplorerDesignTableAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "Table"; }
        }

        /// <summary>
        /// Returns null when no node is attached or its data context is not a Table.
        /// </summary>
        private Table CurrentTable
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                    return null;

                return Node.DataContext as Table;
            }
        }

        public override string DisplayName
        {
            get { return "Design Table"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SchemaAdminModule;component/Images/design_table.png"; }
        }

        public override bool HasPermissions
        {
            get { return CurrentTable != null && CurrentTable.Domain.CurrentUserCanChangeSchema(); }
        }

        public override void Execute()
        {
            if (CurrentTable == null || Node == null)
                return;

            if (!CurrentTable.Domain.CurrentUserCanChangeSchema())
                return;

            // Any result other than true is treated as a missing table, so the parent list is
            // reloaded instead of opening a designer on a stale node.
            if (!ErrorHandler.TryExecuteDbAction(() => { return CurrentTable.Exists(); }, CurrentTable.Domain))
            {

                // A node without a parent returns without any refresh.
                if (Node.ParentNode != null)
                    Node.ParentNode.Refresh();

                return;
            }

            IShell main = IoC.Default.Get<IShell>();

            main.DesignerContainer.OpenDesigner(new TableDesigner(CurrentTable));
        }
    }
}
