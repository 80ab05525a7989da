/*
 * Adds a "Browse Recycle Bin" command to Table nodes, which opens a RecycleBinExplorerDesigner for
 * that table through the shell's designer container. Unlike the domain actions, it overrides
 * neither CanExecute nor HasPermissions.
 */
using Ninject;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.RecycleBin
{
    class DatabaseExplorerOpenRecycleBinForTableAction : DatabaseExplorerNodeActionBase
    {
        // ** IDatabaseExplorerNodeAction interface

        public override string TargetNodeName { get { return "Table"; } }


        private Table CurrentTable
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return Node.DataContext as Table;
            }
        }


        public override double OrderIndex { get { return 5; } }
        public override string DisplayName { get { return "Browse Recycle Bin"; } }


        public override string IconPath
        {
            get
            {
                return "pack://application:,,,/Lormevex.Management.Manager.RecycleBin;component/Images/recyclebin.png";
            }
        }


        public override void Execute()
        {
            // Runs only when the node holds a Table and has both a parent and a grandparent node;
            // otherwise it silently does nothing.
            if (CurrentTable == null || Node == null || Node.ParentNode == null || Node.ParentNode.ParentNode == null) return;

            var shell = IoC.Default.Get<IShell>();

            // open recycle bin for the selected table
            shell.DesignerContainer.OpenDesigner(new RecycleBinExplorerDesigner(CurrentTable));
        }
    }
}
