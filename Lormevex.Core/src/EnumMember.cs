using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace Lormevex.Core
{
	/// <summary>
	/// Represents the definition of a specific named integer value at the enum column.
	/// </summary>
	/// <remarks>
	/// The enum column definition generally represents column metadata structure.
	/// It is used to:
	/// - read and write member properties;
	/// - detect whether the member is registered at the enum column;
	/// - provide access to the column;
	/// - delete the member registration.
	/// </remarks>
	public sealed class EnumMember: IRemovable, IRefreshable
	{
		#region Fields

		private readonly EnumColumn _column;
		/// <summary>
		/// The value is part of the row key together with the column id, so changing it changes
		/// which row later reads and writes address.
		/// </summary>
		private Int32 _value;
		private string _displayName;

		#endregion

		#region Construction

		internal EnumMember(EnumColumn column, Int32 value)
		{
			if (column == null) throw new ArgumentNullException("column");

			_column = column;
			_value = value;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the member's domain.
		/// </summary>
		/// <value>The member's domain.</value>
		public Domain Domain
		{
			get { return this.Column.Domain; }
		}

		/// <summary>
		/// Gets the member's column.
		/// </summary>
		/// <value>The column of the member.</value>
		public EnumColumn Column
		{
			get { return _column; }
		}

		/// <summary>
		/// Gets or sets the numeric value of the member.
		/// </summary>
		/// <value>An arbitrary integer number allocated by the member.</value>
		public Int32 Value
		{
			get
			{
				return _value;
			}
			set
			{
				// No call is made if the value is unchanged.
				if (_value == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(
					delegate(DbCommand cmd)
					{
						cmd.CommandText = String.Format("{{call {0}(?,?,?)}}",
							Domain.GetObjectFullName("meta_set_enum_member_value"));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, Column.GetRawId()));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_old_value", OdbcType.Int, _value));

						cmd.Parameters.Add(
							Domain.DbAccess.CreateParameter("a_new_value", OdbcType.Int, value));
					});

				// The cache changes only after the procedure succeeds, so a failed call leaves
				// this member addressing its old row.
				_value = value;
				// The column is refreshed because its member metadata changed in the database.
				this.Column.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets the member's label.
		/// </summary>
		/// <value>A string label of the member.</value>
		public string DisplayName
		{
			get
			{
				if (_displayName == null)
					_displayName = DbValue.GetString(ReadProperty("display_name"));

				return _displayName;
			}
			set
			{
				if (value != null)
					value = value.Trim();

				// A null or empty cached label never skips the write, even when the new label is
				// also empty.
				if (!String.IsNullOrEmpty(_displayName) && _displayName == value)
					return;

				WriteProperty("display_name", value, OdbcType.NVarChar);
				_displayName = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Removes the member registration.
		/// </summary>
		public void Delete()
		{
			// The current Value is the key for deletion, so a value change made through this
			// member is taken into account.
			this.Column.DeleteMember(this.Value);
		}

		/// <summary>
		/// Determines whether the member is registered at the enum column.
		/// </summary>
		/// <returns><c>true</c> if the member is registered, <c>false</c> otherwise.</returns>
		public bool Exists()
		{
			var wasFound = false;
			this.Domain.DbAccess.ExecuteScalar(
				delegate(DbCommand cmd)
				{
					cmd.CommandText = String.Format("select count(*) from {0} where {1}=? and {2}=?",
						this.Domain.GetObjectFullName("meta_enum_members"), "column_id", "value");

					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, this.Column.GetRawId()));
					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("member_value", OdbcType.Int, this.Value));
				},
				delegate(Object result)
				{
					var count = DbValue.GetInteger(result);
					// A null count counts as registered; only an explicit 0 returns false.
					wasFound = count != 0 || count == null;
				});
			return wasFound;
		}

		private object ReadProperty(String propertyName)
		{
			if (propertyName == null) throw new ArgumentNullException("propertyName");
			if (propertyName.Trim().Length == 0) throw new ArgumentException("Property name cannot be empty.");

			Object resultValue = null;
			this.Column.Domain.DbAccess.ExecuteScalar(
				delegate(DbCommand cmd)
				{
					cmd.CommandText = String.Format("select {0} from {1} where {2}=? and {3}=?",
						propertyName, this.Domain.GetObjectFullName("meta_enum_members"), "column_id", "value");

					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, this.Column.GetRawId()));
					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("value", OdbcType.Int, this.Value));
				},
				delegate(Object result)
				{
					resultValue = result;
				});

			return resultValue;
		}

		private void WriteProperty(String propertyName, Object propertyValue, OdbcType propertyType)
		{
			if (propertyName == null) throw new ArgumentNullException("propertyName");
			if (propertyName.Trim().Length == 0) throw new ArgumentException("Property name cannot be empty.");

			var affectedRows = this.Column.Table.Domain.DbAccess.ExecuteNonQuery(
				delegate(DbCommand cmd)
				{
					cmd.CommandText = String.Format("update {0} set {1}=? where {2}=? and {3}=?",
						this.Domain.GetObjectFullName("meta_enum_members"), propertyName, "column_id", "value");

					// Parameters are bound by position, not by name, so the order must follow the
					// placeholders: new value, column id, member value.
					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("property", propertyType, DbValue.GetDbValue(propertyValue)));
					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, this.Column.GetRawId()));
					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("value", OdbcType.Int, this.Value));
				});

			if (affectedRows < 1)
				throw new DbOperationException();
		}

		/// <summary>
		/// Refreshes the member and forces it to reload the metadata from db.
		/// </summary>
		public void Refresh()
		{
			// The value is the key and is not cached from the database, so only the label is
			// reset.
			_displayName = null;
		}

		#endregion
	}
}
