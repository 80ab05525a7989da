using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace Lormevex.Core
{
	/// <summary>
	/// Represents the definition of a table column of a specific type.
	/// </summary>
	/// <remarks>
	/// The column definition generally represents column metadata structure.
	/// It is used to:
	/// - read and write column properties;
	/// - delete the column;
	/// - create the column value.
	/// </remarks>
	public abstract class Column: IRenamable, IRemovable, IIdentifiedById, IRefreshable
	{
		#region Fields

		/// <summary>
		/// The owning table is fixed for the life of the object; every metadata read and write is
		/// filtered by both this table's id and the column id.
		/// </summary>
		private readonly Table _table;
		private string _name;
		private string _displayName;
		private string _description;
		/// <summary>
		/// Nullable backing fields mean "not loaded yet"; each getter reads its value from the
		/// database on first access, and Refresh resets them all to null.
		/// </summary>
		private bool? _isNotNull;
		private int? _customizationLevel;
		private int? _orderIndex;

		#endregion

		#region Type properties

		/// <summary>
		/// Gets the column type.
		/// </summary>
		/// <value>The column type.</value>
		public abstract ColumnType ColumnType { get; }

		/// <summary>
		/// Gets the column value's ODBC type.
		/// </summary>
		/// <value>The ODBC type of the column value.</value>
		public abstract OdbcType ValueOdbcType { get; }

		/// <summary>
		/// Gets the name of back end table storing the column properties.
		/// </summary>
		/// <value>The name of back end table storing the column properties.</value>
		protected abstract string BackEndTableName { get; }

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="Column"/> class.
		/// </summary>
		/// <param name="columnId">The identifier of the column.</param>
		/// <param name="table">The column's table.</param>
		/// <exception cref="ArgumentNullException"><paramref name="table"/> is <c>null</c>.</exception>
		internal Column(Guid columnId, Table table)
		{
			// Only the table is checked here; the identifier is taken as given, including an empty
			// GUID.
			if (table == null) throw new ArgumentNullException("table");

			this.Id = columnId;
			_table = table;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Column"/> class.
		/// </summary>
		/// <param name="columnId">The identifier of the column.</param>
		/// <param name="table">The column's table.</param>
		/// <param name="columnName">The name of the column turned into lower case.</param>
		/// <param name="displayName">The label of the column.</param>
		/// <param name="description">The descriotion of the column.</param>
		/// <param name="isNotNull"><c>true</c> if the column is required; otherwise, <c>false</c>.</param>
		/// <param name="orderIndex">The order index of the column.</param>
		/// <param name="customizationlevel">The cudtomization level of the column definition.</param>
		/// <exception cref="ArgumentNullException"><paramref name="table"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="columnName"/> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException"><paramref name="columnName"/> is empty.</exception>
		internal Column(Guid columnId, Table table, string columnName, string displayName, string description, bool isNotNull, int orderIndex, int customizationlevel)
			: this(columnId, table)
		{
			if (table == null) throw new ArgumentNullException("table");
			if (columnName == null) throw new ArgumentNullException("columnName");
			if (columnName.Trim().Length == 0) throw new ArgumentException("The column name cannot be empty.");

			// Names are stored trimmed and in lower case, so "  OrderDate " and "orderdate" give
			// the same name; the Name setter applies the same rule.
			_name = columnName.Trim().ToLower();
			_displayName = displayName;
			_description = description;
			_isNotNull = isNotNull;
			_orderIndex = orderIndex;
			_customizationLevel = customizationlevel;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the column's label. A root admin can read and write the property value.
		/// </summary>
		/// <value>A string label of the column.</value>
		public string DisplayName
		{
			get
			{
				// A null cache triggers a database read. A column whose display name is null in
				// the database is read again on every access.
				if (_displayName == null)
					_displayName = DbValue.GetString(ReadProperty("display_name"));

				return _displayName;
			}
			set
			{
				// Trimming happens before the comparison, so " Label " counts as equal to a cached
				// "Label" and nothing is written.
				if (value != null)
					value = value.Trim();

				// The write is skipped only when a non-empty cached label equals the new one. A
				// null or empty cache always writes, even if the new value is also null or empty.
				if (!String.IsNullOrEmpty(_displayName) && _displayName == value)
					return;

				// WriteProperty throws DbOperationException when no row is updated; the cache is
				// changed only after the write succeeds.
				WriteProperty("display_name", value, OdbcType.NVarChar);
				_displayName = value;
			}
		}

		/// <summary>
		/// Gets or sets the column's description. A root admin can read and write the property value.
		/// </summary>
		/// <value>A string description of the column.</value>
		public string Description
		{
			get
			{
				if (_description == null)
					_description = DbValue.GetString(ReadProperty("description"));

				return _description;
			}
			set
			{
				if (value != null)
					value = value.Trim();

				// Same rule as DisplayName: a null or empty cached description never skips the
				// write.
				if (!String.IsNullOrEmpty(_description) && _description == value)
					return;

				WriteProperty("description", value, OdbcType.NVarChar);
				_description = value;
			}
		}

		/// <summary>
		/// Gets or sets the column's display order. The order defines columns sort ordering within the back end table.
		/// A root admin can control the order of the column within the back end table.
		/// </summary>
		/// <value>An integer index of the column's position.</value>
		public int OrderIndex
		{
			get
			{
				if (!_orderIndex.HasValue)
				{
					var value = DbValue.GetInteger(ReadProperty("order_index"));
					// A database null is cached as 0, so after the first read the getter never
					// returns to the database for this field.
					_orderIndex = value ?? 0;
				}
				return _orderIndex.Value;
			}
			set
			{
				// When the cache is not loaded yet, a nullable int never equals the value, so the
				// first assignment always writes, even when the stored index is the same.
				if (_orderIndex == value)
					return;

				WriteProperty("order_index", value, OdbcType.Int);
				_orderIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether column is required. A root admin can control the property value.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if the column is required; otherwise, <c>false</c>.
		/// </value>
		public bool IsNotNull
		{
			get
			{
				if (!_isNotNull.HasValue)
				{
					var value = DbValue.GetInteger(ReadProperty("is_not_null"));
					// Only a stored 1 means required. Any other number, or null, reads as false.
					_isNotNull = value == 1;
				}
				return _isNotNull.Value;
			}
			set
			{
				// An unloaded cache never equals the value, so the first assignment always calls
				// the procedure.
				if (_isNotNull == value)
					return;

				// Nullability is changed through a stored procedure rather than a direct update of
				// the metadata row.
				Domain.DbAccess.ExecuteNonQuery(
					delegate(DbCommand cmd)
					{
						cmd.CommandText = String.Format("{{call {0}(?,?)}}",
							Domain.GetObjectFullName("meta_set_column_nullability"));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_is_not_null", OdbcType.Int, (value ? 1 : 0)));
					});

				_isNotNull = value;
			}
		}

		/// <summary>
		/// Gets the customization level of the column. A root admin can read the property value.
		/// </summary>
		/// <value>An integer number of the cudtomization level.</value>
		/// <remarks>
		/// Standard column has the customization level equal to zero.
		/// The column is considered as 'system column' when <see cref="CustomizationLevel"/> is equal to zero.
		/// </remarks>
		public int CustomizationLevel
		{
			get
			{
				if (!_customizationLevel.HasValue)
				{
					var value = DbValue.GetInteger(ReadProperty("customization_level"));
					// A database null is treated as level 0, which makes the column count as a
					// system column through IsSystem.
					_customizationLevel = value ?? 0;
				}
				return _customizationLevel.Value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the column is a system column.
		/// </summary>
		/// <value>
		/// 	<see langword="true"/> if the column is a system column; otherwise, <see langword="false"/>.
		/// </value>
		/// <remarks>
		/// Usually, system columns are created during installation of a package
		/// and developer must avoid changing their metadata using core level methods.
		/// </remarks>
		public bool IsSystem
		{
			get { return this.CustomizationLevel == 0; }
		}

		/// <summary>
		/// Gets the column's table.
		/// </summary>
		/// <value>The <see cref="Table"/> object referencing the back end table of the column.</value>
		public Table Table
		{
			get { return _table; }
		}

		/// <summary>
		/// Gets the column's domain.
		/// </summary>
		/// <value>The column's domain.</value>
		public Domain Domain
		{
			get { return this.Table.Domain; }
		}

		/// <summary>
		/// Gets the identifier of the column.
		/// </summary>
		/// <remarks>The identifier of the column is immutable and cannot be changed after creation of the metadata structure.</remarks>
		public Guid Id { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Determines whether the column's metadata already exists.
		/// </summary>
		/// <returns><c>true</c> if the metadata structure exists, <c>false</c> otherwise.</returns>
		public bool Exists()
		{
			var wasFound = false;
			Domain.DbAccess.ExecuteScalar(
				delegate(DbCommand cmd)
				{
					// Only the column id is matched here, not the table id, unlike ReadProperty
					// and WriteProperty.
					cmd.CommandText = String.Format("select count(*) from {0} where {1}=?", this.BackEndTableName, "column_id");
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter("id", OdbcType.Binary, GetRawId()));
				},
				delegate(Object result)
				{
					var count = DbValue.GetInteger(result);
					// A null count is treated as found, so only an explicit 0 returns false.
					wasFound = count != 0 || count == null;
				});
			return wasFound;
		}

		/// <summary>
		/// Permanently removes the column metadata from the domain.
		/// </summary>
		public void Delete()
		{
			// Subclasses get the chance to clean up dependent metadata while the column row still
			// exists.
			PrepareForRemoving();

			Domain.DbAccess.ExecuteNonQuery(
				delegate(DbCommand cmd)
				{
					cmd.CommandText = String.Format("{{call {0}(?)}}", Domain.GetObjectFullName("meta_delete_column"));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));
				});

			// The table cache is updated only after the procedure returns; if the call throws, the
			// cached column stays in place.
			this.Table.DeleteColumnFromCache(this);
		}

		/// <summary>
		/// Gets or sets the name of the column.
		/// </summary>
		/// <value>A unique name of the column in lower case.</value>
		public string Name
		{
			get
			{
				if (_name == null)
					_name = DbValue.GetString(ReadProperty("column_name"));

				return _name;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				if (value.Trim().Length == 0)
					throw new ArgumentException("Column name cannot be empty.");

				// The value is normalised before the equality check, so changing only the case or
				// surrounding spaces of the current name does nothing.
				value = value.Trim().ToLower();
				if (_name == value)
					return;

				// The identifier rule is applied only to a name that actually changes.
				DbRule.TestIdentifier(value);

				Domain.DbAccess.ExecuteNonQuery(
					delegate(DbCommand cmd)
					{
						cmd.CommandText = String.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_rename_column"));

						cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, GetRawId()));
						cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_new_column_name", OdbcType.NVarChar, value));
					});

				// The table cache is cleared before the cached name changes, so it is removed
				// under the old name.
				this.Table.DeleteColumnFromCache(this);
				_name = value;
			}
		}

		/// <summary>
		/// Gets the identifier of the column as a byte array.
		/// </summary>
		/// <returns>The bytes of the column identifier.</returns>
		public Byte[] GetRawId()
		{
			// This is the byte form of Guid.ToByteArray, which is the byte order used for every id
			// parameter in these queries.
			return this.Id.ToByteArray();
		}

		/// <summary>
		/// Creates a new value object representing the 'null' value.
		/// </summary>
		/// <returns>A <see cref="ColumnValue"/> instance representing the 'null' value for non-typed columns; otherwise a typed value.</returns>
		public ColumnValue EmptyValue()
		{
			return new ColumnValue(this, null);
		}

		/// <summary>
		/// Creates a new value object based on a specified value.
		/// </summary>
		/// <param name="columnValue">The value to be hold by the value object.</param>
		/// <returns>A <see cref="ColumnValue"/> instance representing the specified value for non-typed columns; otherwise a typed value.</returns>
		public virtual ColumnValue Value(object columnValue)
		{
			return new ColumnValue(this, columnValue);
		}

		/// <summary>
		/// Prepares the column before removing.
		/// </summary>
		protected virtual void PrepareForRemoving()
		{ }

		/// <summary>
		/// Reads a property value at the column metadata.
		/// </summary>
		/// <param name="propertyName">The name of the property to be read.</param>
		/// <returns>The value of the property.</returns>
		protected object ReadProperty(string propertyName)
		{
			// The property name is placed into the SQL text, not bound as a parameter, so callers
			// pass only fixed column names.
			if (propertyName == null) throw new ArgumentNullException("propertyName");
			if (propertyName.Trim().Length == 0) throw new ArgumentException("Property name cannot be empty.");

			object resultValue = null;
			_table.Domain.DbAccess.ExecuteScalar(
				delegate(DbCommand cmd)
				{
					// When no row matches, the result is whatever ExecuteScalar reports, and the
					// typed getters turn it into null or their defaults.
					cmd.CommandText = String.Format("select {0} from {1} where {2}=? and {3}=?",
						propertyName, this.BackEndTableName, "column_id", "table_id");

					cmd.Parameters.Add(Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, this.Table.GetRawId()));
				},
				delegate(Object result)
				{
					resultValue = result;
				});

			return resultValue;
		}

		/// <summary>
		/// Writes a property value of the column metadata.
		/// </summary>
		/// <param name="propertyName">The name of the property to be written.</param>
		/// <param name="propertyValue">The value to be written.</param>
		/// <param name="propertyType">The ODBC type of the value.</param>
		protected void WriteProperty(string propertyName, object propertyValue, OdbcType propertyType)
		{
			if (propertyName == null) throw new ArgumentNullException("propertyName");
			if (propertyName.Trim().Length == 0) throw new ArgumentException("Property name cannot be empty.");

			// The value is converted with DbValue.GetDbValue so that a null is sent as a database
			// null.
			var affectedRows = _table.Domain.DbAccess.ExecuteNonQuery(
				delegate(DbCommand cmd)
				{
					cmd.CommandText = String.Format("update {0} set {1}=? where {2}=? and {3}=?",
						this.BackEndTableName, propertyName, "column_id", "table_id");

					cmd.Parameters.Add(Domain.DbAccess.CreateParameter("value", propertyType, DbValue.GetDbValue(propertyValue)));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, this.Table.GetRawId()));
				});

			// Zero affected rows means no metadata row matched both ids; this is treated as a
			// failure rather than a silent no-op.
			if (affectedRows < 1)
				throw new DbOperationException();
		}

		/// <summary>
		/// This maps a data source to the table's public or internal full name; any other enum
		/// value throws.
		/// </summary>
		internal String GetDataSourceName(DataSource source)
		{
			switch (source)
			{
				case DataSource.UserView:
					return this.Table.FullName;
				case DataSource.InternalTable:
					return this.Table.FullInternalName;
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Refreshes the column and forces it to reload the metadata from db.
		/// </summary>
		public virtual void Refresh()
		{
			// Only the caches are cleared, while the id and table stay. The next getter access
			// reads from the database again.
			_name = null;
			_displayName = null;
			_description = null;
			_isNotNull = null;
			_customizationLevel = null;
			_orderIndex = null;
		}

		#endregion
	}
}
