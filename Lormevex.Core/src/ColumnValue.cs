using System;

namespace Lormevex.Core
{
    /// <summary>
    /// Represents a column together with its value. Encapsulates column name and its value.
    /// </summary>
    public sealed class ColumnValue
    {
        /// <summary>
        /// The column is fixed at construction; only Value can change.
        /// </summary>
        private readonly Column _column;

        internal ColumnValue(Column column, object value)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            _column = column;
            // Null is allowed here; HasValue reports it as having no value.
            Value = value;
        }

        /// <summary>
        /// Gets the column.
        /// </summary>
        public Column Column
        {
            get { return _column; }
        }

        /// <summary>
        /// Gets the column name.
        /// </summary>
        public string ColumnName
        {
            get { return Column.Name; }
        }

        /// <summary>
        /// Gets or sets the column value.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets the value that indicates whether this column has a value.
        /// </summary>
        public bool HasValue
        {
            // Both a .NET null and DBNull count as having no value.
            get { return Value != null && Value != DBNull.Value; }
        }
    }
}
