/*
 * Takes a user out of a unit, from a node whose data context is a KeyValuePair<Unit, User> holding
 * the unit as Key and the user as Value. Execute verifies that the user and unit still exist and
 * that the unit still contains the user. It then confirms with a dialog naming both, removes the
 * membership, and refreshes the parent list. The Delete key maps to this action too.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class DatabaseExplorerRemoveUserFromUnitAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "UnitUser"; }
        }

        public override string DisplayName
        {
            get { return "Remove User From Unit"; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/drop_user.png"; }
        }

        public override double OrderIndex
        {
            get { return 2; }
        }

        /// <summary>
        /// Unboxes the pair's Value; a data context of any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private User CurrentUser
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return ((KeyValuePair<Unit, User>)Node.DataContext).Value;
            }
        }

        private Unit CurrentUnit
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return ((KeyValuePair<Unit, User>)Node.DataContext).Key;
            }
        }

        public override bool CanExecute
        {
            get { return CurrentUser != null && CurrentUnit != null; }
        }

        /// <summary>
        /// Permission is judged by the user's domain; the unit's domain is not consulted here.
        /// </summary>
        public override bool HasPermissions
        {
            get { return CurrentUser != null && CurrentUser.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            var user = CurrentUser;
            var unit = CurrentUnit;
            if (user == null || Node == null || unit == null) return;
            if (!user.Domain.CurrentUserCanChangeSecurity()) return;

            // The || chain stops at the first failed check; any stale state only refreshes the
            // parent list and skips the dialog, so a membership already removed elsewhere is not
            // removed again.
            if (!ErrorHandler.TryExecuteDbAction(() => user.Exists(), user.Domain) ||
                !ErrorHandler.TryExecuteDbAction(() => unit.Exists(), unit.Domain) ||
                !ErrorHandler.TryExecuteDbAction(() => unit.ContainsUser(user), unit.Domain))
            {
                if (Node.ParentNode != null) Node.ParentNode.Refresh();
                return;
            }

            if (MessageBox.Show(string.Format("Do you want to remove the user '{0}' from the unit '{1}'?",
                                              ErrorHandler.TryExecuteDbAction(() => user.Name, user.Domain),
                                              ErrorHandler.TryExecuteDbAction(() => unit.Name, user.Domain)),
                                              "Confirm removing the user",
                                              MessageBoxButton.YesNo,
                                              MessageBoxImage.Question,
                                              MessageBoxResult.No) != MessageBoxResult.Yes) return;

            ErrorHandler.TryExecuteDbAction(() => unit.RemoveUser(user), user.Domain);
            // The parent list is refreshed because this node represents the removed membership.
            if (Node.ParentNode != null) Node.ParentNode.Refresh();
        }

        /// <summary>
        /// Returns true only for Key.Delete.
        /// </summary>
        public override bool IsTriggeredByKeys(Key key)
        {
            return key == Key.Delete;
        }
    }
}
