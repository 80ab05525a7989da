using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System;
using System.Linq;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the IndexList object.
    /// </summary>
    internal class TableIndexListDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "TableIndexList"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            get { return "Indexes"; }
        }

        /// <summary>
        /// Gets the name of the parent node of this node.
        /// </summary>
        public override string ParentNodeName
        {
            get { return "Table"; }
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
        
        private Table CurrentTable
        {
            // Null when the DataContext is not a Table, and then Refresh keeps the existing
            // children.
            get { return (base.DataContext as Table); }
        }

        /// <summary>
        /// Refreshes the node.
        /// </summary>
        public override void Refresh()
        {
            if (CurrentTable == null)
                return;

            // clearing of the collection
            ChildrenInternal.Clear();

            // loading of child nodes
            var indexes = ErrorHandler.TryExecuteDbAction(() =>
            {
                // Indexes are materialised inside the guarded call, with the table's domain given
                // for error handling.
                return CurrentTable.Indexes.ToList();
            }, CurrentTable.Domain);

            // A failed load leaves the children cleared.
            if (indexes != null)
            {
                // Indexes are sorted by the same display name text the tree shows, so the order
                // matches their labels.
                foreach (var index in indexes.OrderBy(i => CommonObjectDisplayNames.GetIndexDisplayName(i)))
                {
                    var childNodes = GetChildNodeCandidates(index);

                    foreach (var childNode in childNodes)
                        ChildrenInternal.Add(childNode);
                }
            }

            // The base refresh runs after the children are rebuilt.
            base.Refresh();
        }
    }
}
