using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System;
using System.Linq;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the UserList object.
    /// </summary>
    internal class UserListDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "UserList"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            get { return "Users"; }
        }

        /// <summary>
        /// Gets the name of the parent node of this node.
        /// </summary>
        public override string ParentNodeName
        {
            get { return "Domain"; }
        }

        /// <summary>
        /// Gets the URI of the icon of this node.
        /// </summary>
        public override string IconPath
        {
            get { return "/Images/folder.png"; }
        }

        private Domain CurrentDomain
        {
            get { return (DataContext as Domain); }
        }

        /// <summary>
        /// Users are managed only with the right to change security.
        /// </summary>
        public override Boolean HasPermissions
        {
            get { return CurrentDomain != null && CurrentDomain.CurrentUserCanChangeSecurity(); }
        }

        /// <summary>
        /// Refreshes the node.
        /// </summary>
        public override void Refresh()
        {
            if (CurrentDomain == null)
                return;

            ChildrenInternal.Clear();

            // loading of child nodes; each user becomes the data context of its nodes
            var users = ErrorHandler.TryExecuteDbAction(() =>
            {
                return CurrentDomain.Users.ToList();
            }, CurrentDomain);

            if (users != null)
            {
                foreach (var user in users.OrderBy(u => u.Name))
                {
                    foreach (var childNode in GetChildNodeCandidates(user))
                        ChildrenInternal.Add(childNode);
                }
            }

            base.Refresh();
        }
    }
}
