/*
 * Models a table column holding 64-bit integers whose default value and lower and upper bounds are
 * stored in the meta_big_int_columns back-end table. Each of those three properties is fetched on
 * first get through ReadProperty, converted by DbValue.GetBigInteger and cached in its field. A
 * set calls a stored procedure with the column's raw id and the new value, then replaces the
 * cache. Refresh empties the caches after the base refresh, and the static Add and Ensure
 * overloads check the table and hand creation to Table with ColumnType.BigInteger.
 */
using System;
using System.Data.Odbc;

namespace Lormevex.Core
{
    /// <summary>
    /// The Int64? type arguments let a missing default or bound be represented as null.
    /// </summary>
    public sealed class BigIntColumn : Column, IDefaultable<Int64?>, IBoundable<Int64?>
    {
        /// <summary>
        /// Caches for the three properties, where null means not yet read; a property whose stored
        /// value converts to null leaves its field null, so every get of it queries again.
        /// </summary>
        Int64? _defaultValue, _maximum, _minimum;

        // -------------------------------------------------------------------------------

        internal BigIntColumn(Guid columnId, Table table)
            : base(columnId, table)
        {
        }

        /// <summary>
        /// Forwards the shared column attributes to Column unchanged; the big-integer caches start
        /// null and load on first get.
        /// </summary>
        internal BigIntColumn(Guid columnId, Table table,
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
                return ColumnType.BigInteger;
            }
        }

        public override OdbcType ValueOdbcType
        {
            get
            {
                // Row values are bound as Numeric, while the setters below bind bounds and default
                // as Decimal.
                return OdbcType.Numeric;
            }
        }

        // -------------------------------------------------------------------------------

        protected override String BackEndTableName
        {
            get
            {
                // Names the table whose column names, from BigIntegerColumnList.Col, the getters
                // below pass to ReadProperty.
                return Domain.GetObjectFullName(Db.Tables.BigIntegerColumnList.Name);
            }
        }

        public Int64? Maximum
        {
            get
            {
                // First get: _maximum is null, so ReadProperty fetches the maximum column and the
                // assignment stores it; with a stored 100, later gets return 100 without a query
                // until Refresh.
                return _maximum
                    ?? (_maximum = DbValue.GetBigInteger(
                        ReadProperty(Db.Tables.BigIntegerColumnList.Col.Maximum)));
            }

            set
            {
                // The round trip is skipped only when a cached non-null value equals the new one;
                // setting null, or setting anything before the first get, always calls the
                // procedure.
                if (_maximum != null && _maximum == value)
                    return;

                Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    // The doubled braces escape String.Format, giving the ODBC call escape {call
                    // X(?,?)} with X the name returned by GetObjectFullName.
                    cmd.CommandText = String.Format(
                        "{{call {0}(?,?)}}",
                        Domain.GetObjectFullName(Db.Procedures.SetBigIntMaximum));

                    // ODBC binds ? placeholders by position, so the column id must be added before
                    // the value; the parameter names do not decide the binding.
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
                        "a_column_id", OdbcType.Binary, GetRawId()));

                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
                        "a_maximum", OdbcType.Decimal,
                        DbValue.GetDbValue(value)));
                });

                // The cache changes only after ExecuteNonQuery returns; if it throws, the previous
                // cached value stays.
                _maximum = value;
            }
        }

        public Int64? Minimum
        {
            get
            {
                return _minimum
                    ?? (_minimum = DbValue.GetBigInteger(
                        ReadProperty(Db.Tables.BigIntegerColumnList.Col.Minimum)));
            }

            set
            {
                // Same skip-or-call pattern as Maximum, here with the minimum procedure and
                // a_minimum as the second argument.
                if (_minimum != null && _minimum == value)
                    return;

                Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = String.Format(
                        "{{call {0}(?,?)}}",
                        Domain.GetObjectFullName(Db.Procedures.SetBigIntMinimum));

                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
                        "a_column_id", OdbcType.Binary, GetRawId()));

                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
                        "a_minimum", OdbcType.Decimal,
                        DbValue.GetDbValue(value)));
                });

                _minimum = value;
            }
        }

        public Int64? DefaultValue
        {
            get
            {
                return _defaultValue
                    ?? (_defaultValue = DbValue.GetBigInteger(
                        ReadProperty(Db.Tables.BigIntegerColumnList.Col.DefaultValue)));
            }

            set
            {
                // Same rule again: an equal cached non-null default skips the call, anything else
                // goes to the default procedure.
                if (_defaultValue != null && _defaultValue == value)
                    return;

                Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = String.Format(
                        "{{call {0}(?,?)}}",
                        Domain.GetObjectFullName(Db.Procedures.SetBigIntDefault));

                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
                        "a_column_id", OdbcType.Binary, GetRawId()));

                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
                        "a_default_value", OdbcType.Decimal,
                        DbValue.GetDbValue(value)));
                });

                _defaultValue = value;
            }
        }

        // -------------------------------------------------------------------------------

        public override void Refresh()
        {
            // base.Refresh runs first, then all three caches are emptied so the next get of each
            // property reads the store again.
            base.Refresh();

            _defaultValue = null;
            _maximum = _minimum = null;
        }

        // -------------------------------------------------------------------------------

        public static BigIntColumn Add(Table table, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            // The as cast yields null instead of throwing if AddColumn returns a column that is
            // not a BigIntColumn.
            return table.AddColumn(columnName, ColumnType.BigInteger) as BigIntColumn;
        }

        public static BigIntColumn Add(Table table, Guid columnId, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.AddColumn(columnId, columnName, ColumnType.BigInteger) as BigIntColumn;
        }

        /// <summary>
        /// The new modifier hides an inherited Ensure member, so callers naming BigIntColumn get a
        /// typed result.
        /// </summary>
        public static new BigIntColumn Ensure(Table table, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnName, ColumnType.BigInteger) as BigIntColumn;
        }

        /// <summary>
        /// Same as above but with a caller-chosen columnId passed through to EnsureColumn.
        /// </summary>
        public static new BigIntColumn Ensure(Table table, Guid columnId, String columnName)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            return table.EnsureColumn(columnId, columnName, ColumnType.BigInteger) as BigIntColumn;
        }

        // -------------------------------------------------------------------------------
    }
}
