/*
 * Adds a "Create Table..." entry to the explorer node named TableList. The entry is shown only
 * when the node's data context is a Domain whose current user may change the schema. Execute opens
 * a modal NewTableWindow bound to that domain and owned by the shell's dialog owner window. When
 * the dialog returns true, it refreshes and expands the node so the new table appears.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;
using System.Windows;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal class DatabaseExplorerAddTableAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "TableList"; }
        }

        public override string DisplayName
        {
            get { return "Create Table..."; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SchemaAdminModule;component/Images/new_table.png"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        /// <summary>
        /// Returns null both when no node is attached and when the data context is another type, so
        /// callers need only one null test.
        /// </summary>
        private Domain CurrentDomain
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                    return null;

                return Node.DataContext as Domain;
            }
        }

        public override bool HasPermissions
        {
            get { return CurrentDomain != null && CurrentDomain.CurrentUserCanChangeSchema(); }
        }

        public override void Execute()
        {
            // Repeats the HasPermissions tests so Execute does nothing on a node without a Domain
            // or for a user without schema rights.
            if (CurrentDomain == null || Node == null)
                return;

            if (!CurrentDomain.CurrentUserCanChangeSchema())
                return;

            Window mainWindow = IoC.Default.Get<IShell>().OwnerForDialogWindows;

            NewTableWindow w = new NewTableWindow { Owner = mainWindow, CurrentDomain = CurrentDomain };

            bool? res = w.ShowDialog();

            // ShowDialog returns a nullable bool, and only an explicit true counts, so a cancelled
            // or closed dialog leaves the tree unchanged.
            if (res.HasValue && res.Value == true)
            {
                Node.Refresh();
                Node.IsExpanded = true;
            }
        }
    }
}
