using System;
using System.Data.Odbc;

namespace Lormevex.Core
{
    /// <summary>
    /// Long text column with no default or bounds; only its type, value binding and metadata table
    /// differ from the base column.
    /// </summary>
    public sealed class TextColumn : Column
    {
        internal TextColumn(Guid columnId, Table table)
            : base(columnId, table)
        {
        }

        internal TextColumn(Guid columnId, Table table,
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
                return ColumnType.Text;
            }
        }

        public override OdbcType ValueOdbcType
        {
            get
            {
                // Values are bound as NText, the ODBC type for long text.
                return OdbcType.NText;
            }
        }

        // -------------------------------------------------------------------------------

        protected override String BackEndTableName
        {
            get
            {
                // Properties of this column kind are read from the text column list table.
                return Domain.GetObjectFullName(Db.Tables.TextColumnList.Name);
            }
        }

        // -------------------------------------------------------------------------------

        public static TextColumn Add(Table table, String columnName)
        {
            // A null table is rejected before any call is made on it.
            if (table == null)
                throw new ArgumentNullException("table");

            // The as cast yields null if the returned column is not a TextColumn.
            return table.AddColumn(columnName, ColumnType.Text) as TextColumn;
        }

        public static TextColumn Add(Table table, Guid columnId, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.AddColumn(columnId, columnName, ColumnType.Text) as TextColumn;
        }

        public static new TextColumn Ensure(Table table, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnName, ColumnType.Text) as TextColumn;
        }

        public static new TextColumn Ensure(Table table, Guid columnId, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnId, columnName, ColumnType.Text) as TextColumn;
        }

        // -------------------------------------------------------------------------------
    }
}
