/*
 * Describes a date-and-time column whose default value and lower and upper bounds are stored as
 * back-end metadata. The getters read each value through ReadProperty and keep it in a nullable
 * field. Each setter writes the new value through a stored procedure, passing the column's raw id
 * and the value, and then updates the field. Refresh empties the fields so the next read goes back
 * to the database. The static Add and Ensure helpers leave creation to the owning Table.
 */
using System;
using System.Data.Odbc;
using System.Data;
using System.Data.Common;

namespace Lormevex.Core
{
	public sealed class DateTimeColumn:
		Column, IDefaultable<DateTime?>, IBoundable<DateTime?>
	{
		#region Constructor

		internal DateTimeColumn(Guid columnId, Table table)
			: base(columnId, table)
		{
		}

		internal DateTimeColumn(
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
				return ColumnType.DateTime;
			}
		}

		public override OdbcType ValueOdbcType
		{
			get
			{
				return OdbcType.DateTime;
			}
		}

		protected override String BackEndTableName
		{
			get
			{
				return Domain.GetObjectFullName("meta_datetime_columns");
			}
		}

		#endregion

		#region IBoundable<DateTime> Members

		public DateTime? Maximum
		{
			get
			{
				// An empty field counts as not loaded, so a column whose stored maximum is null
				// queries the database on every get.
				if (!_maximum.HasValue)
					_maximum = DbValue.GetDateTime(this.ReadProperty("maximum"));

				return _maximum;
			}
			set
			{
				// The database call is skipped only when a loaded value equals the new one. With
				// an empty field, setting any value, even null, still runs the procedure.
				if (_maximum.HasValue && _maximum == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					// The doubled braces produce the ODBC call escape, "{call <full name>(?,?)}".
					// The markers are positional, so the id parameter must be added before the
					// value.
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_datetime_maximum"));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_column_id",
						OdbcType.Binary,
						GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_maximum",
						OdbcType.DateTime,
						DbValue.GetDbValue(value)));
				});
				// The field changes only after ExecuteNonQuery returns, so a call that throws
				// leaves the previous cached value in place.
				_maximum = value;
			}
		}

		public DateTime? Minimum
		{
			get
			{
				if (!_minimum.HasValue)
					_minimum = DbValue.GetDateTime(this.ReadProperty("minimum"));

				return _minimum;
			}
			set
			{
				if (_minimum.HasValue && _minimum == value)
					return;


				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_datetime_minimum"));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_column_id",
						OdbcType.Binary,
						GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_minimum",
						OdbcType.DateTime,
						DbValue.GetDbValue(value)));
				});
				_minimum = value;
			}
		}

		#endregion

		#region IDefaultable<DateTime?> Members

		public DateTime? DefaultValue
		{
			get
			{
				// Unlike Maximum and Minimum, the value read here is not stored in the field. Only
				// the setter fills it, so each get with an empty field queries again.
				return _defaultValue ?? DbValue.GetDateTime(this.ReadProperty("default_value"));
			}
			set
			{
				if (_defaultValue.HasValue && _defaultValue == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_datetime_default"));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_column_id",
						OdbcType.Binary,
						GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_default_value",
						OdbcType.DateTime,
						DbValue.GetDbValue(value)));
				});

				_defaultValue = value;
			}
		}

		#endregion

		#region Protected members

		public override void Refresh()
		{
			base.Refresh();
			// Clearing the three fields after base.Refresh makes the next get of each property
			// read current metadata.
			_defaultValue = null;
			_maximum = null;
			_minimum = null;
		}

		#endregion

		#region Static interface

		public static DateTimeColumn Add(Table table, String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			// The as cast gives null rather than throwing if the table returns a column of another
			// class.
			return table.AddColumn(columnName, ColumnType.DateTime) as DateTimeColumn;
		}

		public static DateTimeColumn Add(
			Table table,
			Guid columnId,
			String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.AddColumn(columnId, columnName, ColumnType.DateTime) as DateTimeColumn;
		}

		public static DateTimeColumn Ensure(Table table, String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.EnsureColumn(columnName, ColumnType.DateTime) as DateTimeColumn;
		}

		public static DateTimeColumn Ensure(
			Table table,
			Guid columnId,
			String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.EnsureColumn(columnId, columnName, ColumnType.DateTime) as DateTimeColumn;
		}

		#endregion

		#region Member variables
		private DateTime? _defaultValue;
		private DateTime? _minimum;
		private DateTime? _maximum;
		#endregion
	}
}
