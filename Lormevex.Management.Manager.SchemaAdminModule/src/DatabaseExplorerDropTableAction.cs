/*
 * Adds a "Drop Table" entry to explorer nodes named Table whose data context is a Table the user
 * may change; the Delete key also fires it. Execute checks permissions and existence again, then
 * asks the user to confirm the drop by table name. If reference columns in other tables target
 * this table, a second confirmation is needed. After that, each such reference column is made
 * nullable and its reference deleted. Only then is the table deleted and the parent list
 * refreshed.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System;
using System.Windows;
using System.Windows.Input;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal class DatabaseExplorerDropTableAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "Table"; }
        }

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
            get { return "Drop Table"; }
        }

        public override double OrderIndex
        {
            get { return 3; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SchemaAdminModule;component/Images/drop_table.png"; }
        }

        public override bool HasPermissions
        {
            get { return CurrentTable != null && CurrentTable.Domain.CurrentUserCanChangeSchema(); }
        }

        public override void Execute()
        {
            // Same guard pair as HasPermissions, so Execute does nothing on a non-Table node or
            // without schema rights.
            if (CurrentTable == null || Node == null)
                return;

            if (!CurrentTable.Domain.CurrentUserCanChangeSchema())
                return;

            // A table no longer found is not offered for dropping, and the parent list is reloaded
            // so the stale node disappears.
            if (!ErrorHandler.TryExecuteDbAction(() => { return CurrentTable.Exists(); }, CurrentTable.Domain))
            {

                if (Node.ParentNode != null)
                    Node.ParentNode.Refresh();

                return;
            }


            // The name is read through TryExecuteDbAction, and No is the default button, so
            // pressing Enter cancels the drop.
            if (MessageBox.Show(String.Format("Do you want to drop the table '{0}'?", ErrorHandler.TryExecuteDbAction(() =>{ return CurrentTable.Name; }, CurrentTable.Domain)), "Confirm dropping the table", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;

            // With an empty RefsTo list, the unlink prompt and the unlink step are skipped.
            if (CurrentTable.RefsTo.Count > 0)
            {
                if (MessageBox.Show("There are reference columns in other tables that target the table you want to delete. Do you want to remove such linking and set the correspondent column values to null?", "Confirm unlinking reference columns", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                    return;

                ErrorHandler.TryExecuteDbAction(() =>
                        {
                            foreach (RefTarget rt in CurrentTable.RefsTo)
                            {
                                // The column is made nullable before its reference is removed,
                                // matching the prompt's promise that those values become null.
                                rt.Column.IsNotNull = false;
                                rt.Delete();
                            }
                        }, CurrentTable.Domain);

            }

            // The unlink step's result is not checked, so the table delete is attempted right
            // after it.
            ErrorHandler.TryExecuteDbAction(() => { CurrentTable.Delete(); }, CurrentTable.Domain);

            // Refreshing the parent drops the removed table from the list.
            if (Node.ParentNode != null)
                Node.ParentNode.Refresh();
        }

        public override bool IsTriggeredByKeys(Key key)
        {
            // Only the Delete key triggers this action; any other key returns false.
            return key == Key.Delete;
        }
    }
}
