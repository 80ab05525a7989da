/*
 * Removes one child role from its parent role, from a node whose data context is a
 * KeyValuePair<Role, Role> with the parent as Key and the child as Value. Execute checks that both
 * roles still exist and are still linked, asks for confirmation naming both, removes the link and
 * refreshes the parent list node. The Delete key also triggers it. CanExecute needs both roles,
 * while HasPermissions looks only at the child role's domain.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class DatabaseExplorerRemoveRoleChildRoleAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "RoleChildRole"; }
        }

        public override string DisplayName
        {
            get { return "Remove Child Role From Role"; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/drop_role.png"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        /// <summary>
        /// The pair's Value is the child; the unboxing cast throws InvalidCastException if the data
        /// context is any other type.
        /// </summary>
        private Role CurrentChildRole
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return ((KeyValuePair<Role, Role>)Node.DataContext).Value;
            }
        }

        /// <summary>
        /// Key of the same pair: the parent role that holds the child.
        /// </summary>
        private Role CurrentRole
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return ((KeyValuePair<Role, Role>)Node.DataContext).Key;
            }
        }

        public override bool CanExecute
        {
            get { return CurrentChildRole != null && CurrentRole != null; }
        }

        public override bool HasPermissions
        {
            get { return CurrentChildRole != null && CurrentChildRole.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            var childRole = CurrentChildRole;
            var role = CurrentRole;
            if (childRole == null || Node == null || role == null) return;
            if (!childRole.Domain.CurrentUserCanChangeSecurity()) return;

            // If either role was deleted or the link was already removed elsewhere, the parent
            // list is refreshed to drop the stale node and no dialog is shown. The checks run in
            // order and stop at the first false one.
            if (!ErrorHandler.TryExecuteDbAction(() => childRole.Exists(), childRole.Domain) ||
                !ErrorHandler.TryExecuteDbAction(() => role.Exists(), role.Domain) ||
                !ErrorHandler.TryExecuteDbAction(() => role.ContainsRole(childRole), role.Domain))
            {
                if (Node.ParentNode != null) Node.ParentNode.Refresh();
                return;
            }

            if (MessageBox.Show(string.Format("Do you want to remove the child role '{0}' from the role '{1}'?",
                                              ErrorHandler.TryExecuteDbAction(() => childRole.Name, childRole.Domain),
                                              ErrorHandler.TryExecuteDbAction(() => role.Name, childRole.Domain)),
                                              "Confirm removing a child role",
                                              MessageBoxButton.YesNo,
                                              MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;

            ErrorHandler.TryExecuteDbAction(() => role.RemoveRole(childRole), role.Domain);
            // The parent list is refreshed because this node stands for the link that was just
            // removed.
            if (Node.ParentNode != null) Node.ParentNode.Refresh();
        }

        public override bool IsTriggeredByKeys(Key key)
        {
            return key == Key.Delete;
        }
    }
}
