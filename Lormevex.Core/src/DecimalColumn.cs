/*
 * Describes a decimal column whose default, minimum, maximum, precision and scale are stored as
 * back-end metadata. Each property loads its value lazily through ReadProperty into a nullable
 * field and reloads while that field is empty. Each setter calls its own stored procedure with the
 * column's raw id and the new value, then caches the value. Refresh clears all five fields so
 * later reads fetch current metadata. The static Add and Ensure helpers check the table argument
 * and leave creation to Table.
 */
using System;
using System.Data.Odbc;
using System.Data;
using System.Data.Common;

namespace Lormevex.Core
{
	public sealed class DecimalColumn:
		Column, IDefaultable<Decimal?>, IBoundable<Decimal?>
	{
		#region Constructor

		internal DecimalColumn(Guid columnId, Table table)
			: base(columnId, table)
		{
		}

		internal DecimalColumn(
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
				return ColumnType.Decimal;
			}
		}

		public override OdbcType ValueOdbcType
		{
			get
			{
				return OdbcType.Decimal;
			}
		}

		public int? Precision
		{
			get
			{
				// Precision is read as an integer. A null stored precision leaves the field empty,
				// so it is read again on the next access.
				if (!_precision.HasValue)
					_precision = DbValue.GetInteger(this.ReadProperty("precision"));

				return _precision;
			}
			set
			{
				// Only a loaded, equal value avoids the call. When the field is empty, every set
				// reaches the database, including setting null.
				if (_precision.HasValue && _precision == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					// This expands to "{call <full name>(?,?)}". The two markers bind in the order
					// the parameters are added: the id first, then the precision.
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_decimal_precision"));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_column_id",
						OdbcType.Binary,
						GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_precision",
						OdbcType.Decimal,
						DbValue.GetDbValue(value)));
				});
				// This is reached only if the procedure call did not throw, so the cache never
				// gets ahead of a failed write.
				_precision = value;
			}
		}

		public int? Scale
		{
			get
			{
				if (!_scale.HasValue)
					_scale = DbValue.GetInteger(this.ReadProperty("scale"));

				return _scale;
			}
			set
			{
				if (_scale.HasValue && _scale == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					// Same call shape as the precision setter, with the scale procedure and the
					// scale as the second positional parameter.
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_decimal_scale"));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_column_id",
						OdbcType.Binary,
						GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_scale",
						OdbcType.Decimal,
						DbValue.GetDbValue(value)));
				});
				_scale = value;
			}
		}

		protected override String BackEndTableName
		{
			get
			{
				return Domain.GetObjectFullName("meta_decimal_columns");
			}
		}

		#endregion

		#region IBoundable<Decimal> Members

		public Decimal? Minimum
		{
			get
			{
				// GetDecimal converts the raw property value. An empty stored minimum keeps the
				// field null and costs a new query on each get.
				if (!_minimum.HasValue)
					_minimum = DbValue.GetDecimal(this.ReadProperty("minimum"));

				return _minimum;
			}
			set
			{
				if (_minimum.HasValue && _minimum == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					cmd.CommandText = String.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_decimal_minimum"));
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

		public Decimal? Maximum
		{
			get
			{
				if (!_maximum.HasValue)
					_maximum = DbValue.GetDecimal(this.ReadProperty("maximum"));

				return _maximum;
			}
			set
			{
				// Skips the write only when a maximum is already cached and equal to the new
				// value.
				if (_maximum.HasValue && _maximum == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_decimal_maximum"));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_column_id",
						OdbcType.Binary,
						GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
						"a_maximum",
						OdbcType.Decimal,
						DbValue.GetDbValue(value)));
				});
				_maximum = value;
			}
		}

		#endregion

		#region IDefaultable<Decimal?> Members

		public Decimal? DefaultValue
		{
			get
			{
				// Here the loaded default is kept in the field, so a non-null default is read from
				// the database once until Refresh.
				if (!_defaultValue.HasValue)
					_defaultValue = DbValue.GetDecimal(this.ReadProperty("default_value"));

				return _defaultValue;
			}
			set
			{
				if (_defaultValue.HasValue && _defaultValue == value)
					return;

				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_decimal_default"));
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
			// The base state is refreshed first, then every cached field here, precision and scale
			// included, is cleared so each property reloads on its next access.
			base.Refresh();
			_defaultValue = null;
			_maximum = null;
			_minimum = null;
			_scale = null;
			_precision = null;
		}

		#endregion

		#region Static interface

		public static DecimalColumn Add(Table table, String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			// Returns null if the table hands back a column that is not a DecimalColumn.
			return table.AddColumn(columnName, ColumnType.Decimal) as DecimalColumn;
		}

		public static DecimalColumn Add(
			Table table,
			Guid columnId,
			String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.AddColumn(columnId, columnName, ColumnType.Decimal) as DecimalColumn;
		}

		public static DecimalColumn Ensure(Table table, String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			// Same null check and cast as Add, going through Table.EnsureColumn with the decimal
			// column type.
			return table.EnsureColumn(columnName, ColumnType.Decimal) as DecimalColumn;
		}

		public static DecimalColumn Ensure(
			Table table,
			Guid columnId,
			String columnName)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			return table.EnsureColumn(columnId, columnName, ColumnType.Decimal) as DecimalColumn;
		}

		#endregion

		#region Member variables
		private Decimal? _defaultValue;
		private Decimal? _maximum;
		private Decimal? _minimum;
		private int? _precision;
		private int? _scale;
		#endregion
	}
}
