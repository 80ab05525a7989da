namespace Lormevex.Core
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Provides extensions for the <see cref="Table"/> class that allow reading a table row.
    /// </summary>
    public static class TableReadOperations
    {
        /// <summary>
        /// <para>Reads values of the specified table columns from a table row.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="source">The <see cref="DataSource"/> value that indicates the table to read from.</param>
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns to be read.</para>
        /// <para>ColumnValue.Value property should be set to <see langword="null"/>.</para></param>
        private static bool ReadRowImplementation(Table table, Guid rowId, DataSource source, params ColumnValue[] values)
        {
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

            // The result stays false when the reader returns no rows, and the pairs then keep
            // their earlier values.
            bool rowWasFound = false;

            table.Domain.DbAccess.ExecuteReader(cmd =>
                {
                    cmd.CommandText = string.Format("select {0} from {1} where {2}=?", columnList, tableName, "id");

                    cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("id", OdbcType.Binary, rowId.ToByteArray()));
                },
                reader =>
                {
                    // If several rows share the ID, the last row read wins, and the result is
                    // still true.
                    rowWasFound = true;

                    foreach (ColumnValue pair in values.ToList())
                    {
                        // Values are read by column name, so each pair's column must be in the
                        // select list.
                        pair.Value = reader[pair.ColumnName];
                    }
                });

            return rowWasFound;
        }

        /// <summary>
        /// <para>Reads values of the specified table columns from a table row.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns to be read.</para>
        /// <para>ColumnValue.Value property should be set to <see langword="null"/>.</para></param>
        public static bool ReadRow(this Table table, Guid rowId, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // This overload reads from the user view.
            return ReadRowImplementation(table, rowId, DataSource.UserView, values);
        }

        /// <summary>
        /// <para>Reads values of the specified table columns from a table row.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="source">The <see cref="DataSource"/> value that indicates the table to read from.</param>
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns to be read.</para>
        /// <para>ColumnValue.Value property should be set to <see langword="null"/>.</para></param>
        public static bool ReadRow(this Table table, Guid rowId, DataSource source, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            return ReadRowImplementation(table, rowId, source, values);
        }
    }
}
