using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System;
using System.Linq;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the TableList object.
    /// </summary>
    internal class TableListDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "TableList"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            get { return "Tables"; }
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

        /// <summary>
        /// Gets whether the current user has permissions to manage objects of this type.
        /// </summary>
        public override Boolean HasPermissions
        {
            get { return true; }
        }

        private Domain CurrentDomain
        {
            get { return (DataContext as Domain); }
        }

        /// <summary>
        /// Refreshes the node.
        /// </summary>
        public override void Refresh()
        {
            if (CurrentDomain == null)
                return;

            ChildrenInternal.Clear();

            // loading of child nodes; each table becomes the data context of its nodes
            var tables = ErrorHandler.TryExecuteDbAction(() =>
            {
                return CurrentDomain.Tables.ToList();
            }, CurrentDomain);

            if (tables != null)
            {
                foreach (var table in tables.OrderBy(t => t.Name))
                {
                    foreach (var childNode in GetChildNodeCandidates(table))
                        ChildrenInternal.Add(childNode);
                }
            }

            base.Refresh();
        }
    }
}
