namespace Lormevex.Core
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Provides extensions for the <see cref="Table"/> class that allow reading all table rows matching a condition.
    /// </summary>
    public static class TableReadAllWhereOperations
    {
        /// <summary>
        /// Reads values of the specified table columns from all rows matching a condition.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="source">The <see cref="DataSource"/> value that indicates the table to read rows from.</param>
        /// <param name="whereColumn"><para>A <see cref="ColumnValue"/> pair that specifies the column that compared against its value.</para>
        /// <para>The ColumnValue.Value property should not be set to <see langword="null"/>.</para></param>
        /// <param name="readAction">The delegate of the <see cref="Action"/> class that denotes a method that is called for each row.</param>.
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns to be read.</para>
        /// <para>ColumnValue.Value property should be set to <see langword="null"/>.</para></param>
        private static void ReadAllRowsWhereImplementation(Table table, DataSource source, ColumnValue whereColumn, Action readAction, params ColumnValue[] values)
        {
            // This check is here too because the other public overload passes its arguments
            // straight through without checks.
            if (whereColumn == null)
            {
                throw new ArgumentNullException("whereColumn");
            }

            // At least one column is required, because an empty list would produce invalid SQL.
            if (values == null || values.Length == 0)
            {
                throw new ArgumentException("No table columns to be read were specified.");
            }

            string tableName = table.GetDataSourceName(source);

            // A comma is added before every name except the first. For example, columns a and b
            // give "a,b".
            StringBuilder columnList = new StringBuilder(string.Empty);
            values.ToList().ForEach(pair =>
                    columnList.Append(columnList.Length != 0 ? "," : string.Empty).Append(pair.ColumnName));

            table.Domain.DbAccess.ExecuteReader(cmd =>
                {
                    // Only equality on a single column is supported. A null value gives "col =
                    // NULL", which in SQL matches no rows.
                    cmd.CommandText = string.Format("select {0} from {1} where {2}=?", columnList, tableName, whereColumn.ColumnName);

                    // The value is passed raw, without going through DbValue.GetDbValue as the
                    // update and insert code does.
                    cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("where_value", whereColumn.Column.ValueOdbcType, whereColumn.Value));
                },
                reader =>
                {
                    // The pairs are overwritten for every row, so the callback must copy any
                    // values it keeps.
                    foreach (ColumnValue pair in values.ToList())
                    {
                        pair.Value = reader[pair.ColumnName];
                    }

                    if (readAction != null)
                    {
                        readAction();
                    }
                });
        }

        /// <summary>
        /// Reads values of the specified table columns from all rows matching a condition.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="whereColumn"><para>A <see cref="ColumnValue"/> pair that specifies the column that compared against its value.</para>
        /// <para>The ColumnValue.Value property should not be set to <see langword="null"/>.</para></param>
        /// <param name="readAction">The delegate of the <see cref="Action"/> class that denotes a method that is called for each row.</param>.
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns to be read.</para>
        /// <para>ColumnValue.Value property should be set to <see langword="null"/>.</para></param>
        public static void ReadAllRowsWhere(this Table table, ColumnValue whereColumn, Action readAction, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (whereColumn == null)
            {
                throw new ArgumentNullException("whereColumn");
            }

            // This overload reads from the user view.
            ReadAllRowsWhereImplementation(table, DataSource.UserView, whereColumn, readAction, values);
        }

        /// <summary>
        /// Reads values of the specified table columns from all rows matching a condition.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="source">The <see cref="DataSource"/> value that indicates the table to read rows from.</param>
        /// <param name="whereColumn"><para>A <see cref="ColumnValue"/> pair that specifies the column that compared against its value.</para>
        /// <para>The ColumnValue.Value property should not be set to <see langword="null"/>.</para></param>
        /// <param name="readAction">The delegate of the <see cref="Action"/> class that denotes a method that is called for each row.</param>.
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns to be read.</para>
        /// <para>ColumnValue.Value property should be set to <see langword="null"/>.</para></param>
        public static void ReadAllRowsWhere(this Table table, DataSource source, ColumnValue whereColumn, Action readAction, params ColumnValue[] values)
        {
            // This overload does no null check on the table, so a null table fails later when it
            // is used.
            ReadAllRowsWhereImplementation(table, source, whereColumn, readAction, values);
        }
    }
}
