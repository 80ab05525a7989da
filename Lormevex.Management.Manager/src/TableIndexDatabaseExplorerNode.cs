using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System;
using System.Text;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the Index object.
    /// </summary>
    internal class TableIndexDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        private Index CurrentIndex
        {
            // A DataContext that is not an Index gives null, and the node then shows an empty name
            // and the plain icon.
            get { return (base.DataContext != null) ? (base.DataContext as Index) : (null); }
        }

        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "TableIndex"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            // The display name is the index's columns in order joined by commas, for example
            // "Code, Name", or empty when there is no index or the read fails.
            get
            {
                var resultStr = new StringBuilder();

                if (CurrentIndex != null)
                    ErrorHandler.TryExecuteDbAction(() =>
                    {
                        // Reading columns may hit the database, so the loop runs inside the
                        // guarded call; after a failure part of the list may remain.
                        foreach (var column in CurrentIndex.Columns)
                        {
                            if (resultStr.Length != 0)
                                resultStr.Append(", ");
                            resultStr.Append(column.Name);
                        }
                    }, CurrentIndex.Domain);

                return resultStr.ToString();
            }
        }

        /// <summary>
        /// Gets the name of the parent node of this node.
        /// </summary>
        public override string ParentNodeName
        {
            get { return "TableIndexList"; }
        }

        /// <summary>
        /// Gets the URI of the icon of this node.
        /// </summary>
        public override string IconPath
        {
            get
            {
                // Unique indexes get the key icon; anything else, including no index, gets the
                // plain one.
                if ((CurrentIndex != null) && CurrentIndex.IsUnique)
                    return "/Images/key_index.png";
                else
                    return "/Images/index.png";
            }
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
            // updating the display properties
            base.RaisePropertyChanged("DisplayName");
            // Property notifications are raised before CurrentIndex.Refresh, so bindings may read
            // values that are about to be reloaded.
            base.RaisePropertyChanged("Description");
            base.RaisePropertyChanged("ToolTip");

            if (CurrentIndex != null)
                CurrentIndex.Refresh();

            // The base refresh runs last.
            base.Refresh();
        }
    }
}
