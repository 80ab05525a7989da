namespace Lormevex.Core
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;

    /// <summary>
    /// Provides extensions for the <see cref="Table"/> class that allow checking if a table contains a particular row.
    /// </summary>
    public static class TableContainsOperations
    {
        /// <summary>
        /// <para>Checks if the table contains a row with the specified ID.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="source">The <see cref="DataSource"/> value that indicates the table to search.</param>
        /// <returns>Returns <see langword="true"/> if the table contains a row with the specified ID; otherwise, returns <see langword="false"/>.</returns>
        private static bool ContainsRowImplementation(Table table, Guid rowId, DataSource source)
        {
            // The data source picks which physical object is searched for the row.
            string tableName = table.GetDataSourceName(source);

            // The result stays false when the scalar query returns no result.
            bool rowWasFound = false;

            table.Domain.DbAccess.ExecuteScalar(cmd =>
                {
                    // The query selects a constant 1, so any match gives 1 and no match gives no
                    // result.
                    cmd.CommandText = string.Format("select 1 from {0} where {1}=?", tableName, "id");

                    cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("id", OdbcType.Binary, rowId.ToByteArray()));
                },
                result =>
                {
                    int? intValue = DbValue.GetInteger(result);
                    // The row counts as found only when the result converts to exactly 1.
                    rowWasFound = intValue == 1 && intValue.HasValue;
                });

            return rowWasFound;
        }

        /// <summary>
        /// <para>Checks if the table contains a row with the specified ID.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <returns>Returns <see langword="true"/> if the table contains a row with the specified ID; otherwise, returns <see langword="false"/>.</returns>
        public static bool ContainsRow(this Table table, Guid rowId)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // This overload searches the user view.
            return ContainsRowImplementation(table, rowId, DataSource.UserView);
        }

        /// <summary>
        /// <para>Checks if the table contains a row with the specified ID.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="source">The <see cref="DataSource"/> value that indicates which table to search.</param>
        /// <returns>Returns <see langword="true"/> if the table contains a row with the specified ID; otherwise, returns <see langword="false"/>.</returns>
        public static bool ContainsRow(this Table table, Guid rowId, DataSource source)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            return ContainsRowImplementation(table, rowId, source);
        }
    }
}
