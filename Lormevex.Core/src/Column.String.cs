using System;
using System.Data.Common;
using System.Data.Odbc;

namespace Lormevex.Core
{
    /// <summary>
    /// Represents a string column definition within the meta-data language.
    /// </summary>
    /// <remarks>The <see cref="StringColumn"/> class provides functionality of working with string column
    /// definitions within the meta-data language.
    /// Create an instance of this class using the <see cref="Database.GetColumn"/> method.</remarks>
    public sealed class StringColumn : Column, IDefaultable<string>
    {
        /// <summary>
        /// Represents a string maximum length allowed.
        /// </summary>
        public const int StringColumnMaxLength = 2000;

        /// <summary>
        /// For both fields, null marks "not read yet" as well as "nothing stored", so an unset
        /// default or length is re-read from the database on each get.
        /// </summary>
        private string _defaultValue;
        private int? _maxLength;

        internal StringColumn(Guid columnId, Table table) : base(columnId, table) { }

        internal StringColumn(Guid columnId, Table table, string columnName, string displayName, string description, bool isNotNull, 
            int orderIndex, int customizationlevel) : 
            base(columnId, table, columnName, displayName, description, isNotNull, orderIndex, customizationlevel) { }

        /// <summary>
        /// Gets the <see cref="Core.ColumnType.String"/>.
        /// </summary>
        public override ColumnType ColumnType { get { return ColumnType.String; } }

        /// <summary>
        /// Gets the <see cref="System.Data.Odbc.OdbcType.NVarChar"/>.
        /// </summary>
        public override OdbcType ValueOdbcType { get { return OdbcType.NVarChar; } }

        /// <summary>
        /// Gets or sets the maximum allowed string length.
        /// </summary>
        /// <exception cref="ArgumentException">The value specified is too long or too short. -or- The target column
        /// cannot have its maximum length specified. -or- Internal database error occurred.</exception>
        /// <exception cref="NotSupportedException">This operation requires the '<see cref="Core.ColumnInfo.CanModifyStringMaxLength"/>' capability.</exception>
        /// <exception cref="InvalidOperationException">The target column is associated with another object. -or- Internal
        /// database error occurred.</exception>
        public int? MaxLength
        {
            get
            {
                //cached?
                if (_maxLength != null)
                    return _maxLength;

                //refresh this instance
                return _maxLength = DbValue.GetInteger(ReadProperty("max_length"));
            }
            set
            {
                // Skipped only when the cache holds a non-null equal value. Null, or a value set
                // before any get, always reaches the range checks and the procedure.
                if (_maxLength != null && _maxLength == value)
                    return;

                // The allowed range is 0 to StringColumnMaxLength inclusive, so 0 and 2000 pass
                // while -1 and 2001 throw. Lifted comparisons with null are false, so null passes
                // both checks and is sent as a null length.
                if (value > StringColumnMaxLength)
                    throw new ArgumentException("String column maximum length is too long.");
                if (value < 0)
                    throw new ArgumentException("String column maximum length cannot be negative.");

                // The cache changes only after the procedure returns, so a rejected length leaves
                // the old cached value.
                Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_string_max_length"));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));
                    // The length is bound as Decimal, the same way the reference-checking flag is
                    // sent.
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_max_length", OdbcType.Decimal, DbValue.GetDbValue(value)));
                });

                //update
                _maxLength = value;
            }
        }

        protected override string BackEndTableName { get { return Domain.GetObjectFullName("meta_string_columns"); } }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        /// <exception cref="ArgumentException">The value specified is too long. -or- The target column
        /// cannot have its default value specified. -or- Internal database error occurred.</exception>
        /// <exception cref="NotSupportedException">This operation requires the '<see cref="Core.ColumnInfo.CanChangeColumnDefault"/>' capability.</exception>
        /// <exception cref="InvalidOperationException">This operation cannot be performed on the target column. -or- Internal
        /// database error occurred.</exception>
        public string DefaultValue
        {
            get
            {
                //cached?
                if (_defaultValue != null)
                    return _defaultValue;

                //refresh this instance
                return _defaultValue = DbValue.GetString(ReadProperty("default_value"));
            }
            set
            {
                // Values are trimmed before comparing and storing. "  abc " is saved as "abc", and
                // an all-white-space value becomes an empty string rather than null.
                if (value != null)
                    value = value.Trim();

                // An empty or null cache never short-circuits, so writing "" or null always calls
                // the procedure. Only an equal non-empty cached value skips it.
                if (!string.IsNullOrEmpty(_defaultValue) && _defaultValue == value)
                    return;

                // The cache takes the trimmed value only after the procedure returns. A rejected
                // default leaves the old cached value.
                Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_string_default"));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_default_value", OdbcType.NVarChar, DbValue.GetDbValue(value)));
                });

                //update
                _defaultValue = value;
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            // Both caches are reset so that the next get of either property reads the database
            // again.
            _defaultValue = null;
            _maxLength = null;
        }

        /// <summary>
        /// Adds a new string column with an automatically generated column identifier, or lookups an existing string column
        /// matching the specified column name.
        /// </summary>
        /// <param name="table">A table to add a string column to.</param>
        /// <param name="columnName">A column name to add.</param>
        /// <returns>An existing or a new string column instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="table"/> is null a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException">An existing column does not match the specified criteria.</exception>
        public static StringColumn Add(Table table, string columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            // The cast uses as, so if the returned column is not a StringColumn the result is null
            // rather than an exception.
            return table.AddColumn(columnName, ColumnType.String) as StringColumn;
        }

        /// <summary>
        /// Adds a new string column with the specified column identifier, or lookups an existing string column
        /// matching the specified criteria.
        /// </summary>
        /// <param name="table">A table to add a string column to.</param>
        /// <param name="columnId">A column identifier to add.</param>
        /// <param name="columnName">A column name to add.</param>
        /// <returns>An existing or a new string column instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="table"/> is null a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException">An existing column does not match the specified criteria.</exception>
        public static StringColumn Add(Table table, Guid columnId, string columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.AddColumn(columnId, columnName, ColumnType.String) as StringColumn;
        }

        /// <summary>
        /// Ensures that a string column with the specified column name exists, in order to create a new
        /// string column with an automatically generated column identifier or return an existing string column
        /// instance matching the column name.
        /// </summary>
        /// <param name="table">A table to add or lookup a string column to.</param>
        /// <param name="columnName">A column name to add or lookup.</param>
        /// <returns>An existing or a newly created string column instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="table"/> is null a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException">An existing column does not match the specified criteria.</exception>
        public static StringColumn Ensure(Table table, string columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnName, ColumnType.String) as StringColumn;
        }

        /// <summary>
        /// Ensures that a string column with the specified column identifier and column name exists, in order
        /// to create a new string column with the specified column identifier or return an existing string column
        /// instance matching the column identifier and the column name.
        /// </summary>
        /// <param name="table">A table to add or lookup a string column to.</param>
        /// <param name="columnId">A column identifier to add or lookup.</param>
        /// <param name="columnName">A column name to add or lookup.</param>
        /// <returns>An existing or a newly created string column instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="table"/> is null a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="ArgumentException">An existing column does not match the specified criteria.</exception>
        public static StringColumn Ensure(Table table, Guid columnId, string columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnId, columnName, ColumnType.String) as StringColumn;
        }
    }
}
