namespace Lormevex.Core
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Provides extensions for the <see cref="Table"/> class that allow reading all table rows.
    /// </summary>
    public static class TableReadAllOperations
    {
        /// <summary>
        /// <para>Reads values of the specified table columns from all rows of a table.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="source">The <see cref="DataSource"/> value that indicates the table to read rows from.</param>
        /// <param name="readAction"><para>The delegate of the <see cref="Action"/> class that denotes a method that is called for each row.</para>
        /// <para>The actual row values can be retrieved from the relevant <paramref name="values"/> items' <see cref="ColumnValue.Value"/> property.</para></param>.
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns to be read.</para>
        /// <para>ColumnValue.Value property should be set to <see langword="null"/>.</para></param>
        private static void ReadAllRowsImplementation(Table table, DataSource source, Action readAction, params ColumnValue[] values)
        {
            // At least one column is required, because an empty list would produce invalid SQL
            // like "select  from".
            if (values == null || values.Length == 0)
            {
                throw new ArgumentException("No table columns to be read were specified.");
            }

            // The data source decides which object the rows are read from.
            string tableName = table.GetDataSourceName(source);

            // A comma is added before every name except the first. For example, columns a and b
            // give "a,b".
            StringBuilder columnList = new StringBuilder(string.Empty);
            values.ToList().ForEach(pair =>
                    columnList.Append(columnList.Length != 0 ? "," : string.Empty).Append(pair.ColumnName));

            table.Domain.DbAccess.ExecuteReader(cmd =>
                {
                    cmd.CommandText = string.Format("select {0} from {1}", columnList, tableName);
                },
                reader =>
                {
                    // The same ColumnValue instances are overwritten for every row, so the
                    // callback must read or copy them before the next row arrives.
                    foreach (ColumnValue pair in values.ToList())
                    {
                        // Values are read by column name, so a name the query does not return
                        // makes the reader throw an exception.
                        pair.Value = reader[pair.ColumnName];
                    }

                    // A null callback is allowed; the rows are still read into the pairs.
                    if (readAction != null)
                    {
                        readAction();
                    }
                });
        }

        /// <summary>
        /// <para>Reads values of the specified table columns from all rows of a table.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="readAction"><para>The delegate of the <see cref="Action"/> class that denotes a method that is called for each row.</para>
        /// <para>The actual row values can be retrieved from the relevant <paramref name="values"/> items' <see cref="ColumnValue.Value"/> property.</para></param>.
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns to be read.</para>
        /// <para>ColumnValue.Value property should be set to <see langword="null"/>.</para></param>
        public static void ReadAllRows(this Table table, Action readAction, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // This overload reads from the user view.
            ReadAllRowsImplementation(table, DataSource.UserView, readAction, values);
        }

        /// <summary>
        /// <para>Reads values of the specified table columns from all rows of a table.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="source">The <see cref="DataSource"/> value that indicates the table to read rows from.</param>
        /// <param name="readAction"><para>The delegate of the <see cref="Action"/> class that denotes a method that is called for each row.</para>
        /// <para>The actual row values can be retrieved from the relevant <paramref name="values"/> items' <see cref="ColumnValue.Value"/> property.</para></param>.
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns to be read.</para>
        /// <para>ColumnValue.Value property should be set to <see langword="null"/>.</para></param>
        public static void ReadAllRows(this Table table, DataSource source, Action readAction, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            ReadAllRowsImplementation(table, source, readAction, values);
        }
    }
}
