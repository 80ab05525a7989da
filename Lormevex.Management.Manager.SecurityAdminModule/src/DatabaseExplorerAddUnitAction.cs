/*
 * Adds a create command to a domain's unit list: it opens NewUnitWindow for the Domain in the
 * node's data context and, only if the dialog returns true, refreshes and expands the list node.
 * With no node, a non-Domain context, or a user who cannot change security, the command is not
 * permitted and Execute returns early.
 */
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class DatabaseExplorerAddUnitAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "UnitList"; }
        }

        public override string DisplayName
        {
            get { return "Create Unit..."; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/new_unit.png"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        private Domain CurrentDomain
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return Node.DataContext as Domain;
            }
        }

        public override bool HasPermissions
        {
            get { return CurrentDomain != null && CurrentDomain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            var domain = CurrentDomain;
            if (domain == null || Node == null) return;
            if (!domain.CurrentUserCanChangeSecurity()) return;

            var shell = IoC.Default.Get<IShell>();
            var form = new NewUnitWindow(domain) { Owner = shell.OwnerForDialogWindows };
            // ShowDialog returns a nullable bool; false or null (dialog cancelled or closed)
            // leaves the tree untouched.
            if (form.ShowDialog() == true)
            {
                Node.Refresh();
                Node.IsExpanded = true;
            }
        }
    }
}
