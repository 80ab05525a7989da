using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// ViewModel representing a column type.
	/// </summary>
	internal class ColumnTypeVM : ViewModelBase
	{
		private readonly ColumnType _columnType;

		/// <summary>
		/// Constructs a new TableColumnType with the given column type
		/// </summary>
		/// <param name="columnType"></param>
		public ColumnTypeVM( ColumnType columnType )
		{
			_columnType = columnType;
		}

		/// <summary>
		/// Gets the name of the column type.
		/// </summary>
		public String Name { get { return GetColumnTypeName( _columnType ); } }

		/// <summary>
		/// Gets the literal column type.
		/// </summary>
		public ColumnType ColumnType { get { return _columnType; } }

		/// <summary>
		/// Returns the name of the given column type
		/// </summary>
		/// <param name="columnType"></param>
		/// <returns></returns>
		public static String GetColumnTypeName( ColumnType columnType )
		{
			// Maps each type to its lowercase display name. Unlisted values give an empty string
			// instead of throwing.
			switch ( columnType )
			{
				case ColumnType.BigInteger: return "big integer";
				case ColumnType.Binary: return "binary";
				case ColumnType.Boolean: return "boolean";
				case ColumnType.DateTime: return "date and time";
				case ColumnType.Decimal: return "decimal";
				case ColumnType.Enumeration: return "enumeration";
				case ColumnType.Guid: return "guid";
				case ColumnType.Integer: return "integer";
				case ColumnType.Reference: return "reference";
				case ColumnType.SmallInteger: return "small integer";
				case ColumnType.String: return "string";
				case ColumnType.Text: return "text";
				default: return String.Empty;
			}
		}
	}
}
