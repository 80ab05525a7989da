namespace Lormevex.Core
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;

    /// <summary>
    /// Provides extensions for the <see cref="Column"/> class, that allow reading the column's value from a table.
    /// </summary>
    public static class ColumnReadOperations
    {
        /// <summary>
        /// <para>Reads the column's value from a table row.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates which table to read from.</param>
        private static ColumnValue ReadImplementation(Column column, Guid rowId, DataSource dataSource)
        {
            string tableName = column.GetDataSourceName(dataSource);

            // If the query returns no result, the caller gets this empty value back unchanged.
            ColumnValue resultValue = column.EmptyValue();

            column.Domain.DbAccess.ExecuteScalar(cmd =>
            {
                // The row ID is bound as a parameter, but the column and table names are formatted
                // into the text.
                cmd.CommandText = string.Format("select {0} from {1} where {2}=?", column.Name, tableName, "id");

                // The Guid is sent as its 16-byte array form, so the id column must store that
                // same byte order.
                cmd.Parameters.Add(column.Domain.DbAccess.CreateParameter("id", OdbcType.Binary, rowId.ToByteArray()));
            },
            result =>
            {
                // This callback only replaces the empty value when the scalar query returns a
                // result.
                resultValue = column.Value(result);
            });

            return resultValue;
        }

        /// <summary>
        /// <para>Reads the column's value from a table row.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="rowId">The row ID.</param>
        public static ColumnValue Read(this Column column, Guid rowId)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            // This overload reads from the user view.
            return ReadImplementation(column, rowId, DataSource.UserView);
        }

        /// <summary>
        /// <para>Reads the column's value from a table row.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="dataSource">The <see cref="DataSource"/> value.</param>
        public static ColumnValue Read(this Column column, Guid rowId, DataSource dataSource)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            return ReadImplementation(column, rowId, dataSource);
        }
    }
}
