/*
 * Explorer node under a domain node that lists the domain's roles as a Roles folder. Refresh
 * reloads Domain.Roles sorted by name and passes each Role directly to GetChildNodeCandidates. The
 * role node in this module names RoleList as its parent and reads a Role from its data.
 */
using System.Linq;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class RoleListDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        public override string Name
        {
            get { return "RoleList"; }
        }

        public override string DisplayName
        {
            get { return "Roles"; }
        }

        public override string ParentNodeName
        {
            get { return "Domain"; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/folder.png"; }
        }

		private Domain CurrentDomain
        {
            get
            {
                if (DataContext == null)
                    return null;

				return DataContext as Domain;
            }
        }

        public override bool HasPermissions
        {
			get { return CurrentDomain != null && CurrentDomain.CurrentUserCanChangeSecurity(); }
        }

        public override void Refresh()
        {
            // Without a domain, nothing is cleared or reloaded and base.Refresh is skipped.
            if (CurrentDomain == null)
                return;

            ChildrenInternal.Clear();

			// The query is materialized inside the error handler; a null result leaves the folder
			// empty after the clear.
			var roles = ErrorHandler.TryExecuteDbAction(() => (from t in CurrentDomain.Roles
                                                            orderby t.Name
                                                            select t).ToList(),
                                                     CurrentDomain);

            if (roles != null)
            {
                // Children are added in the order the sorted query returned them.
                roles.ForEach(role => GetChildNodeCandidates(role).ToList().ForEach(exNode => ChildrenInternal.Add(exNode)));
            }

            base.Refresh();
        }
    }
}
