using System;
using System.Data.Common;
using System.Data.Odbc;

namespace Lormevex.Core
{
	/// <summary>
	/// 	A time interavl column
	/// </summary>
	public sealed class TimeSpanColumn : Column, IDefaultable<TimeSpan?>
	{
		/// <summary>
		/// Holds the cached default in memory; null means either not read yet or no default set.
		/// </summary>
		private TimeSpan? _defaultValue;

		internal TimeSpanColumn(Guid columnId, Table table) : base(columnId, table)
		{
		}

		internal TimeSpanColumn(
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

		/// <summary>
		/// 	Gets the column type.
		/// </summary>
		/// <value>
		/// 	The <see cref="ColumnType"/> of the column.
		/// </value>
		public override ColumnType ColumnType
		{
			get { return ColumnType.TimeSpan; }
		}

		/// <summary>
		/// 	Get the <see cref="T:OdbcType"/> the stores values.
		/// </summary>
		/// <value>
		/// 	The <see cref="T:OdbcType"/> the stores values.
		/// </value>
		public override OdbcType ValueOdbcType
		{
			// Values are stored as tick counts, so the column is numeric rather than a time type.
			get { return OdbcType.Numeric; }
		}

		/// <summary>
		/// 	Gets the name of the back end table.
		/// </summary>
		/// <value>
		/// 	The name of the back end table.
		/// </value>
		protected override string BackEndTableName
		{
			get { return Domain.GetObjectFullName("meta_timespan_columns"); }
		}

		#region IDefaultable<TimeSpan?> Members

		/// <summary>
		/// 	Gets or sets the value used as the default value for the column.
		/// </summary>
		/// <value>
		/// 	A <see cref="TimeSpan">time interval</see> representing the column's default value.
		/// </value>
		public TimeSpan? DefaultValue
		{
			get
			{
				// The cache is filled lazily from the back end, but a null default is never
				// cached, so every read of a column with no default goes to the database again.
				return _defaultValue ?? (_defaultValue = DbValue.GetTimeSpan(ReadProperty(SchemaStrings.Columns.DefaultValueColumn)));
			}

			set
			{
				// A null cache is never treated as equal, so assigning null always reaches the
				// database, and assigning any value to an unread cache is never skipped.
				if(_defaultValue != null && _defaultValue == value)
				{
					return;
				}

				// The interval is stored as its tick count in a numeric column, so one hour is
				// saved as 36000000000; null passes through as a database null.
				decimal? tickCount = null;
				if(value != null)
				{
					tickCount = value.Value.Ticks;
				}

				// The database is written before the cache is updated, so a failing call leaves
				// the cached value unchanged.
				Domain.DbAccess.ExecuteNonQuery(cmd =>
				{
					cmd.CommandText = string.Format(SchemaStrings.CallProcedureSyntax, Domain.GetObjectFullName(SchemaStrings.MetaSetTimeSpanDefaultProcedure));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(SchemaStrings.ColumnIdParameter, OdbcType.Binary, GetRawId()));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(SchemaStrings.Columns.DefaultValueParameter, OdbcType.Decimal, DbValue.GetDbValue(tickCount)));
				});
				_defaultValue = value;
			}
		}

		#endregion

		/// <summary>
		/// 	Creates an <see cref="ColumnValue">column value</see> that represents the current 
		/// 	<see cref="TimeSpanColumn">time interval column</see> and contains an actaual time interval.
		/// </summary>
		/// <param name="columnValue">The time interval value that will be assigned to the resulting column value.</param>
		/// <returns>
		/// 	<see cref="ColumnValue">column value</see> that represents the current 
		/// 	<see cref="TimeSpanColumn">time interval column</see> and contains the supplied time interval.
		/// </returns>
		public override ColumnValue Value(object columnValue)
		{
			// Only a boxed TimeSpan is turned into ticks, and a nullable TimeSpan that holds a
			// value boxes the same way; any other object, including a tick count already given as
			// a number, is stored unchanged.
			if(columnValue is TimeSpan)
			{
				return new ColumnValue(this, ((TimeSpan)columnValue).Ticks);
			}
			return new ColumnValue(this, columnValue);
		}

		/// <summary>
		/// 	Adds a <see cref="TimeSpanColumn">time interval column</see> to the <see cref="Table">table</see>.
		/// </summary>
		/// <param name="table">The <see cref="Table">table</see> the column will be added to.</param>
		/// <param name="columnName">Name of the column to be added.</param>
		/// <exception cref="ArgumentNullException"><c>table</c> is <c>null</c> or <c>columnName</c> is empty or null.</exception>
		/// <exception cref="AlreadyExistsException"><c>table</c> already contains a column named as specified by <c>columnName</c>.</exception>
		/// <example>
		/// <code>
		/// class Program
		/// {
		///     static void Main(string[] args)
		///     {
		///         Domain domain = new Domain(new DbAccess("DSN=my_data_source;UID=my_domain_user;PWD=my_password", "my_domain_schema");
		///         Table testTable = domain.AddTable("TestTable");
		///         var myColumn1 = TimeSpanColumn.Add(testTable, "MyColumn1");
		///         myColumn1.DefaultValue = TimeSpan.FromHours(1);
		///     }
		/// }
		/// </code>
		/// </example>
		public static TimeSpanColumn Add(Table table, string columnName)
		{
			// Only the table is checked here; the name checks and the duplicate check happen
			// inside the table call.
			if(table == null)
			{
				throw new ArgumentNullException("table");
			}

			// The cast uses as, so if the table returns some other column type the result is null
			// rather than an exception.
			return table.AddColumn(columnName, ColumnType.TimeSpan) as TimeSpanColumn;
		}

