/*
 * Models a table column holding Boolean values that are stored and bound as integers. Its default
 * is kept in meta_bool_columns. The getter reads it through ReadProperty as an integer, converts
 * it to Boolean? and caches it, and the setter maps true to 1 and false to 0 before calling the
 * default procedure, then updates the cache. Value applies the same 1/0 mapping to row values
 * before Column builds them, Refresh clears the cached default, and Add and Ensure check the table
 * and ask Table for a Boolean column.
 */
using System;
using System.Data.Odbc;

namespace Lormevex.Core
{
    public sealed class BoolColumn : Column, IDefaultable<Boolean?>
    {
        /// <summary>
        /// Null means not yet read, and also stays null when no default is stored, so each get then
        /// queries again.
        /// </summary>
        Boolean? _defaultValue;

        // -------------------------------------------------------------------------------

        internal BoolColumn(Guid columnId, Table table)
            : base(columnId, table)
        {
        }

        internal BoolColumn(Guid columnId, Table table,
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
                return ColumnType.Boolean;
            }
        }

        public override OdbcType ValueOdbcType
        {
            get
            {
                // Booleans travel as Int, matching the 1/0 mapping in DefaultValue and Value.
                return OdbcType.Int;
            }
        }

        // -------------------------------------------------------------------------------

        protected override String BackEndTableName
        {
            get
            {
                return Domain.GetObjectFullName(Db.Tables.BooleanColumnList.Name);
            }
        }

        public Boolean? DefaultValue
        {
            get
            {
                // Two steps: the stored value is first read as an integer, then turned into
                // Boolean?, and the result is cached.
                return _defaultValue
                    ?? (_defaultValue = DbValue.GetBoolean(
                        DbValue.GetInteger(ReadProperty(Db.Tables.BooleanColumnList.Col.DefaultValue))));
            }

            set
            {
                // An equal cached non-null default skips the call; null or an unread cache always
                // reaches the procedure.
                if (_defaultValue != null && _defaultValue == value)
                    return;

                Int32? intValue = null;

                // true gives 1, false gives 0, and null stays null, so clearing the default sends
                // a null value.
                if (value != null)
                    intValue = (value == true ? 1 : 0);

                Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = String.Format(
                        "{{call {0}(?,?)}}",
                        Domain.GetObjectFullName(Db.Procedures.SetBoolDefault));

                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
                        "a_column_id", OdbcType.Binary, GetRawId()));

                    // The Int32? is bound as Decimal and added second, because ODBC binds the ?
                    // placeholders by position after the column id.
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
                        "a_default_value", OdbcType.Decimal,
                        DbValue.GetDbValue(intValue)));
                });

                // The cache keeps the Boolean form, not the integer sent, and changes only if the
                // call returned.
                _defaultValue = value;
            }
        }

        // -------------------------------------------------------------------------------

        public override ColumnValue Value(object columnValue)
        {
            // A boxed true becomes 1 and false becomes 0 before the base builds the ColumnValue;
            // any other object, null included, passes through unchanged.
            if (columnValue is Boolean)
                return base.Value((Boolean)columnValue ? 1 : 0);

            return base.Value(columnValue);
        }

        // -------------------------------------------------------------------------------

        public override void Refresh()
        {
            base.Refresh();

            // Cleared after base.Refresh so the next DefaultValue get reads the store again.
            _defaultValue = null;
        }

        // -------------------------------------------------------------------------------

        public static BoolColumn Add(Table table, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.AddColumn(columnName, ColumnType.Boolean) as BoolColumn;
        }

        public static BoolColumn Add(Table table, Guid columnId, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.AddColumn(columnId, columnName, ColumnType.Boolean) as BoolColumn;
        }

        public static new BoolColumn Ensure(Table table, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            // The as cast gives null rather than an exception if EnsureColumn returns a
            // non-Boolean column.
            return table.EnsureColumn(columnName, ColumnType.Boolean) as BoolColumn;
        }

        public static new BoolColumn Ensure(Table table, Guid columnId, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnId, columnName, ColumnType.Boolean) as BoolColumn;
        }

        // -------------------------------------------------------------------------------
    }
}
