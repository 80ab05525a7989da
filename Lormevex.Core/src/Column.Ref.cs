using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;

namespace Lormevex.Core
{
    /// <summary>
    /// Represents a reference column definition within the meta-data language.
    /// </summary>
    /// <remarks>The <see cref="RefColumn"/> class provides functionality of working with reference column
    /// definitions within the meta-data language.
    /// Create an instance of this class using the <see cref="Database.GetColumn"/> method.</remarks>
    public sealed class RefColumn : Column, IDefaultable<Guid?>
    {
        /// <summary>
        /// Null means both "not read yet" and "no default", so a column without a default goes back
        /// to the database on every get.
        /// </summary>
        private Guid? _defaultValue;

        internal RefColumn(Guid columnId, Table table) : base(columnId, table) { }

        internal RefColumn(Guid columnId, Table table, string columnName, string displayName, string description,
            bool isNotNull, int orderIndex, int customizationlevel) : 
            base(columnId, table, columnName, displayName, description, isNotNull, orderIndex, customizationlevel) { }

        /// <summary>
        /// Gets the <see cref="Core.ColumnType.Reference"/>.
        /// </summary>
        public override ColumnType ColumnType { get { return ColumnType.Reference; } }

        /// <summary>
        /// Gets the <see cref="System.Data.Odbc.OdbcType.Binary"/>.
        /// </summary>
        public override OdbcType ValueOdbcType { get { return OdbcType.Binary; } }

        /// <summary>
        /// Gets a collection of targets that this column references.
        /// </summary>
        /// <exception cref="ArgumentException">Internal database error occurred.</exception>
        /// <exception cref="NotSupportedException">This operation requires the '<see cref="Core.ColumnInfo.CanModifyColumnTargets"/>' capability.</exception>
        public ICollection<RefTarget> Targets
        {
            get
            {
                // A fresh list is built on every get. Adding to it or removing from it changes
                // nothing stored; use AddTarget and DeleteTarget instead.
                var resultList = new List<RefTarget>();

                Domain.DbAccess.ExecuteReader(cmd =>
                {
                    // Only fixed column and table names are formatted into the text, and the
                    // column id goes in as a parameter. ODBC binds ? placeholders by position, so
                    // parameters must be added in placeholder order.
                    cmd.CommandText = string.Format("select {0} from {1} where {2}=?", "ref_table_id", Domain.GetObjectFullName("meta_ref_targets"), "column_id");
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, GetRawId()));

                }, reader => {

                    // Rows whose ref_table_id reads as null are skipped rather than producing a
                    // target without a table. Each target gets a new Table built from the id, not
                    // a shared instance.
                    var targetTableId = DbValue.GetGuid(reader, "ref_table_id");
                    if (targetTableId != null)
                        resultList.Add(new RefTarget(this, new Table(targetTableId.Value, Domain)));
                });