		/// <summary>
		/// 	Adds a <see cref="TimeSpanColumn">time interval column</see> to the <see cref="Table">table</see>.
		/// </summary>
		/// <param name="table">The <see cref="Table">table</see> the column will be added to.</param>
		/// <param name="columnId">Unique identifier of the column to be added.</param>
		/// <param name="columnName">Name of the column to be added.</param>
		/// <exception cref="ArgumentNullException"><c>table</c> is <c>null</c> or <c>columnName</c> is empty or null.</exception>
		/// <exception cref="AlreadyExistsException"><c>table</c> already contains a column named as specified by <c>columnName</c>.</exception>
		/// <example>
		/// <code>
		/// class Program
		/// {
		///     static void Main(string[] args)
		///     {
		///         Domain domain = new Domain(new DbAccess("DSN=my_data_source;UID=my_domain_user;PWD=my_password", "my_domain_schema");
		///         Table testTable = domain.AddTable(Guid.NewGuid(), "TestTable");
		///         var myColumn1 = TimeSpanColumn.Add(testTable, Guid.NewGuid(), "MyColumn1");
		///         myColumn1.DefaultValue = TimeSpan.FromHours(1);
		///     }
		/// }
		/// </code>
		/// </example>
		public static TimeSpanColumn Add(Table table, Guid columnId, string columnName)
		{
			if(table == null)
			{
				throw new ArgumentNullException("table");
			}

			// Same as the name-only overload, but with a caller-supplied identifier for the new
			// column.
			return table.AddColumn(columnId, columnName, ColumnType.TimeSpan) as TimeSpanColumn;
		}

		/// <summary>
		/// 	Ensures that a particular <see cref="TimeSpanColumn">time interval column</see> exists within a <see cref="Table">table</see>.
		/// </summary>
		/// <param name="table">The <see cref="Table">table</see> that contains the column.</param>
		/// <param name="columnName">Name of the column to be added or retreived.</param>
		/// <returns><see cref="TimeSpanColumn">time interval column</see> named as specified by <c>columnName</c>.</returns>
		/// <exception cref="ArgumentNullException"><c>table</c> is <c>null</c> or <c>columnName</c> is empty or null.</exception>
		/// <example>
		/// <code>
		/// class Program
		/// {
		///     static void Main(string[] args)
		///     {
		///         Domain domain = new Domain(new DbAccess("DSN=my_data_source;UID=my_domain_user;PWD=my_password", "my_domain_schema");
		///         Table testTable = new Table(domain, "TestTable");
		///         var myColumn1 = TimeSpanColumn.Ensure(testTable, "MyColumn1");
		///         myColumn1.DefaultValue = TimeSpan.FromHours(1);
		///     }
		/// }
		/// </code>
		/// </example>
		public static TimeSpanColumn Ensure(Table table, string columnName)
		{
			if(table == null)
			{
				throw new ArgumentNullException("table");
			}

			// Returns the existing column when there is one and creates it otherwise; the as cast
			// yields null if the existing column is not a TimeSpanColumn.
			return table.EnsureColumn(columnName, ColumnType.TimeSpan) as TimeSpanColumn;
		}

		/// <summary>
		/// 	Ensures that a particular <see cref="TimeSpanColumn">time interval column</see> exists within a <see cref="Table">table</see>.
		/// </summary>
		/// <param name="table">The <see cref="Table">table</see> that contains the column.</param>
		/// <param name="columnId">Unique identifier of the column to be added or retreived.</param>
		/// <param name="columnName">Name of the column to be added or retreived.</param>
		/// <returns><see cref="TimeSpanColumn">time interval column</see> named as specified by <c>columnName</c>.</returns>
		/// <exception cref="ArgumentNullException"><c>table</c> is <c>null</c> or <c>columnName</c> is empty or null.</exception>
		/// <example>
		/// <code>
		/// class Program
		/// {
		///     static void Main(string[] args)
		///     {
		///         Domain domain = new Domain(new DbAccess("DSN=my_data_source;UID=my_domain_user;PWD=my_password", "my_domain_schema");
		///         Table testTable = new Table(domain, Guid.NewGuid(), "TestTable");
		///         var myColumn1 = TimeSpanColumn.Ensure(testTable, Guid.NewGuid(), "MyColumn1");
		///         myColumn1.DefaultValue = TimeSpan.FromHours(1);
		///     }
		/// }
		/// </code>
		/// </example>
		public static TimeSpanColumn Ensure(Table table, Guid columnId, string columnName)
		{
			if(table == null)
			{
				throw new ArgumentNullException("table");
			}

			// Same as the name-only overload, with a caller-supplied identifier used when the
			// column has to be created.
			return table.EnsureColumn(columnId, columnName, ColumnType.TimeSpan) as TimeSpanColumn;
		}
	}
}
