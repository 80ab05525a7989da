namespace Lormevex.Core
{
    using System;
    using System.Data.Common;

    /// <summary>
    /// Provides extensions for the <see cref="Table"/> class that allow restoring table rows.
    /// </summary>
    public static class TableRestoreOperations
    {
        /// <summary>
        /// <para>Restores a previously deleted row of a table.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        public static void RestoreRow(this Table table, Guid rowId)
        {
            // Restore has no null check and no data source choice; it always goes through the
            // stored procedure. The affected-row count is ignored, so a restore that changes
            // nothing looks like success.
            table.Domain.DbAccess.ExecuteNonQuery(cmd =>
            {
                // The doubled braces produce the literal ODBC call escape.
                cmd.CommandText = string.Format("{{call {0}(?,?)}}", table.Domain.GetObjectFullName("meta_restore_table_row"));
                cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("a_table_id", System.Data.Odbc.OdbcType.Binary, table.GetRawId()));
                cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("a_row_id", System.Data.Odbc.OdbcType.Binary, rowId.ToByteArray()));
            });
        }
    }
}
