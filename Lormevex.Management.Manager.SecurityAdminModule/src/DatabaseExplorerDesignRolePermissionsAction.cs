/*
 * Offers a "Manage Permissions" action on explorer nodes named "Role". When the user may change
 * security in the role's domain, it first confirms through the database that the role still
 * exists. If it does, it opens a PrincipalPermissionsDesigner for that role in the shell's
 * designer container; if not, it refreshes the parent node instead.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    class DatabaseExplorerDesignRolePermissionsAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "Role"; }
        }

        /// <summary>
        /// Null when the node, its data context, or a Role-typed context is missing.
        /// </summary>
        private Role CurrentRole
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                    return null;

                return Node.DataContext as Role;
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
            get { return (CurrentRole != null) && CurrentRole.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Execute()
        {
            if (CurrentRole == null || Node == null) return;

            if (!CurrentRole.Domain.CurrentUserCanChangeSecurity())
                return;

            // The existence check runs through ErrorHandler against the role's domain. A false
            // result means the node is stale, so the parent list is reloaded and no designer is
            // opened for a role that is gone.
            var roleExists = ErrorHandler.TryExecuteDbAction(() => CurrentRole.Exists(), CurrentRole.Domain);
            if (!roleExists)
            {
                if (Node.ParentNode != null)
                    Node.ParentNode.Refresh();

                return;
            }

            var shell = IoC.Default.Get<IShell>();
            shell.DesignerContainer.OpenDesigner(new PrincipalPermissionsDesigner(CurrentRole.Domain, CurrentRole));
        }
    }
}
