namespace Lormevex.Core
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Provides extensions for the <see cref="Table"/> class that allow updating a table row.
    /// </summary>
    public static class TableUpdateOperations
    {
        /// <summary>
        /// Updates table column values in a table row.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="exprectedRowVersion"><para>The version of the table row expected, or <see langword="null"/>, if the expected version should not be verified.</para>
        /// <para>If this value does not match the table row version, the method returns <see langword="false"/>.</para></param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates which table to update.</param>
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns and the new values.</para></param>
        private static bool UpdateRowImplementation(Table table, Guid rowId, Guid? exprectedRowVersion, DataSource dataSource, params ColumnValue[] values)
        {
            // The empty-list check throws an exception first. Because of that, the length test
            // below is always true, and the documented false for no columns never happens.
            if (values == null || values.Length == 0)
            {
                throw new ArgumentException("No table columns to be updated were specified.");
            }

            StringBuilder assignmentList = new StringBuilder(string.Empty);
            // A comma is added before every assignment except the first. For example, columns a
            // and b give "a=?,b=?".
            values.ToList().ForEach(value =>
                assignmentList.Append(assignmentList.Length != 0 ? "," : string.Empty).Append(value.ColumnName).Append("=?"));

            bool anyValueWasChanged = false;

            if (assignmentList.Length > 0)
            {
                anyValueWasChanged = table.Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    // ODBC binds parameters by position: the values come first in array order,
                    // then the id, then row_version when it is used.
                    cmd.CommandText = string.Format("update {0} set {1} where {2}=?", table.GetDataSourceName(dataSource), assignmentList, "id");

                    // The version condition is added only when an expected version is given, and
                    // that version is bound last.
                    if (exprectedRowVersion != null)
                    {
                        cmd.CommandText += string.Format(" and {0}=?", "row_version");
                    }

                    // Each parameter is named after its column, but the order alone decides how it
                    // binds to the placeholders.
                    values.ToList().ForEach(value =>
                        cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter(value.ColumnName, value.Column.ValueOdbcType, DbValue.GetDbValue(value.Value))));

                    cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("id", OdbcType.Binary, rowId.ToByteArray()));

                    if (exprectedRowVersion != null)
                    {
                        // The version is compared as its 16-byte Guid array form.
                        cmd.Parameters.Add(table.Domain.DbAccess.CreateParameter("row_version", OdbcType.Binary, exprectedRowVersion.Value.ToByteArray()));
                    }
                }) != 0;
            }

            // True means at least one row matched. It does not mean that any column value actually
            // changed.
            return anyValueWasChanged;
        }

        /// <summary>
        /// <para>Updates table column values in a table row.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns and the new values.</para></param>
        /// <returns>Returns <see langword="true"/>, if any table column value was updated.
        /// Returns <see langword="false"/>, if the expected table row version was not matched or no table columns were specified.</returns>.
        public static bool UpdateRow(this Table table, Guid rowId, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // This overload updates the user view and does no version check.
            return UpdateRowImplementation(table, rowId, null, DataSource.UserView, values);
        }

        /// <summary>
        /// <para>Updates table column values in a table row.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="expectedRowVersion"><para>The version of the table row expected, or <see langword="null"/>, if the expected version should not be verified.</para>
        /// <para>If this value does not match the table row version, the method returns <see langword="false"/>.</para></param>
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns and the new values.</para></param>
        /// <returns>Returns <see langword="true"/>, if any table column value was updated.
        /// Returns <see langword="false"/>, if the expected table row version was not matched or no table columns were specified.</returns>.
        public static bool UpdateRow(this Table table, Guid rowId, Guid expectedRowVersion, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // Here the version is a non-nullable Guid, so the version check is always applied.
            return UpdateRowImplementation(table, rowId, expectedRowVersion, DataSource.UserView, values);
        }

        /// <summary>
        /// <para>Updates table column values in a table row.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates which table to update.</param>
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns and the new values.</para></param>
        /// <returns>Returns <see langword="true"/>, if any table column value was updated.
        /// Returns <see langword="false"/>, if the expected table row version was not matched or no table columns were specified.</returns>.
        public static bool UpdateRow(this Table table, Guid rowId, DataSource dataSource, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // This overload passes a null version, so no version check is made.
            return UpdateRowImplementation(table, rowId, null, dataSource, values);
        }

        /// <summary>
        /// <para>Updates table column values in a table row.</para>
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="rowId">The row ID.</param>
        /// <param name="expectedRowVersion"><para>The version of the table row expected, or <see langword="null"/>, if the expected version should not be verified.</para>
        /// <para>If this value does not match the table row version, the method returns <see langword="false"/>.</para></param>
        /// <param name="dataSource">The <see cref="DataSource"/> value that indicates which table to update.</param>
        /// <param name="values"><para>An array of ColumnValue pairs that specify columns and the new values.</para></param>
        /// <returns>Returns <see langword="true"/>, if any table column value was updated.
        /// Returns <see langword="false"/>, if the expected table row version was not matched or no table columns were specified.</returns>.
        public static bool UpdateRow(this Table table, Guid rowId, Guid expectedRowVersion, DataSource dataSource, params ColumnValue[] values)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            return UpdateRowImplementation(table, rowId, expectedRowVersion, dataSource, values);
        }
    }
}
