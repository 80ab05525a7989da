/*
 * Explorer node under a role node that groups the users belonging to that role. Its data is the
 * Role. Refresh reads Role.Users sorted by name and wraps each user with the role in a
 * KeyValuePair<Role, User>, the shape the role user node unboxes, so each child carries the role
 * as well as the user.
 */
using System.Collections.Generic;
using System.Linq;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class RoleUserListDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        public override string Name
        {
            get { return "RoleUserList"; }
        }

        public override string DisplayName
        {
            get { return "Users"; }
        }

        public override string ParentNodeName
        {
            get { return "Role"; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/folder.png"; }
        }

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
            // A missing role skips the clear, so existing children remain and base.Refresh is not
            // called.
            if (CurrentRole == null)
                return;

            ChildrenInternal.Clear();

            // ToList forces the query to run inside TryExecuteDbAction; a null result leaves the
            // folder empty after the clear.
            var users = ErrorHandler.TryExecuteDbAction(() => (from t in CurrentRole.Users
                                                            orderby t.Name
                                                            select t).ToList(),
                                                     CurrentRole.Domain);

            if (users != null)
            {
                // Example: a role with users b and a yields the pairs (role, a) then (role, b),
                // each passed to GetChildNodeCandidates.
                users.ForEach(user =>
                              GetChildNodeCandidates(new KeyValuePair<Role, User>(CurrentRole, user)).ToList().ForEach(
                                  exNode => ChildrenInternal.Add(exNode)));
            }

            base.Refresh();
        }
    }
}
