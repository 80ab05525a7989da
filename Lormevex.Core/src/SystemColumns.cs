/*
 * Resolves each system column of one table on demand and keeps it for later calls. Every getter
 * follows the same pattern: on first access it searches the table's Columns for the single column
 * with the expected system name, casts it to the expected column type and stores it in a private
 * field. Later calls return the stored column without searching again. Nothing in this class
 * clears the stored columns once they are set.
 */
using System;
using System.Linq;

namespace Lormevex.Core
{
    /// <summary>
    /// Represents a containter for table's system columns.
    /// </summary>
    public sealed class SystemColumns
    {
        /// <summary>
        /// Table whose Columns are searched by every getter; it is set once in the constructor and
        /// never replaced.
        /// </summary>
        private readonly Table _table;
        /// <summary>
        /// Each cache field starts as null and is filled by its matching getter on the first
        /// successful lookup.
        /// </summary>
        private GuidColumn _idColumn;
        private StringColumn _ownerColumn;
        private StringColumn _createdByColumn;
        private DateTimeColumn _createdOnColumn;
        private StringColumn _updatedByColumn;
        private DateTimeColumn _updatedOnColumn;
        private StringColumn _deletedByColumn;
        private DateTimeColumn _deletedOnColumn;
        private BoolColumn _isActiveColumn;
        private GuidColumn _rowVersionColumn;

        internal SystemColumns(Table table)
        {
            // Checking here lets every getter dereference _table without its own null check.
            if (table == null)
                throw new ArgumentNullException("table");
            
            _table = table;
        }

        /// <summary>
        /// Gets system 'id' column.
        /// </summary>
        public GuidColumn Id
        {
            get
            {
                // Single throws InvalidOperationException when no column, or more than one column,
                // has the name. If the match is not a GuidColumn, the as cast gives null, so null
                // is both stored and returned. The next access then sees an empty cache and
                // searches Columns again.
                return _idColumn ?? (_idColumn = _table.Columns.Single(c => c.Name == DomainConstants.ColumnId) as GuidColumn);
            }
        }

        /// <summary>
        /// Gets system 'owner' column.
        /// </summary>
        public StringColumn Owner
        {
            get
            {
                return _ownerColumn ?? (_ownerColumn = _table.Columns.Single(c => c.Name == DomainConstants.ColumnOwner) as StringColumn);
            }
        }

        /// <summary>
        /// Gets system 'created_by' column.
        /// </summary>
        public StringColumn CreatedBy
        {
            get
            {
                return _createdByColumn ?? (_createdByColumn = _table.Columns.Single(c => c.Name == DomainConstants.ColumnCreatedBy) as StringColumn);
            }
        }

        /// <summary>
        /// Gets system 'created_on' column.
        /// </summary>
        public DateTimeColumn CreatedOn
        {
            get
            {
                return _createdOnColumn ?? (_createdOnColumn = _table.Columns.Single(c => c.Name == DomainConstants.ColumnCreatedOn) as DateTimeColumn);
            }
        }

        /// <summary>
        /// Gets system 'updated_by' column.
        /// </summary>
        public StringColumn UpdatedBy
        {
            get
            {
                // Lookup is by exact name equality, so a column whose name differs only in letter
                // case is not matched and Single throws.
                return _updatedByColumn ?? (_updatedByColumn = _table.Columns.Single(c => c.Name == DomainConstants.ColumnUpdatedBy) as StringColumn);
            }
        }

        /// <summary>
        /// Gets system 'updated_on' column.
        /// </summary>
        public DateTimeColumn UpdatedOn
        {
            get
            {
                return _updatedOnColumn ?? (_updatedOnColumn = _table.Columns.Single(c => c.Name == DomainConstants.ColumnUpdatedOn) as DateTimeColumn);
            }
        }

        /// <summary>
        /// Gets system 'deleted_by' column.
        /// </summary>
        public StringColumn DeletedBy
        {
            get
            {
                return _deletedByColumn ?? (_deletedByColumn = _table.Columns.Single(c => c.Name == DomainConstants.ColumnDeletedBy) as StringColumn);
            }
        }

        /// <summary>
        /// Gets system 'deleted_on' column.
        /// </summary>
        public DateTimeColumn DeletedOn
        {
            get
            {
                return _deletedOnColumn ?? (_deletedOnColumn = _table.Columns.Single(c => c.Name == DomainConstants.ColumnDeletedOn) as DateTimeColumn);
            }
        }

        /// <summary>
        /// Gets system 'is_active' column.
        /// </summary>
        public BoolColumn IsActive
        {
            get
            {
                return _isActiveColumn ?? (_isActiveColumn = _table.Columns.Single(c => c.Name == DomainConstants.ColumnIsActive) as BoolColumn);
            }
        }

        /// <summary>
        /// Gets system 'row_version' column.
        /// </summary>
        public GuidColumn RowVersion
        {
            get
            {
                // As in the other getters, a match of the wrong column type returns null instead
                // of throwing, and it is not kept as a cached result.
                return _rowVersionColumn ?? (_rowVersionColumn = _table.Columns.Single(c => c.Name == DomainConstants.ColumnRowVersion) as GuidColumn);
            }
        }
    }
}
