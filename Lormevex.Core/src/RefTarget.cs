using System;
using System.Data.Common;
using System.Data.Odbc;

namespace Lormevex.Core
{
	/// <summary>
	/// Represents the definition of a reference target table at the reference column.
	/// </summary>
	/// <remarks>
	/// The reference column definition generally represents column metadata structure.
	/// It is used to:
	/// - read and write target table properties;
	/// - detect whether the target table is registered at the reference column;
	/// - provide access to the referenced column;
	/// - delete the target table registration.
	/// </remarks>
	public sealed class RefTarget: IRemovable, IRefreshable
	{
		#region Fields

		/// <summary>
		/// The pair of reference column and target table is the key of this registration's row.
		/// </summary>
		private readonly RefColumn _column;
		private readonly Table _refTable;
		private bool? _hasCascadeDelete;

		#endregion

		#region Construction

		internal RefTarget(RefColumn column, Table refTable)
		{
			if (column == null) throw new ArgumentNullException("column");
			if (refTable == null) throw new ArgumentNullException("refTable");

			_column = column;
			_refTable = refTable;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the target's domain.
		/// </summary>
		/// <value>The target's domain.</value>
		public Domain Domain
		{
			get { return _column.Domain; }
		}

		/// <summary>
		/// Gets the target's column.
		/// </summary>
		/// <value>The <see cref="RefColumn"/> object referencing the reference column of the target.</value>
		public RefColumn Column
		{
			get { return _column; }
		}

		/// <summary>
		/// Gets the reference table.
		/// </summary>
		/// <value>The <see cref="Table"/> object referencing the target table.</value>
		public Table RefTable
		{
			get { return _refTable; }
		}

		/// <summary>
		/// Gets column's back end table.
		/// </summary>
		/// <value>The <see cref="Table"/> instance referencing the column's back end table.</value>
		public Table Table
		{
			get { return _column.Table; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the target records must be deleted on table deleting.
		/// </summary>
		/// <value><c>true</c> if the target table records must be removed; otherwise, <c>false</c>.</value>
		public bool HasCascadeDelete
		{
			get
			{
				// Only a stored 1 means cascade delete; null or any other number reads as false.
				if (_hasCascadeDelete == null)
				{
					var value = DbValue.GetInteger(ReadProperty("cascade_delete"));
					_hasCascadeDelete = value == 1;
				}
				return _hasCascadeDelete.Value;
			}
			set
			{
				// An unloaded cache never equals the value, so the first assignment always writes.
				if (_hasCascadeDelete == value)
					return;

				// Stored as 1 or 0. The update throws DbOperationException if no registration row
				// exists.
				WriteProperty("cascade_delete", value ? 1 : 0, OdbcType.Int);
				_hasCascadeDelete = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Removes the target table registration.
		/// </summary>
		public void Delete()
		{
			// Removal goes through the reference column so that it can maintain its own target
			// list.
			this.Column.DeleteTarget(this.RefTable);
		}

		/// <summary>
		/// Determines whether the target table is registered at the reference column.
		/// </summary>
		/// <returns><c>true</c> if the target table is registered, <c>false</c> otherwise.</returns>
		public bool Exists()
		{
			var wasFound = false;
			this.Domain.DbAccess.ExecuteScalar(
				delegate(DbCommand cmd)
				{
					cmd.CommandText = String.Format("select count(*) from {0} where {1}=? and {2}=?",
						this.Domain.GetObjectFullName("meta_ref_targets"), "column_id", "ref_table_id");

					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, this.Column.GetRawId()));
					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("ref_table", OdbcType.Binary, this.RefTable.GetRawId()));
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
			this.Domain.DbAccess.ExecuteScalar(
				delegate(DbCommand cmd)
				{
					// The property name becomes part of the SQL text, while the ids are bound in
					// placeholder order.
					cmd.CommandText = String.Format("select {0} from {1} where {2}=? and {3}=?",
						propertyName, this.Domain.GetObjectFullName("meta_ref_targets"), "column_id", "ref_table_id");

					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, this.Column.GetRawId()));
					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("ref_table_id", OdbcType.Binary, this.RefTable.GetRawId()));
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

			var affectedRows = this.Domain.DbAccess.ExecuteNonQuery(
				delegate(DbCommand cmd)
				{
					cmd.CommandText = String.Format("update {0} set {1}=? where {2}=? and {3}=?",
						this.Domain.GetObjectFullName("meta_ref_targets"), propertyName, "column_id", "ref_table_id");

					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("value", propertyType, DbValue.GetDbValue(propertyValue)));
					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, this.Column.GetRawId()));
					cmd.Parameters.Add(this.Domain.DbAccess.CreateParameter("ref_table_id", OdbcType.Binary, this.RefTable.GetRawId()));
				});

			// Zero updated rows means the target is not registered for this column.
			if (affectedRows < 1)
				throw new DbOperationException();
		}

		/// <summary>
		/// Refreshes the target and forces it to reload the metadata from db.
		/// </summary>
		public void Refresh()
		{
			// Only the cascade flag is cached, so only that flag is reset.
			_hasCascadeDelete = null;
		}

		#endregion
	}
}