                return resultList;
            }
        }

        protected override string BackEndTableName { get { return Domain.GetObjectFullName("meta_ref_columns"); } }

        /// <summary>
        /// Gets or sets a default value.
        /// </summary>
        /// <exception cref="ArgumentException">The specified value does not correspond to any identifier currently
        /// used within the domain. -or- The target column cannot have its default value specified. -or- Internal database error occurred.</exception>
        /// <exception cref="NotSupportedException">This operation requires the '<see cref="Core.ColumnInfo.CanChangeColumnDefault"/>' capability.</exception>
        /// <exception cref="InvalidOperationException">This operation cannot be performed on the target column. -or- Internal database error occurred.</exception>
        public Guid? DefaultValue
        {
            get
            {
                //cached?
                if (_defaultValue != null)
                    return _defaultValue;

                //refresh this instance
                return _defaultValue = DbValue.GetGuid(ReadProperty("default_value"));
            }
            set
            {
                // The call is skipped only when a non-null cached value equals the new one.
                // Setting null, or setting any value before the getter has cached one, always
                // calls the procedure.
                if (_defaultValue != null && _defaultValue == value)
                    return;

                // A Guid is sent in its ToByteArray form, the same encoding Value uses for Guid
                // arguments, so defaults and written values share one byte layout.
                var byteValue = value != null ? value.Value.ToByteArray() : null;
                // The cache is updated only after the procedure returns. If it throws, the
                // previous cached value stays.
                Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_ref_default"));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_default_value", OdbcType.Binary, DbValue.GetDbValue(byteValue)));
                });

                //update
                _defaultValue = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether reference checking is enabled on the target column, which
        /// ensures that all references are valid through the entire period they are used.
        /// </summary>
        /// <value>true if reference checking is enabled on the target column; otherwise, false.</value>
        /// <exception cref="ArgumentException">Internal database error occurred.</exception>
        /// <exception cref="NotSupportedException">This operation requires the '<see cref="Core.ColumnInfo.CanEnableReferenceChecking"/>' capability.</exception>
        /// <exception cref="InvalidOperationException">This operation cannot be performed on the target column. -or- Internal database error occurred.</exception>
        public bool HasReferenceChecking
        {
            get
            {
                // A null read is reported as false.
                return DbValue.GetBoolean(ReadProperty("ref_checking")) ?? false;
            }
            set
            {
                // Unlike DefaultValue this property is not cached. Every get reads the database,
                // and every set calls the procedure even when the value is unchanged.
                Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_ref_checking"));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));
                    // The flag is bound as a Decimal 1 or 0, not as a boolean type.
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_ref_checking", OdbcType.Decimal, value ? 1 : 0));
                });
            }
        }

        /// <summary>
        /// Returns a reference target entity with the specified table identifier represented by the <see cref="Core.RefTarget.RefTable"/> 
        /// property. If the target entity does not exist, it returns null.
        /// </summary>
        /// <param name="referencedTable">A referenced table to lookup.</param>
        /// <returns>A reference target entity instance or null.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="referencedTable"/> is null.</exception>
        /// <exception cref="ArgumentException">The specified parameter value does not correspond to any identifier
        /// currently used within the domain.</exception>
        public RefTarget GetTarget(Table referencedTable)
        {
            if (referencedTable == null)
                throw new ArgumentNullException("referencedTable");

            // Stays null unless the reader yields a row. The row callback runs once per row, so
            // any matching row produces a target.
            RefTarget result = null;
            Domain.DbAccess.ExecuteReader(cmd => {

                // Only existence is checked. The returned target wraps the caller's Table instance
                // rather than one loaded from the row.
                cmd.CommandText = string.Format("select 1 from {0} where {1}=? and {2}=?", Domain.GetObjectFullName("meta_ref_targets"), "column_id", "ref_table_id");
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, GetRawId()));
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("ref_table_id", OdbcType.Binary, referencedTable.GetRawId()));

            }, reader => { result = new RefTarget(this, referencedTable); });
            return result;
        }

        /// <summary>
        /// Adds a new reference target entity to this reference column instance, in order to specify which
        /// table containing this reference column can be referenced by the target column.
        /// </summary>
        /// <param name="referencedTable">A referenced table to add.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="referencedTable"/> is null.</exception>
        /// <exception cref="ArgumentException">The specified parameter value does not correspond to any identifier
        /// currently used within the domain.</exception>
        /// <exception cref="NotSupportedException">This operation requires the '<see cref="Core.ColumnInfo.CanModifyColumnTargets"/>' capability.</exception>
        /// <exception cref="InvalidOperationException">This operation cannot be performed on the target column. -or-
        /// The target column already is an ownership reference column.</exception>
        /// <exception cref="InvalidOperationException">The identifier used by the <paramref name="referencedTable"/> parameter is equal to
        /// an identifier used by the target column (both the reference column and the referenced table CANNOT be the same).</exception>
        public RefTarget AddTarget(Table referencedTable)
        {
            if (referencedTable == null)
                throw new ArgumentNullException("referencedTable");

            // Any failure in the procedure propagates, so a target is returned only after the call
            // succeeds. The result is built locally, not re-read.
            Domain.DbAccess.ExecuteNonQuery(cmd => {

                cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_add_ref_target"));
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_ref_table_id", OdbcType.Binary, referencedTable.GetRawId()));
            });
            return new RefTarget(this, referencedTable);
        }

        /// <summary>
        /// Deletes a specific reference target entity from this reference column instance.
        /// </summary>
        /// <param name="refTarget">A reference target to delete.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="refTarget"/> is null.</exception>
        /// <exception cref="ArgumentException">The specified parameter value does not correspond to any identifier
        /// currently used within the domain.</exception>
        /// <exception cref="NotSupportedException">This operation requires the '<see cref="Core.ColumnInfo.CanDeleteColumnTargets"/>' capability.</exception>
        /// <exception cref="InvalidOperationException">This operation cannot be performed on the target column. -or-
        /// This operation on the target table is forbidden.</exception>
        public void DeleteTarget(RefTarget refTarget)
        {
            if (refTarget == null)
                throw new ArgumentNullException("refTarget");

            // Only the target's table is used here. The column id always comes from this instance,
            // not from the column refTarget was created for.
            DeleteTarget(refTarget.RefTable);
        }

        /// <summary>
        /// Deletes a specific reference target entity from this reference column instance.
        /// </summary>
        /// <param name="referencedTable">A reference target table to delete.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="referencedTable"/> is null.</exception>
        /// <exception cref="ArgumentException">The specified parameter value does not correspond to any identifier
        /// currently used within the domain.</exception>
        /// <exception cref="NotSupportedException">This operation requires the '<see cref="Core.ColumnInfo.CanDeleteColumnTargets"/>' capability.</exception>
        /// <exception cref="InvalidOperationException">This operation cannot be performed on the target column. -or-
        /// This operation on the target table is forbidden.</exception>
        public void DeleteTarget(Table referencedTable)
        {
            if (referencedTable == null)
                throw new ArgumentNullException("referencedTable");

            Domain.DbAccess.ExecuteNonQuery(cmd =>
            {
                cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_delete_ref_target"));
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_ref_table_id", OdbcType.Binary, referencedTable.GetRawId()));
            });
        }

        /// <summary>
        /// Creates a new column value instance.
        /// </summary>
        /// <param name="columnValue">A value to create a new column value of.</param>
        /// <returns>A new column value instance representing the reference column identifier.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="columnValue"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentException"><paramref name="columnValue"/> is not one of the valid values described
        /// in the <see cref="ColumnValue"/> definition.</exception>
        public override ColumnValue Value(object columnValue)
        {
            // A Guid becomes its ToByteArray form to match the Binary ODBC type of this column.
            // Every other value, byte arrays included, passes through unchanged for ColumnValue to
            // check.
            if (columnValue is Guid)
                return new ColumnValue(this, ((Guid)columnValue).ToByteArray());
            return new ColumnValue(this, columnValue);
        }

        /// <summary>
        /// Runs before removal. Only the NOT NULL flag is reset here, and it is assigned only when
        /// currently set.
        /// </summary>
        protected override void PrepareForRemoving()
        {
            // reset NOT NULL flag to false
            if (IsNotNull)
                IsNotNull = false;
        }

        public override void Refresh()
        {
            base.Refresh();
            // Clearing the cache makes the next DefaultValue get read the database again.
            // HasReferenceChecking and Targets are never cached, so they need no reset.
            _defaultValue = null;
        }

        /// <summary>
        /// Adds a new reference column with an automatically generated column identifier, or lookups an existing reference column
        /// matching the specified column name.
        /// </summary>
        /// <param name="table">A table to add a reference column to.</param>
        /// <param name="columnName">A column name to add.</param>
        /// <returns>An existing or a new reference column instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="table"/> is null a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException">An existing column does not match the specified criteria.</exception>
        public static RefColumn Add(Table table, string columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            // The cast uses as, so if the returned column is not a RefColumn the result is null
            // rather than an InvalidCastException.
            return table.AddColumn(columnName, ColumnType.Reference) as RefColumn;
        }

        /// <summary>
        /// Adds a new reference column with the specified column identifier, or lookups an existing reference column
        /// matching the specified criteria.
        /// </summary>
        /// <param name="table">A table to add a reference column to.</param>
        /// <param name="columnId">A column identifier to add.</param>
        /// <param name="columnName">A column name to add.</param>
        /// <returns>An existing or a new reference column instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="table"/> is null a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException">An existing column does not match the specified criteria.</exception>
        public static RefColumn Add(Table table, Guid columnId, string columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.AddColumn(columnId, columnName, ColumnType.Reference) as RefColumn;
        }

        /// <summary>
        /// Ensures that a reference column with the specified column name exists, in order to create a new
        /// reference column with an automatically generated column identifier or return an existing reference column
        /// instance matching the column name.
        /// </summary>
        /// <param name="table">A table to add or lookup a reference column to.</param>
        /// <param name="columnName">A column name to add or lookup.</param>
        /// <returns>An existing or a newly created reference column instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="table"/> is null a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException">An existing column does not match the specified criteria.</exception>
        public static RefColumn Ensure(Table table, string columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnName, ColumnType.Reference) as RefColumn;
        }

        /// <summary>
        /// Ensures that a reference column with the specified column identifier and column name exists, in order
        /// to create a new reference column with the specified column identifier or return an existing reference column
        /// instance matching the column identifier and the column name.
        /// </summary>
        /// <param name="table">A table to add or lookup a reference column to.</param>
        /// <param name="columnId">A column identifier to add or lookup.</param>
        /// <param name="columnName">A column name to add or lookup.</param>
        /// <returns>An existing or a newly created reference column instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="table"/> is null a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException">An existing column does not match the specified criteria.</exception>
        public static RefColumn Ensure(Table table, Guid columnId, string columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnId, columnName, ColumnType.Reference) as RefColumn;
        }
    }
}
