using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System;
using System.Linq;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the ColumnList object.
    /// </summary>
    internal class TableColumnListDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "TableColumnList"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            get { return "Columns"; }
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
            // Null when the DataContext is not a Table, and Refresh then keeps the current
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
            var columns = ErrorHandler.TryExecuteDbAction(() =>
            {
                // This guarded load is used only to detect failure; the loop below reads the
                // table's columns again.
                return CurrentTable.Columns.ToList();
            }, CurrentTable.Domain);

            if (columns != null)
            {
                // System columns are hidden, and the rest are shown in their OrderIndex order
                // instead of by name.
                foreach (var column in CurrentTable.Columns.Where(c => !c.IsSystem).OrderBy(t => t.OrderIndex))
                {
                    var childNodes = GetChildNodeCandidates(column);

                    foreach (var childNode in childNodes)
                        ChildrenInternal.Add(childNode);
                }
            }

            // The base refresh runs after the children are rebuilt.
            base.Refresh();
        }
    }
}
