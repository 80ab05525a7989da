/*
 * Adds an "Open Recycle Bin" command to Domain nodes of the database explorer, which opens a
 * RecycleBinDesigner for that domain in the shell's designer container. It uses the same
 * node-to-domain lookup and permission rule as the clear action. Its OrderIndex of 5 places it one
 * step ahead of that action's 6.
 */
using Ninject;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.RecycleBin
{
    class DatabaseExplorerOpenRecycleBinAction : DatabaseExplorerNodeActionBase
    {
        // ** IDatabaseExplorerNodeAction interface

        public override string TargetNodeName { get { return "Domain"; } }


        private Domain CurrentDomain
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return Node.DataContext as Domain;
            }
        }


        public override double OrderIndex { get { return 5; } }
        public override string DisplayName { get { return "Open Recycle Bin"; } }


        public override string IconPath
        {
            get
            {
                return "pack://application:,,,/Lormevex.Management.Manager.RecycleBin;component/Images/recyclebin.png";
            }
        }


        public override bool CanExecute
        {
            get
            {
                return CurrentDomain != null;
            }
        }


        public override bool HasPermissions
        {
            get
            {
                // Offered only to users who may change the schema, although Execute itself checks
                // only that a domain and a node exist.
                return CurrentDomain != null
                    && CurrentDomain.CurrentUser.CanChangeSchema;
            }
        }


        public override void Execute()
        {
            if (CurrentDomain == null || Node == null) return;

            var shell = IoC.Default.Get<IShell>();

            // open recycle bin for the selected domain
            shell.DesignerContainer.OpenDesigner(new RecycleBinDesigner(CurrentDomain, Node.DisplayName));
        }
    }
}
