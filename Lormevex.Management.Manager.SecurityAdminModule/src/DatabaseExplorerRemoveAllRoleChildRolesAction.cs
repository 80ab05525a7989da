/*
 * Removes every child role from the Role behind a child-role list node, after a Yes/No
 * confirmation naming the role, and then refreshes the list node. Removal walks role.ChildRoles
 * and calls role.RemoveRole on each entry, all inside one ErrorHandler call against the role's
 * domain.
 */
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class DatabaseExplorerRemoveAllRoleChildRolesAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "RoleChildRoleList"; }
        }

        public override string DisplayName
        {
            get { return "Remove All Child Roles"; }
        }

        /// <summary>
        /// Larger than the 1 of the add-role command on the same node.
        /// </summary>
        public override double OrderIndex
        {
            get { return 2; }
        }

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
            if (!role.Domain.CurrentUserCanChangeSecurity()) return;

            // The role's name is fetched through ErrorHandler before the dialog opens; the No
            // default means pressing Enter or closing the box removes nothing.
            if (MessageBox.Show(string.Format("Do you want to remove all child roles from the role '{0}'?", ErrorHandler.TryExecuteDbAction(() => role.Name, role.Domain)), "Confirm removing all child roles from the role", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;

            ErrorHandler.TryExecuteDbAction(() =>
            {
                foreach (var item in role.ChildRoles)
                {
                    role.RemoveRole(item);
                }
            }, role.Domain);
            Node.Refresh();
        }
    }
}
