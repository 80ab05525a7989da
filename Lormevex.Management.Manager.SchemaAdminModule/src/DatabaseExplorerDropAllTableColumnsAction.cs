using System.Linq;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Attached to "TableColumnList" nodes, whose DataContext is the Table; drops every
    /// column but the system ones after confirmation.
    /// </summary>
    internal class DatabaseExplorerDropAllTableColumnsAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "TableColumnList"; }
        }

        public override string DisplayName
        {
            get { return "Drop All Columns"; }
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
            var current = Current;
            if (current == null || !current.Domain.CurrentUserCanChangeSchema())
                return;

            // No is the default button, so pressing Enter does not go on.
            if (MessageBox.Show("Do you want to drop all columns of the table?", "Confirm dropping all columns", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;

            ErrorHandler.TryExecuteDbAction(() => { foreach (var column in current.Columns.Where(c => !c.IsSystem).ToList()) column.Delete(); }, current.Domain);
            Node.Refresh();
        }
    }
}
