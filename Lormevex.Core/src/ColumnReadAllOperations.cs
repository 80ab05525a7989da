namespace Lormevex.Core
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;

    /// <summary>
    /// Provides extensions for the <see cref="Column"/> class, that allow reading of all of the column's values from a table.
    /// </summary>
    public static class ColumnReadAllOperations
    {
        /// <summary>
        /// <para>Reads all of the column's values from a table.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates which table to read from.</param>
        /// <param name="readAction"><para>The delegate of the <see cref="Action"/> class that denotes a method that is called for each row.</para>
        /// <para>The read value can be retrieved from the passed pair's <see cref="Lormevex.Core.ColumnValue.Value"/> property.</para></param>.
        private static void ReadAllImplementation(Column column, DataSource dataSource, Action<ColumnValue> readAction)
        {
            // The table name depends on the data source, so the same column can be read from its
            // user view or from another source.
            string tableName = column.GetDataSourceName(dataSource);

            // One ColumnValue instance is reused for every row, so the callback must copy the
            // value out if it keeps it past its own call.
            ColumnValue resultValue = column.EmptyValue();

            column.Domain.DbAccess.ExecuteReader(cmd =>
            {
                // The column and table names are formatted straight into the SQL text, so they
                // must be valid identifiers and never come from outside input.
                cmd.CommandText = string.Format("select {0} from {1}", column.Name, tableName);
            },
            reader =>
            {
                // The raw reader value is stored without conversion, so a database null arrives as
                // DBNull.Value rather than null.
                resultValue.Value = reader[0];

                // A null callback is allowed; the query still runs and reads every row, but
                // nothing is reported.
                if (readAction != null)
                {
                    readAction(resultValue);
                }
            });
        }

        /// <summary>
        /// <para>Reads all of the column's values from a table.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="readAction"><para>The delegate of the <see cref="Action"/> class that denotes a method that is called for each row.</para>
        /// <para>The read value is passed to the delegate as a <see cref="ColumnValue"/> pair.</para></param>.
        public static void ReadAll(this Column column, Action<ColumnValue> readAction)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            // This overload reads from the user view.
            ReadAllImplementation(column, DataSource.UserView, readAction);
        }

        /// <summary>
        /// <para>Reads all of the column's values from a table.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates which table to read from.</param>
        /// <param name="readAction"><para>The delegate of the <see cref="Action"/> class that denotes a method that is called for each row.</para>
        /// <para>The read value is passed to the delegate as a <see cref="ColumnValue"/> pair.</para></param>.
        public static void ReadAll(this Column column, DataSource dataSource, Action<ColumnValue> readAction)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            ReadAllImplementation(column, dataSource, readAction);
        }
    }
}
