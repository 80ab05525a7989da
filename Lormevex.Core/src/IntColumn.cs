/*
 * Describes an integer column whose default value and lower and upper bounds are stored as
 * back-end metadata. Each getter loads its value lazily through ReadProperty into a nullable
 * field. Each setter sends the new value to a stored procedure together with the column's raw id
 * and then caches it. Refresh empties the fields to force fresh reads. The static Add and Ensure
 * helpers check the table argument and leave creation to Table.
 */
using System;
using System.Data.Odbc;
using System.Data.Common;

namespace Lormevex.Core
{
	public sealed class IntColumn:
		Column, IDefaultable<Int32?>, IBoundable<Int32?>
	{
		#region Constructor

		
		internal IntColumn(Guid columnId, Table table)
			: base(columnId, table)
		{
		}

		
		internal IntColumn(
			Guid columnId,
			Table table,
            string columnName,
            string displayName,
            string description,
            bool isNotNull, 
			int orderIndex, 
			int customizationlevel)
			: base(columnId, table, columnName, displayName, description, isNotNull, orderIndex, customizationlevel)
		{
		}

		#endregion

		#region Protected and internal interface

		public override ColumnType ColumnType
		{
			get
			{
				return ColumnType.Integer;
			}
		}

		public override OdbcType ValueOdbcType
		{
			get
			{
				return OdbcType.Int;
			}
		}

		protected override String BackEndTableName
		{
			get
			{
				return Domain.GetObjectFullName("meta_int_columns");
			}
		}

		#endregion

		#region IBoundable<Int32> Members

		public Int32? Maximum
		{
			get
			{
				// The field stays null when the stored maximum is null, so such a column queries
				// the database on every get.
				if (!_maximum.HasValue)
					_maximum = DbValue.GetInteger(this.ReadProperty("maximum"));

				return _maximum;
			}
			set
			{
				// The procedure runs unless an equal maximum is already cached. Setting a value
				// while the field is empty always writes.
				if (_maximum.HasValue && _maximum == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					// Produces "{call <full name>(?,?)}". Parameters bind by position, so the
					// column id must be added before the maximum.
					cmd.CommandText = String.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_int_maximum"));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_column_id",
						OdbcType.Binary,
						GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_maximum",
						OdbcType.Decimal,
						DbValue.GetDbValue(value)));
				});
				// The cache is updated only after a successful call, because an exception from
				// ExecuteNonQuery skips this line.
				_maximum = value;
			}
		}

		public Int32? Minimum
		{
			get
			{
				if (!_minimum.HasValue)
					_minimum = DbValue.GetInteger(this.ReadProperty("minimum"));

				return _minimum;
			}
			set
			{
				if (_minimum.HasValue && _minimum == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_int_minimum"));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_column_id",
						OdbcType.Binary,
						GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_minimum",
						OdbcType.Decimal,
						DbValue.GetDbValue(value)));
				});
				_minimum = value;
			}
		}

		#endregion

		#region IDefaultable<Int32?> Members

		public Int32? DefaultValue
		{
			get
			{
				// The loaded default stays cached until Refresh or a later set replaces it.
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
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_int_default"));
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

		#region Protected members

		public override void Refresh()
		{
			// The base state is refreshed first, then the three cached fields are cleared so each
			// property rereads its metadata.
			base.Refresh();
			_defaultValue = null;
			_maximum = null;
			_minimum = null;
		}
		#endregion

		#region Static interface

		public static IntColumn Add(Table table, String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			// The as cast yields null if the table returns a column that is not an IntColumn.
			return table.AddColumn(columnName, ColumnType.Integer) as IntColumn;
		}

		public static IntColumn Add(
			Table table,
			Guid columnId,
			String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.AddColumn(columnId, columnName, ColumnType.Integer) as IntColumn;
		}

		public static IntColumn Ensure(Table table, String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			// Same null check and cast as Add, going through Table.EnsureColumn with the integer
			// column type.
			return table.EnsureColumn(columnName, ColumnType.Integer) as IntColumn;
		}

		public static IntColumn Ensure(
			Table table,
			Guid columnId,
			String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.EnsureColumn(columnId, columnName, ColumnType.Integer) as IntColumn;
		}

		#endregion

		#region Member variables
		private Int32? _defaultValue;
		private Int32? _minimum;
		private Int32? _maximum;
		#endregion
	}
}
