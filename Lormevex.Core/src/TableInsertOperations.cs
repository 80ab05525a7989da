namespace Lormevex.Core
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Provides extensions for the <see cref="Table"/> class that allow inserting table rows.
    /// </summary>
    public static class TableInsertOperations
    {
        /// <summary>
        /// <para>Inserts a row into a table with the specified column values.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The new row ID.</param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates the table to insert a row into.</param>
        /// <param name="values">An array of ColumnValue pairs that specify the table columns to set.</param>
        private static void InsertRowImplementation(Table table, Guid rowId, DataSource dataSource, params ColumnValue[] values)
        {
            // The id column always comes first, and user columns follow in array order. The
            // placeholders and parameters below keep the same order.
            StringBuilder columnList = new StringBuilder("id");

            // A null or empty values array inserts a row that sets only the id column.
            if (values != null)
            {
                values.ToList().ForEach(value =>
                {
                    columnList.Append(",").Append(value.ColumnName);
                });
            }

            string tableName = table.GetDataSourceName(dataSource);

            // One placeholder is added for the id, then one for each value, so the placeholder
            // count matches the column count.
            StringBuilder valueList = new StringBuilder("?");

            if (values != null)
            {
                values.ToList().ForEach(value =>
                {
                    valueList.Append(",?");
                });
            }

            // ODBC binds parameters by position, so the id is added first and then the values in
            // the same order as the column list.
            int recordsAffected = table.Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = string.Format("insert into {0} ({1}) values({2})", tableName, columnList, valueList);

                    // The Guid is sent as its 16-byte array form.
                    cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("id", OdbcType.Binary, rowId.ToByteArray()));

                    if (values != null)
                    {
                        values.ToList().ForEach(value =>
                        {
                            OdbcParameter p = table.Domain.DbAccess.CreateParameter(value.ColumnName, value.Column.ValueOdbcType, DbValue.GetDbValue(value.Value));
                            cmd.Parameters.Add(p);
                        });
                    }
                });

            // Inserting no row counts as failure, and the exception is thrown with no message.
            if (recordsAffected < 1)
            {
                throw new DbOperationException();
            }
        }

        /// <summary>
        /// <para>Inserts a row into a table with the specified column values.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="values">An array of ColumnValue pairs that specify the table columns to set.</param>
        /// <returns>Returns the new row id.</returns>.
        public static Guid InsertRow(this Table table, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // A fresh Guid is generated here and returned, so the caller learns the new row's ID.
            Guid newRowId = Guid.NewGuid();

            // This overload inserts into the user view.
            InsertRowImplementation(table, newRowId, DataSource.UserView, values);

            return newRowId;
        }

        /// <summary>
        /// <para>Inserts a row into a table with the specified column values.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The new row ID.</param>
        /// <param name="values">An array of ColumnValue pairs that specify the table columns to set.</param>
        public static void InsertRow(this Table table, Guid rowId, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            InsertRowImplementation(table, rowId, DataSource.UserView, values);
        }

        /// <summary>
        /// <para>Inserts a row into a table with the specified column values.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates the table to insert a row into.</param>
        /// <param name="values">An array of ColumnValue pairs that specify the table columns to set.</param>
        /// <returns>Returns the new row id.</returns>.
        public static Guid InsertRow(this Table table, DataSource dataSource, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            Guid newRowId = Guid.NewGuid();

            InsertRowImplementation(table, newRowId, dataSource, values);

            return newRowId;
        }

        /// <summary>
        /// <para>Inserts a row into a table with the specified column values.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The new row ID.</param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates the table to insert a row into.</param>
        /// <param name="values">An array of ColumnValue pairs that specify the table columns to set.</param>
        public static void InsertRow(this Table table, Guid rowId, DataSource dataSource, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            InsertRowImplementation(table, rowId, dataSource, values);
        }
    }
}
