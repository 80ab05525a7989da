using System.Linq;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Attached to "Table" nodes, whose DataContext is the Table; deletes every row the
    /// current user may delete after confirmation.
    /// </summary>
    internal class DatabaseExplorerDeleteAllDataAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "Table"; }
        }

        public override string DisplayName
        {
            get { return "Delete All Data"; }
        }

        public override double OrderIndex
        {
            get { return 4; }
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
            var current = Current;
            if (current == null || !current.Domain.CurrentUserCanChangeSchema())
                return;

            // No is the default button, so pressing Enter does not go on.
            if (MessageBox.Show("Do you want to delete all rows of the table?", "Confirm deleting all data", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;

            ErrorHandler.TryExecuteDbAction(() => current.DeleteAllRows(), current.Domain);
            Node.Refresh();
        }
    }
}
