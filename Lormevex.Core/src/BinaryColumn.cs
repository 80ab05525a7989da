/*
 * Models a table column holding binary data, typed as ColumnType.Binary, with values bound as
 * OdbcType.Image and meta_binary_columns as its back-end table. It adds no properties or cached
 * state of its own, so behaviour beyond these overrides comes from Column. The static Add and
 * Ensure overloads check the table and ask Table to create or ensure a Binary column.
 */
using System;
using System.Data.Odbc;

namespace Lormevex.Core
{
    /// <summary>
    /// Declares no fields, so there is no type-specific cache and no Refresh override.
    /// </summary>
    public sealed class BinaryColumn : Column
    {
        internal BinaryColumn(Guid columnId, Table table)
            : base(columnId, table)
        {
        }

        internal BinaryColumn(Guid columnId, Table table,
            String columnName,
            String displayName,
            String description,
            Boolean isNotNull, Int32 orderIndex, Int32 customizationlevel)
            : base(columnId, table,
                columnName, displayName, description, isNotNull, orderIndex,
                customizationlevel)
        {
        }

        // -------------------------------------------------------------------------------

        public override ColumnType ColumnType
        {
            get
            {
                return ColumnType.Binary;
            }
        }

        public override OdbcType ValueOdbcType
        {
            get
            {
                return OdbcType.Image;
            }
        }

        // -------------------------------------------------------------------------------

        protected override String BackEndTableName
        {
            get
            {
                // Db.Tables.BinaryColumnList defines only Name and no column names, matching the
                // absence of readable properties here.
                return Domain.GetObjectFullName(Db.Tables.BinaryColumnList.Name);
            }
        }

        // -------------------------------------------------------------------------------

        public static BinaryColumn Add(Table table, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            // A null result means AddColumn returned a column of another type, because as does not
            // throw.
            return table.AddColumn(columnName, ColumnType.Binary) as BinaryColumn;
        }

        public static BinaryColumn Add(Table table, Guid columnId, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.AddColumn(columnId, columnName, ColumnType.Binary) as BinaryColumn;
        }

        /// <summary>
        /// The new modifier hides an inherited Ensure so the result is typed as BinaryColumn; the
        /// columnId overload below behaves the same.
        /// </summary>
        public static new BinaryColumn Ensure(Table table, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnName, ColumnType.Binary) as BinaryColumn;
        }

        public static new BinaryColumn Ensure(Table table, Guid columnId, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnId, columnName, ColumnType.Binary) as BinaryColumn;
        }

        // -------------------------------------------------------------------------------
    }
}
