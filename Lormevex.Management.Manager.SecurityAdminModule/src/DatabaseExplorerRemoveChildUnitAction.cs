/*
 * Offers a Delete-key action on "UnitChildUnit" nodes, where each node's data context pairs a
 * parent unit (Key) with a child unit (Value). Before it asks anything, it checks against the
 * database that both units still exist and that the parent still contains the child. If any check
 * fails, it refreshes the parent node and stops. Otherwise it confirms with the user, removes the
 * child from the parent, and reloads the parent node, since this node stands for the link that was
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    class DatabaseExplorerRemoveChildUnitAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "UnitChildUnit"; }
        }

        public override string DisplayName
        {
            get { return "Remove Child Unit From Unit"; }
        }

        public override string IconPath
        {
            get { return @"pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/drop_unit.png"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        /// <summary>
        /// After the null check, the data context is unboxed as KeyValuePair&lt;Unit, Unit&gt;; a
        /// context of any other type makes this cast throw InvalidCastException.
        /// </summary>
        private Unit CurrentChildUnit
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                    return null;

                return ((KeyValuePair<Unit, Unit>)Node.DataContext).Value;
            }
        }

        /// <summary>
        /// This is the Key of the same pair, that is, the parent unit that holds the child.
        /// </summary>
        private Unit CurrentUnit
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                    return null;

                return ((KeyValuePair<Unit, Unit>)Node.DataContext).Key;
            }
        }

        /// <summary>
        /// Both halves of the pair must be present, because Execute needs the parent and the child
        /// together.
        /// </summary>
        public override bool CanExecute
        {
            get { return (CurrentChildUnit != null) && (CurrentUnit != null); }
        }

        public override bool HasPermissions
        {
            // The permission is judged by the child unit's domain, not the parent's.
            get { return (CurrentChildUnit != null) && CurrentChildUnit.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            if ((CurrentChildUnit == null) || (Node == null) || (CurrentUnit == null))
                return;

            if (!CurrentChildUnit.Domain.CurrentUserCanChangeSecurity())
                return;

            // The checks short-circuit in order: child exists, parent exists, parent contains
            // child. For example, if the child was deleted elsewhere, the first check fails and
            // only the parent refresh follows.
            if (!ErrorHandler.TryExecuteDbAction(() => CurrentChildUnit.Exists(), CurrentUnit.Domain) ||
                !ErrorHandler.TryExecuteDbAction(() => CurrentUnit.Exists(), CurrentUnit.Domain) ||
                !ErrorHandler.TryExecuteDbAction(() => CurrentUnit.ContainsUnit(CurrentChildUnit), CurrentUnit.Domain))
            {
                if (Node.ParentNode != null)
                    Node.ParentNode.Refresh();

                return;
            }

            var childUnitName = ErrorHandler.TryExecuteDbAction(() => CurrentChildUnit.Name, CurrentChildUnit.Domain);
            var unitName = ErrorHandler.TryExecuteDbAction(() => CurrentUnit.Name, CurrentChildUnit.Domain);
            if (MessageBox.Show(
                String.Format("Do you want to remove the child unit '{0}' from the unit '{1}'?", childUnitName, unitName),
                "Confirm removing the child unit",
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;

            // The node itself represents the removed link, so the parent is refreshed rather than
            // this node.
            ErrorHandler.TryExecuteDbAction(() => CurrentUnit.RemoveUnit(CurrentChildUnit), CurrentUnit.Domain);
            if (Node.ParentNode != null)
                Node.ParentNode.Refresh();
        }

        public override bool IsTriggeredByKeys(Key key)
        {
            return key == Key.Delete;
        }
    }
}
