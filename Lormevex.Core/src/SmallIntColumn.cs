using System;
using System.Data.Common;
using System.Data.Odbc;

namespace Lormevex.Core
{
	/// <summary>
	/// Represents the definition of a table column of a type 16-bit signed integer.
	/// </summary>
	/// <remarks>
	/// The column definition generally represents column metadata structure.
	/// It is used to:
	/// - read and write column properties;
	/// - delete the column;
	/// - create the column value.
	/// </remarks>
	public sealed class SmallIntColumn: Column, IDefaultable<short?>, IBoundable<short?>
	{
		#region Fields

		/// <summary>
		/// Null means either not loaded or not set in the database, so unset limits are read again
		/// on every get.
		/// </summary>
		private short? _defaultValue;
		private short? _minimum;
		private short? _maximum;

		#endregion

		#region Construction

		internal SmallIntColumn(Guid columnId, Table table)
			: base(columnId, table)
		{ }

		internal SmallIntColumn(Guid columnId, Table table, string columnName, string displayName, string description, bool isNotNull, int orderIndex, int customizationlevel)
			: base(columnId, table, columnName, displayName, description, isNotNull, orderIndex, customizationlevel)
		{ }

		#endregion

		#region Type properties

		/// <summary>
		/// Gets the column type.
		/// </summary>
		/// <value>The column type.</value>
		public override ColumnType ColumnType
		{
			get { return Core.ColumnType.SmallInteger; }
		}

		/// <summary>
		/// Gets the column value's ODBC type.
		/// </summary>
		/// <value>The ODBC type of the column value.</value>
		public override OdbcType ValueOdbcType
		{
			get { return OdbcType.SmallInt; }
		}

		/// <summary>
		/// Gets the name of back end table storing the column properties.
		/// </summary>
		/// <value>The name of back end table storing the column properties.</value>
		protected override string BackEndTableName
		{
			get { return this.Domain.GetObjectFullName("meta_small_int_columns"); }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the column's maximum. A root admin can control the property value.
		/// </summary>
		/// <value>An integer, the value to be validated against the upper limit.</value>
		/// <remarks>
		/// The column must not accept a value greater than the column's maximum value.
		/// </remarks>
		public short? Maximum
		{
			get
			{
				// Values are read back through GetSmallInteger, which gives null for a database
				// null.
				if (_maximum == null)
					return _maximum = DbValue.GetSmallInteger(ReadProperty("maximum"));

				return _maximum;
			}
			set
			{
				// A null cache never skips, so assigning null to an unset maximum still calls the
				// procedure; null clears the limit.
				if (_maximum != null && _maximum == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(
					delegate(DbCommand cmd)
					{
						cmd.CommandText = String.Format("{{call {0}(?,?)}}",
							Domain.GetObjectFullName("meta_set_small_int_maximum"));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_maximum", OdbcType.Decimal, DbValue.GetDbValue(value)));
					});

				_maximum = value;
			}
		}

		/// <summary>
		/// Gets or sets the column's minimum. A root admin can control the property value.
		/// </summary>
		/// <value>An integer, the value to be validated against the lower limit.</value>
		/// <remarks>
		/// The column must not accept a value less than the column's minimum value.
		/// </remarks>
		public short? Minimum
		{
			get
			{
				if (_minimum == null)
					return _minimum = DbValue.GetSmallInteger(ReadProperty("minimum"));

				return _minimum;
			}
			set
			{
				// Same rule as Maximum. No check against Maximum or DefaultValue is made here, so
				// any ordering of the bounds is left to the procedure.
				if (_minimum != null && _minimum == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(
					delegate(DbCommand cmd)
					{
						cmd.CommandText = String.Format("{{call {0}(?,?)}}",
							Domain.GetObjectFullName("meta_set_small_int_minimum"));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_minimum", OdbcType.Decimal, DbValue.GetDbValue(value)));
					});

				_minimum = value;
			}
		}

		/// <summary>
		/// Gets or sets the column's default value.
		/// </summary>
		/// <value>The value will be inserted by the server in case of inserting a record (row) without specifying the exact value.</value>
		public short? DefaultValue
		{
			get
			{
				if (_defaultValue == null)
					return _defaultValue = DbValue.GetSmallInteger(ReadProperty("default_value"));

				return _defaultValue;
			}
			set
			{
				// A null cache never skips, so the first assignment or a null-to-null assignment
				// always calls the procedure.
				if (_defaultValue != null && _defaultValue == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(
					delegate(DbCommand cmd)
					{
						cmd.CommandText = String.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_small_int_default"));
						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_default_value", OdbcType.Decimal, DbValue.GetDbValue(value)));
					});

				_defaultValue = value;
			}
		}


		#endregion

		/// <summary>
		/// Refreshes the column and forces it to reload the metadata from db.
		/// </summary>
		public override void Refresh()
		{
			// The base caches are cleared first, then the default and both bounds.
			base.Refresh();
			_defaultValue = null;
			_maximum = null;
			_minimum = null;
		}

		/// <summary>
		/// Adds a new SmallInteger column to a specific table.
		/// </summary>
		/// <param name="table">The target table instance.</param>
		/// <param name="columnName">The column name, arbitrary string.</param>
		/// <returns>A <see cref="SmallIntColumn" /> instance.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="table"/> is null.</exception>
		public static SmallIntColumn Add(Table table, string columnName)
		{
			if (table == null) throw new ArgumentNullException("table");
			// The cast yields null if the table returns a column of another type.
			return table.AddColumn(columnName, Core.ColumnType.SmallInteger) as SmallIntColumn;
		}

		/// <summary>
		/// Adds a new SmallInteger column to a specific table.
		/// </summary>
		/// <param name="table">The target table instance.</param>
		/// <param name="columnId">The id of the column.</param>
		/// <param name="columnName">The column name, arbitrary string.</param>
		/// <returns>A <see cref="SmallIntColumn" /> instance.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="table"/> is null.</exception>
		public static SmallIntColumn Add(Table table, Guid columnId, string columnName)
		{
			if (table == null) throw new ArgumentNullException("table");
			return table.AddColumn(columnId, columnName, Core.ColumnType.SmallInteger) as SmallIntColumn;
		}

		/// <summary>
		/// Adds a new SmallInteger column to a specific table only if the column does not exist.
		/// </summary>
		/// <param name="table">The target table instance.</param>
		/// <param name="columnName">The column name, arbitrary string.</param>
		/// <returns>A <see cref="SmallIntColumn" /> instance.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="table"/> is null.</exception>
		public static SmallIntColumn Ensure(Table table, string columnName)
		{
			if (table == null) throw new ArgumentNullException("table");
			// Returns the existing column or a new one; an existing column of another type gives
			// null from the cast.
			return table.EnsureColumn(columnName, Core.ColumnType.SmallInteger) as SmallIntColumn;
		}

		/// <summary>
		/// Adds a new SmallInteger column to a specific table only if the column does not exist.
		/// </summary>
		/// <param name="table">The target table instance.</param>
		/// <param name="columnId">The id of the column.</param>
		/// <param name="columnName">The column name, arbitrary string.</param>
		/// <returns>A <see cref="SmallIntColumn" /> instance.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="table"/> is null.</exception>
		public static SmallIntColumn Ensure(Table table, Guid columnId, string columnName)
		{
			if (table == null) throw new ArgumentNullException("table");
			return table.EnsureColumn(columnId, columnName, Core.ColumnType.SmallInteger) as SmallIntColumn;
		}
	}
}
