using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the Table object.
    /// </summary>
    internal class TableDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// The category of the table property pages (general, security).
        /// </summary>
        public readonly Guid TableCategoryId = new Guid("708697DA-834E-4DF1-A81E-BB10C452D7A3");

        private Table CurrentTable
        {
            get { return (DataContext as Table); }
        }

        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "Table"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            get
            {
                if (CurrentTable == null)
                    return String.Empty;

                return ErrorHandler.TryExecuteDbAction(() => CurrentTable.Name, CurrentTable.Domain);
            }
        }

        public override string FullDescription
        {
            get
            {
                if (CurrentTable == null)
                    return String.Empty;

                return ErrorHandler.TryExecuteDbAction(() => CurrentTable.DisplayName, CurrentTable.Domain);
            }
        }

        /// <summary>
        /// Gets the name of the parent node of this node.
        /// </summary>
        public override string ParentNodeName
        {
            get { return "TableList"; }
        }

        /// <summary>
        /// Gets the URI of the icon of this node.
        /// </summary>
        public override string IconPath
        {
            get { return "/Images/table.png"; }
        }

        /// <summary>
        /// Gets whether the current user has permissions to manage objects of this type.
        /// </summary>
        public override Boolean HasPermissions
        {
            get { return true; }
        }

        public override Guid? ObjectCategoryId
        {
            get { return TableCategoryId; }
        }

        /// <summary>
        /// Refreshes the node: the table reloads and its column and index lists are rebuilt.
        /// </summary>
        public override void Refresh()
        {
            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("ToolTip");

            if (CurrentTable == null)
                return;

            ChildrenInternal.Clear();
            CurrentTable.Refresh();

            foreach (var childNode in GetChildNodeCandidates(CurrentTable))
                ChildrenInternal.Add(childNode);

            base.Refresh();
        }
    }
}
