/*
 * Lets the user pick existing users of a unit's domain and adds them to that unit. Execute opens
 * UserSelectionWindow with a predicate built on unit.ContainsUser. After a confirmed dialog, it
 * adds every entry of SelectedUsers inside one TryExecuteDbAction call, then refreshes and expands
 * the unit-user list node.
 */
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class DatabaseExplorerAddUserInUnitAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "UnitUserList"; }
        }

        public override string DisplayName
        {
            get { return "Add User In Unit..."; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/new_user.png"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        private Unit CurrentUnit
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return Node.DataContext as Unit;
            }
        }

        public override bool HasPermissions
        {
            get { return CurrentUnit != null && CurrentUnit.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            var unit = CurrentUnit;
            if (unit == null || Node == null) return;
            if (!unit.Domain.CurrentUserCanChangeSecurity()) return;
            
            var shell = IoC.Default.Get<IShell>();
            // The predicate negates unit.ContainsUser for each candidate, so users already in the
            // unit yield false; the lookup runs through ErrorHandler against the unit's domain.
            var form = new UserSelectionWindow(unit.Domain, user => !ErrorHandler.TryExecuteDbAction(() => unit.ContainsUser(user), unit.Domain)) { Owner = shell.OwnerForDialogWindows };
            if (form.ShowDialog() == true)
            {
                // All additions share one wrapped call, so the node is refreshed once after the
                // loop rather than once per user.
                ErrorHandler.TryExecuteDbAction(() =>
                    {
                        foreach (var item in form.SelectedUsers)
                        {
                            unit.AddUser(item);
                        }
                    }, unit.Domain);
                Node.Refresh();
                Node.IsExpanded = true;
            }
        }
    }
}
