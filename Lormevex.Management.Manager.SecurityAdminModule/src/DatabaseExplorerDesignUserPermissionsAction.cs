/*
 * Offers a "Manage Permissions" action on explorer nodes named "User". When the user may change
 * security in the user's domain, it first checks through the database that the user still exists.
 * If it does, it opens a PrincipalPermissionsDesigner for that user in the shell's designer
 * container; if not, it refreshes the parent node instead.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    class DatabaseExplorerDesignUserPermissionsAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "User"; }
        }

        /// <summary>
        /// Null when the node, its data context, or a User-typed context is missing.
        /// </summary>
        private User CurrentUser
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                    return null;

                return Node.DataContext as User;
            }
        }

        public override string DisplayName
        {
            get { return "Manage Permissions"; }
        }

        public override double OrderIndex
        {
            get { return 0; }
        }

        public override string IconPath
        {
            get
            {
                return
                    @"pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/security.png";
            }
        }

        public override bool HasPermissions
        {
            get { return (CurrentUser != null) && CurrentUser.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            if (CurrentUser == null || Node == null) return;

            if (!CurrentUser.Domain.CurrentUserCanChangeSecurity())
                return;

            // A false result from the database check means the node no longer matches the
            // database, so the parent list is reloaded and no designer is opened.
            var userExists = ErrorHandler.TryExecuteDbAction(() => CurrentUser.Exists(), CurrentUser.Domain);
            if (!userExists)
            {
                if (Node.ParentNode != null)
                    Node.ParentNode.Refresh();

                return;
            }

            var shell = IoC.Default.Get<IShell>();
            shell.DesignerContainer.OpenDesigner(new PrincipalPermissionsDesigner(CurrentUser.Domain, CurrentUser));
        }
    }
}
