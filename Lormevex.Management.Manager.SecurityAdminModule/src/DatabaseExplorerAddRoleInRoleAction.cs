/*
 * Offers, on a role's child-role list, a command that opens AddRoleInRoleWindow for that role. If
 * the dialog is confirmed, it refreshes and expands the list node so the new children show. The
 * node's data context must be a Role; otherwise the action reports no permission and Execute does
 * nothing.
 */
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class DatabaseExplorerAddRoleInRoleAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "RoleChildRoleList"; }
        }

        public override string DisplayName
        {
            get { return "Add Role In Role..."; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/new_role.png"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        /// <summary>
        /// Null when there is no node or its data context is not a Role, since the as cast yields
        /// null instead of throwing.
        /// </summary>
        private Role CurrentRole
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return Node.DataContext as Role;
            }
        }

        public override bool HasPermissions
        {
            get { return CurrentRole != null && CurrentRole.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            var role = CurrentRole;
            if (role == null || Node == null) return;
            // Rechecks the permission that HasPermissions reports, so Execute does nothing for a
            // user who cannot change security.
            if (!role.Domain.CurrentUserCanChangeSecurity()) return;

            var shell = IoC.Default.Get<IShell>();
            var form = new AddRoleInRoleWindow(role) { Owner = shell.OwnerForDialogWindows };
            if (form.ShowDialog() == true)
            {
                Node.Refresh();
                Node.IsExpanded = true;
            }
        }
    }
}
