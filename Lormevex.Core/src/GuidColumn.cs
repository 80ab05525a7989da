using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace Lormevex.Core
{
	/// <summary>
	/// Represents the definition of a table column of a type GUID (also known as globally unique identifier or UUID).
	/// </summary>
	/// <remarks>
	/// The column definition generally represents column metadata structure.
	/// It is used to:
	/// - read and write column properties;
	/// - delete the column;
	/// - create the column value.
	/// </remarks>
	public sealed class GuidColumn: Column, IDefaultable<Guid?>
	{
		/// <summary>
		/// Null here means either not loaded or no default in the database; both cause a read on
		/// the next get.
		/// </summary>
		private Guid? _defaultValue;

		#region Construction

		internal GuidColumn(Guid columnId, Table table)
			: base(columnId, table)
		{ }

		internal GuidColumn(Guid columnId, Table table, string columnName, string displayName, string description, bool isNotNull, int orderIndex, int customizationlevel)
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
			get { return Core.ColumnType.Guid; }
		}

		/// <summary>
		/// Gets the column value's ODBC type.
		/// </summary>
		/// <value>The ODBC type of the column value.</value>
		public override OdbcType ValueOdbcType
		{
			get { return OdbcType.Binary; }
		}

		/// <summary>
		/// Gets the name of back end table storing the column properties.
		/// </summary>
		/// <value>The name of back end table storing the column properties.</value>
		protected override string BackEndTableName
		{
			get { return this.Domain.GetObjectFullName("meta_guid_columns"); }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the column's default value.
		/// </summary>
		/// <value>The value will be inserted by the server in case of inserting a record (row) without specifying the exact value.</value>
		public Guid? DefaultValue
		{
			get
			{
				// A column with no stored default reads the database on every get, because null is
				// also the "not loaded" marker.
				if (_defaultValue == null)
					return _defaultValue = DbValue.GetGuid(ReadProperty("default_value"));

				return _defaultValue;
			}
			set
			{
				// A null cache never skips, so assigning null when no default is set still calls
				// the procedure.
				if (_defaultValue != null && _defaultValue == value)
					return;

				Byte[] byteValue = null;
				// A null GUID stays a null array, which GetDbValue sends as a database null and so
				// clears the default.
				if (value != null) byteValue = value.Value.ToByteArray();

				Domain.DbAccess.ExecuteNonQuery(
					delegate(DbCommand cmd)
					{
						cmd.CommandText = String.Format("{{call {0}(?,?)}}",
							Domain.GetObjectFullName("meta_set_guid_default"));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_default_value", OdbcType.Binary, DbValue.GetDbValue(byteValue)));
					});

				_defaultValue = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates a new value object based on a specified value.
		/// </summary>
		/// <param name="columnValue">The value to be hold by the value object.</param>
		/// <returns>A <see cref="ColumnValue"/> instance representing the specified value of GUID type.</returns>
		public override ColumnValue Value(object columnValue)
		{
			// A Guid is stored as its byte array, matching the Binary value type. Any other
			// object, including a byte array or null, is passed through unchanged.
			if (columnValue is Guid)
				return new ColumnValue(this, ((Guid) columnValue).ToByteArray());

			return new ColumnValue(this, columnValue);
		}

		/// <summary>
		/// Refreshes the column and forces it to reload the metadata from db.
		/// </summary>
		public override void Refresh()
		{
			// The base caches are cleared first, then the GUID default.
			base.Refresh();
			_defaultValue = null;
		}

		/// <summary>
		/// Adds a new GUID column to a specific table.
		/// </summary>
		/// <param name="table">The target table instance.</param>
		/// <param name="columnName">The column name, arbitrary string.</param>
		/// <returns>A <see cref="GuidColumn" /> instance.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="table"/> is null.</exception>
		public static GuidColumn Add(Table table, string columnName)
		{
			if (table == null) throw new ArgumentNullException("table");
			// The cast yields null instead of throwing if the table returns a column of another
			// type.
			return table.AddColumn(columnName, Core.ColumnType.Guid) as GuidColumn;
		}

		/// <summary>
		/// Adds a new GUID column to a specific table.
		/// </summary>
		/// <param name="table">The target table instance.</param>
		/// <param name="columnId">The id of the column.</param>
		/// <param name="columnName">The column name, arbitrary string.</param>
		/// <returns>A <see cref="GuidColumn" /> instance.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="table"/> is null.</exception>
		public static GuidColumn Add(Table table, Guid columnId, string columnName)
		{
			if (table == null) throw new ArgumentNullException("table");
			return table.AddColumn(columnId, columnName, Core.ColumnType.Guid) as GuidColumn;
		}

		/// <summary>
		/// Adds a new GUID column to a specific table only if the column does not exist.
		/// </summary>
		/// <param name="table">The target table instance.</param>
		/// <param name="columnName">The column name, arbitrary string.</param>
		/// <returns>A <see cref="GuidColumn" /> instance.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="table"/> is null.</exception>
		public static GuidColumn Ensure(Table table, string columnName)
		{
			if (table == null) throw new ArgumentNullException("table");
			// Returns the existing column or a new one. If a column with this name has another
			// type, the cast yields null.
			return table.EnsureColumn(columnName, Core.ColumnType.Guid) as GuidColumn;
		}

		/// <summary>
		/// Adds a new GUID column to a specific table only if the column does not exist.
		/// </summary>
		/// <param name="table">The target table instance.</param>
		/// <param name="columnId">The id of the column.</param>
		/// <param name="columnName">The column name, arbitrary string.</param>
		/// <returns>A <see cref="GuidColumn" /> instance.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="table"/> is null.</exception>
		public static GuidColumn Ensure(Table table, Guid columnId, string columnName)
		{
			if (table == null) throw new ArgumentNullException("table");
			return table.EnsureColumn(columnId, columnName, Core.ColumnType.Guid) as GuidColumn;
		}

		#endregion
	}
}
