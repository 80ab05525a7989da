/*
 * Offers an explorer action for nodes named "UnitChildUnitList" whose data context is a Unit. When
 * the current user may change security in that unit's domain, it opens AddUnitInUnitWindow as a
 * modal dialog owned by the shell's dialog owner window. Only a confirmed dialog reloads the node
 * and expands it, so the newly added child units become visible.
 */
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    class DatabaseExplorerAddUnitInUnitAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "UnitChildUnitList"; }
        }

        public override string DisplayName
        {
            get { return "Add Unit In Unit..."; }
        }

        public override string IconPath
        {
            get { return @"pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/new_unit.png"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        /// <summary>
        /// Null when there is no node or data context, and also when the data context is not a
        /// Unit, because the "as" cast yields null.
        /// </summary>
        private Unit CurrentUnit
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                    return null;

                return this.Node.DataContext as Unit;
            }
        }

        public override bool HasPermissions
        {
            get { return (CurrentUnit != null) && CurrentUnit.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            // These are the same conditions HasPermissions tests, checked again here so Execute
            // does nothing on its own when they fail.
            if ((CurrentUnit == null) || (Node == null))
                return;

            if (!CurrentUnit.Domain.CurrentUserCanChangeSecurity())
                return;

            var owner = IoC.Default.Get<IShell>().OwnerForDialogWindows;
            var windowAddUnitInUnit = new AddUnitInUnitWindow(CurrentUnit) {Owner = owner};
            // ShowDialog returns a nullable bool; a false or null result leaves the tree as it
            // was.
            if ((windowAddUnitInUnit.ShowDialog() == true))
            {
                Node.Refresh();
                Node.IsExpanded = true;
            }
        }
    }
}
