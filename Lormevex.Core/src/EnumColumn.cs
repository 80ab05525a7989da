/*
 * Describes an enumeration column whose values are integers. Its allowed values are rows in a
 * member metadata table matched by column id. Its default and value-checking flag are cached
 * metadata properties loaded through ReadProperty and written through stored procedures. Members,
 * GetMember, AddMember and DeleteMember go to the database on each call and wrap values in
 * EnumMember objects without caching them. DeleteMember clears a matching default before removing
 * the value. PrepareForRemoving drops the not-null flag and deletes each member before the column
 * goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;
using System.Data;
using System.Data.Common;

namespace Lormevex.Core
{
	public sealed class EnumColumn:Column, IDefaultable<Int32?>
	{
		#region Constructor

		internal EnumColumn(Guid columnId, Table table)
			: base(columnId, table)
		{
		}

		internal EnumColumn(
			Guid columnId,
			Table table,
            string columnName,
            string displayName,
            string description,
            bool isNotNull, 
			int orderIndex, 
			int customizationlevel)
			: base(columnId, table, columnName, displayName, description, isNotNull,  orderIndex, customizationlevel)
		{
		}

		#endregion

		#region Protected and internal interface

		public override ColumnType ColumnType
		{
			get
			{
				return ColumnType.Enumeration;
			}
		}

		public override OdbcType ValueOdbcType
		{
			get
			{
				return OdbcType.Int;
			}
		}
		#endregion

		#region Members

		public ICollection<EnumMember> Members
		{
			get
			{
				// A new list is built on each get, so callers receive a snapshot of the member
				// rows at the time of the call.
				List<EnumMember> resultList = new List<EnumMember>();
				Domain.DbAccess.ExecuteReader(
						cmd =>
						{
							// Only the table name comes from Domain. The column names are fixed,
							// and the column's raw id binds to the single marker.
							cmd.CommandText = string.Format("select {0} from {1} where {2}=?", "value", Domain.GetObjectFullName("meta_enum_members"), "column_id");

							cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
								"column_id",
								OdbcType.Binary,
								GetRawId()));
						},
						reader =>
						{
							Int32? val = DbValue.GetInteger(reader, "value");
							// A member row with a null value is treated as a database error and
							// aborts the whole read.
							if (val == null)
								throw new DbOperationException();

							// Each row becomes a new EnumMember tied to this column, so repeated
							// gets return distinct objects for the same value.
							resultList.Add(new EnumMember(this, val.Value));
							
						});

				return resultList;

			}
		}

		protected override string BackEndTableName
		{
			get
			{
				return Domain.GetObjectFullName("meta_enum_columns");
			}
		}
		#endregion

		#region IDefaultable<Int32?> Members

		public Int32? DefaultValue
		{
			get
			{
				if (!_defaultValue.HasValue)
					_defaultValue = DbValue.GetInteger(this.ReadProperty("default_value"));

				return _defaultValue;
			}
			set
			{
				if (_defaultValue.HasValue && _defaultValue == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_enum_default"));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_column_id",
						OdbcType.Binary,
						GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_default_value",
						OdbcType.Decimal,
						DbValue.GetDbValue(value)));
				});

				_defaultValue = value;
			}
		}

		#endregion

		#region Members functions
		public EnumMember GetMember(int value)
		{
			bool valueWasFound = false;
			Domain.DbAccess.ExecuteReader(
					cmd =>
					{
						// A constant is selected per matching row, because the result is used only
						// to learn whether any row exists.
						cmd.CommandText = string.Format("select 1 from {0} where {1}=? and {2}=?", Domain.GetObjectFullName("meta_enum_members"), "column_id", "value");

						cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
							"column_id",
							OdbcType.Binary,
							GetRawId()));
						cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
							"value",
							OdbcType.Int,
							value));
					},
					reader =>
					{
						// The reader callback runs once per row, so any row at all marks the value
						// as present.
						valueWasFound = true;
					});

			if (valueWasFound)
				return new EnumMember(this, value);

			// With no matching row, the value is not a member of this column and null is returned.
			return null;
		}

		public EnumMember AddMember(int value)
		{
			Domain.DbAccess.ExecuteNonQuery(cmd =>
			{
				cmd.CommandText = String.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_add_enum_member"));
				cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
					"a_column_id",
					OdbcType.Binary,
					GetRawId()));
				cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
					"a_value",
					OdbcType.Int,
					value));
			});
			// The returned member is built from the argument and is not read back from the
			// database.
			return new EnumMember(this, value);
		}

		public void DeleteMember(EnumMember enumMember)
		{
			if (enumMember == null)
				throw new ArgumentNullException("enumMember");

			DeleteMember(enumMember.Value);
		}

		public void DeleteMember(int value)
		{
			// Clears the default first when it names the value being removed. For example, with a
			// default of 3, DeleteMember(3) sets DefaultValue to null through its own procedure
			// call and then deletes member 3.
			if (DefaultValue == value)
				DefaultValue = null;

			Domain.DbAccess.ExecuteNonQuery(cmd =>
			{
				cmd.CommandText = String.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_delete_enum_member"));
				cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
					"a_column_id",
					OdbcType.Binary,
					GetRawId()));
				cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
					"a_value",
					OdbcType.Int,
					value));
			});
		}
		#endregion

		#region ValueChecking
		public bool HasValueChecking
		{
			get
			{
				if (!_valueChecking.HasValue)
				{
					_valueChecking = DbValue.GetBoolean(this.ReadProperty("value_checking"));
				}
				// A null stored flag is reported as false.
				return _valueChecking == true;
			}
			set
			{
				// Comparing bool? with bool is false while the field is empty, so the first set
				// after loading or Refresh always reaches the database.
				if (_valueChecking == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_enum_value_checking"));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_column_id",
						OdbcType.Binary,
						GetRawId()));
					// The flag is sent as the integer 1 or 0.
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_value_checking",
						OdbcType.Int,
						value ? 1 : 0));
				});

				_valueChecking = value;
			}
		}
		#endregion

		#region Overrided Members
		protected override void PrepareForRemoving()			
		{
			// The not-null flag is cleared before the members are deleted.
			IsNotNull = false;
			// Members returns a fresh list, so deleting members inside the loop does not alter the
			// collection being enumerated.
			foreach (EnumMember member in Members)
			{
				member.Delete();
			}
		}

		public override void Refresh()
		{
			base.Refresh();
			_defaultValue = null;
			// Both cached fields are emptied after base.Refresh, so the default and the flag
			// reload on their next access.
			_valueChecking = null;
		}
		#endregion

		#region Static interface

		public static EnumColumn Add(Table table, String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.AddColumn(columnName, ColumnType.Enumeration) as EnumColumn;
		}

		public static EnumColumn Add(
			Table table,
			Guid columnId,
			String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.AddColumn(columnId, columnName, ColumnType.Enumeration) as EnumColumn;
		}

		public static EnumColumn Ensure(Table table, String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.EnsureColumn(columnName, ColumnType.Enumeration) as EnumColumn;
		}

		public static EnumColumn Ensure(
			Table table,
			Guid columnId,
			String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.EnsureColumn(columnId, columnName, ColumnType.Enumeration) as EnumColumn;
		}

		#endregion

		#region Member variables
		private Int32? _defaultValue;
		private bool? _valueChecking;
		#endregion
	}
}
