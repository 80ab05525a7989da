namespace Lormevex.Core
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;

    /// <summary>
    /// Provides extensions for the <see cref="Column"/> class, that allow updating the column's value in a table.
    /// </summary>
    public static class ColumnUpdateOperations
    {
        /// <summary>
        /// <para>Updates a column's value in a table row.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="expectedRowVersion"><para>The version of the table row expected, or <see langword="null"/>, if the expected version should not be verified.</para>
        /// <para>If this value does not match the table row version, the method returns <see langword="false"/>.</para></param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates which table to update.</param>
        /// <param name="value">The new value.</param>
        private static bool UpdateImplementation(Column column, Guid rowId, Guid? expectedRowVersion, DataSource dataSource, object value)
        {
            string tableName = column.GetDataSourceName(dataSource);
            int recordsAffected = column.Domain.DbAccess.ExecuteNonQuery(cmd =>
            {
                // ODBC binds parameters by position, so the parameters below are added in this
                // same order: value, id, then row_version.
                cmd.CommandText = string.Format("update {0} set {1}=? where {2}=?", tableName, column.Name, "id");

                // The version check is added only when an expected version is given, so a null
                // skips the check and updates whatever row version is current.
                if (expectedRowVersion != null)
                {
                    cmd.CommandText += string.Format(" and {0}=?", "row_version");
                }

                // DbValue.GetDbValue turns the value into a form the provider accepts before it is
                // bound with the column's ODBC type.
                cmd.Parameters.Add(column.Domain.DbAccess.CreateParameter("value", column.ValueOdbcType, DbValue.GetDbValue(value)));
                cmd.Parameters.Add(column.Domain.DbAccess.CreateParameter("id", OdbcType.Binary, rowId.ToByteArray()));

                if (expectedRowVersion != null)
                {
                    // A version mismatch makes the update affect no rows. The method then returns
                    // false instead of throwing an exception.
                    cmd.Parameters.Add(column.Domain.DbAccess.CreateParameter("row_version", OdbcType.Binary, expectedRowVersion.Value.ToByteArray()));
                }
            });

            // False means either no row has this ID or the row version did not match; the caller
            // cannot tell which.
            return recordsAffected != 0;
        }

        /// <summary>
        /// <para>Updates a column's value in a table row.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="expectedRowVersion"><para>The version of the table row expected, or <see langword="null"/>, if the expected version should not be verified.</para>
        /// <para>If this value does not match the table row version, the method returns <see langword="false"/>.</para></param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates which table to update.</param>
        /// <param name="value">The new value.</param>
        public static bool Update(this Column column, Guid rowId, Guid? expectedRowVersion, DataSource dataSource, object value)
        {
            return UpdateImplementation(column, rowId, expectedRowVersion, dataSource, value);
        }

        /// <summary>
        /// <para>Updates a column's value in a table row.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="value">The new value.</param>
        public static bool Update(this Column column, Guid rowId, object value)
        {
            // This overload updates the user view and does no version check.
            return Update(column, rowId, null, DataSource.UserView, value);
        }

        /// <summary>
        /// <para>Updates a column's value in a table row.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates which table to update.</param>
        /// <param name="value">The new value.</param>
        public static bool Update(this Column column, Guid rowId, DataSource dataSource, object value)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            // This overload passes a null version, so no version check is made.
            return Update(column, rowId, null, dataSource, value);
        }

        /// <summary>
        /// <para>Updates a column's value in a table row.</para>
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="expectedRowVersion"><para>The version of the table row expected, or <see langword="null"/>, if the expected version should not be verified.</para>
        /// <para>If this value does not match the table row version, the method returns <see langword="false"/>.</para></param>
        /// <param name="value">The new value.</param>
        public static bool Update(this Column column, Guid rowId, Guid? expectedRowVersion, object value)
        {
            // This overload updates the user view and uses the version check that was passed in.
            return Update(column, rowId, expectedRowVersion, DataSource.UserView, value);
        }
    }
}
