namespace Lormevex.Core
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;

    /// <summary>
    /// Provides extensions for the <see cref="Table"/> class that allow deleting table rows.
    /// </summary>
    public static class TableDeleteOperations
    {
        /// <summary>
        /// <para>Deletes a row from a table.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="source">The <see cref="DataSource"/> value that indicates from which table the row needs to be deleted.</param>
        private static bool DeleteRowImplementation(Table table, Guid rowId, DataSource source)
        {
            // For the internal table, deletion goes through a stored procedure keyed by the
            // table's raw ID and the row ID. Other sources get a plain DELETE.
            if (source == DataSource.InternalTable)
            {
                return table.Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    // The doubled braces produce the literal ODBC call escape, for example {call
                    // name(?,?)}.
                    cmd.CommandText = string.Format("{{call {0}(?,?)}}", table.Domain.GetObjectFullName("meta_delete_table_row"));
                    cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("a_table_id", OdbcType.Binary, table.GetRawId()));
                    cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("a_row_id", System.Data.Odbc.OdbcType.Binary, rowId.ToByteArray()));
                }) != 0;
            }
            else
            {
                // This branch always targets the table's full name, whatever the data source value
                // is.
                return table.Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    // The result is true when at least one row was deleted, and false when no row
                    // has this ID.
                    cmd.CommandText = string.Format("delete from {0} where {1}=?", table.FullName, "id");

                    cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("id", OdbcType.Binary, rowId.ToByteArray()));
                }) != 0;
            }
        }

        /// <summary>
        /// <para>Deletes a row from a table.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        public static bool DeleteRow(this Table table, Guid rowId)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // This overload deletes from the user view through a plain DELETE.
            return DeleteRowImplementation(table, rowId, DataSource.UserView);
        }

        /// <summary>
        /// <para>Deletes a row from a table.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="source">The <see cref="DataSource"/> value that indicates from which table the row needs to be deleted.</param>
        public static bool DeleteRow(this Table table, Guid rowId, DataSource source)
        {
            return DeleteRowImplementation(table, rowId, source);
        }
    }
}
