using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the UnitUserList object.
    /// </summary>
    internal class UnitUserListDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "UnitUserList"; }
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
            get { return "Unit"; }
        }

        /// <summary>
        /// Gets the URI of the icon of this node.
        /// </summary>
        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/folder.png"; }
        }

        /// <summary>
        /// Gets the unit object.
        /// </summary>
        private Unit CurrentUnit
        {
            // Any DataContext that is not a Unit is treated as no unit, and Refresh then does
            // nothing.
            get { return (DataContext == null) ? null : (DataContext as Unit); }
        }

        /// <summary>
        /// Gets whether the current user has permissions to manage objects of this type.
        /// </summary>
        public override Boolean HasPermissions
        {
            get { return true; }
        }

        /// <summary>
        /// Refreshes the node.
        /// </summary>
        public override void Refresh()
        {
            // Returning early keeps the previous children rather than clearing them.
            if (CurrentUnit == null)
                return;

            // clearing of collection
            ChildrenInternal.Clear();

            // loading of child nodes
            var users = ErrorHandler.TryExecuteDbAction(() =>
            {
                // The list is materialised inside the guarded call so that database errors are
                // caught there, with the unit's domain given for handling.
                return CurrentUnit.Users.ToList();
            }, CurrentUnit.Domain);

            // On a failed load the children stay cleared.
            if (users != null)
            {
                foreach (var user in users.OrderBy(t => t.Name))
                {
                    // Each child receives both the unit and the user, because the user node reads
                    // the user from the pair's Value.
                    var childNodesData = new KeyValuePair<Unit, User>(CurrentUnit, user);

                    // Users are processed in name order, and every candidate node for the pair is
                    // added.
                    var childNodes = GetChildNodeCandidates(childNodesData);

                    foreach (var childNode in childNodes)
                        ChildrenInternal.Add(childNode);
                }
            }

            // The base refresh runs only after all child nodes exist.
            base.Refresh();
        }
    }
}
