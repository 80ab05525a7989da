using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the Column object.
    /// </summary>
    internal class TableColumnDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// This fixed identifier is returned as ObjectCategoryId for every column node; changing it
        /// changes the category the node reports.
        /// </summary>
        public readonly Guid TableColumnCategoryId = new Guid("41d5797b-9daa-4e24-8ad6-1d095d9520fd");
        
        private Column CurrentColumn
        {
            // A DataContext that is not a Column gives null, and the name and description are then
            // empty.
            get { return (base.DataContext != null) ? (base.DataContext as Column) : (null); }
        }

        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "TableColumn"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            get
            {
                if (CurrentColumn == null)
                    return String.Empty;

                // The column name is read through ErrorHandler with the column's domain, since it
                // may reach the database.
                return ErrorHandler.TryExecuteDbAction(() =>
                {
                    return CurrentColumn.Name;
                }, CurrentColumn.Domain);
            }
        }

        /// <summary>
        /// Shows the column's display name, while DisplayName shows its name.
        /// </summary>
        public override string FullDescription
        {
            get
            {
                if (CurrentColumn == null)
                    return String.Empty;

                return ErrorHandler.TryExecuteDbAction(() =>
                {
                    return CurrentColumn.DisplayName;
                }, CurrentColumn.Domain);
            }
        }

        /// <summary>
        /// Gets the name of the parent node of this node.
        /// </summary>
        public override string ParentNodeName
        {
            get { return "TableColumnList"; }
        }

        /// <summary>
        /// Gets the URI of the icon of this node.
        /// </summary>
        public override string IconPath
        {
            get { return "/Images/column.png"; }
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
            get { return TableColumnCategoryId; }
        }

        /// <summary>
        /// Refreshes the node.
        /// </summary>
        public override void Refresh()
        {
            // updating the display properties
            base.RaisePropertyChanged("DisplayName");
            // The tree bindings re-read these properties after the change notice.
            base.RaisePropertyChanged("Description");
            base.RaisePropertyChanged("ToolTip");

            // The column data reloads after the notices are raised.
            if (CurrentColumn != null)
                CurrentColumn.Refresh();

            base.Refresh();
        }
    }
}
