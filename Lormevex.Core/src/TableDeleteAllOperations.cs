namespace Lormevex.Core
{
    using System;
    using System.Data.Common;

    /// <summary>
    /// Provides extensions for the <see cref="Table"/> class that allow deleting all table rows.
    /// </summary>
    public static class TableDeleteAllOperations
    {
        /// <summary>
        /// <para>Deletes all rows from a table.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        private static void DeleteAllRowsImplementation(Table table)
        {
            // This uses the table's full name rather than a data source, and it has no WHERE
            // clause, so every row is deleted.
            table.Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = string.Format("delete from {0}", table.FullName);
                });
        }

        /// <summary>
        /// <para>Deletes all rows from a table.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        public static void DeleteAllRows(this Table table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            DeleteAllRowsImplementation(table);
        }
    }
}
