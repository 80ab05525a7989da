/*
 * Explorer node shown under a role node as the folder of that role's child roles. Its data is the
 * parent Role, and refreshing rebuilds its children from the role's ChildRoles sorted by name.
 * Each child role is passed to GetChildNodeCandidates as a pair of parent role and child role, so
 * the matching node receives both.
 */
using System.Collections.Generic;
using System.Linq;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class RoleChildRoleListDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        public override string Name
        {
            get { return "RoleChildRoleList"; }
        }

        public override string DisplayName
        {
            get { return "Child Roles"; }
        }

        public override string ParentNodeName
        {
            get { return "Role"; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/folder.png"; }
        }

        /// <summary>
        /// Null when DataContext is missing or is not a Role, which turns HasPermissions off and
        /// makes Refresh do nothing.
        /// </summary>
        private Role CurrentRole
        {
            get
            {
                if (DataContext == null)
                    return null;

                return DataContext as Role;
            }
        }

        public override bool HasPermissions
        {
            get { return CurrentRole != null && CurrentRole.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override void Refresh()
        {
            // With no role, Refresh returns before clearing, so existing children stay and
            // base.Refresh is not called.
            if (CurrentRole == null)
                return;

            ChildrenInternal.Clear();

            // ToList runs the deferred query inside TryExecuteDbAction, so errors while
            // enumerating go through the error handler; a null result leaves the folder empty
            // after the clear.
            var childRoles = ErrorHandler.TryExecuteDbAction(() => (from t in CurrentRole.ChildRoles
                                                                    orderby t.Name
                                                                    select t).ToList(),
                                                             CurrentRole.Domain);

            if (childRoles != null)
            {
                childRoles.ForEach(childRole =>
                                   GetChildNodeCandidates(
                                       new KeyValuePair<Role, Role>(CurrentRole, childRole)).ToList().ForEach(
                                           exNode => ChildrenInternal.Add(exNode)));
            }

            base.Refresh();
        }
    }
}
