using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// ViewModel for the columns with a default value and bounds (small, big and plain integer,
	/// decimal). The edited copies reach the column only when Save runs.
	/// </summary>
	internal abstract class NumericTableColumnPropsVM<TColumn, T> : ViewModelBase, ITableColumnSpecificProps
		where TColumn : Column, IDefaultable<T?>, IBoundable<T?>
		where T : struct
	{
		protected readonly TColumn _column;
		private T? _columnDefaultValue;
		private T? _columnMinimumValue;
		private T? _columnMaximumValue;

		protected NumericTableColumnPropsVM( TColumn column )
		{
			if ( column == null ) throw new ArgumentNullException( "column" );
			_column = column;
			PopulateColumnProperties();
		}

		public abstract ColumnType TargetColumnType { get; }

		/// <summary>
		/// The minimum must not exceed the maximum, and the default must lie within the bounds
		/// that are set (nulls are not compared).
		/// </summary>
		public virtual Boolean AllFieldsAreValid
		{
			get { return !Greater( _columnMinimumValue, _columnMaximumValue ) && !Greater( _columnMinimumValue, _columnDefaultValue ) && !Greater( _columnDefaultValue, _columnMaximumValue ); }
		}

		private static Boolean Greater( T? a, T? b )
		{
			return a != null && b != null && Nullable.Compare( a, b ) > 0;
		}

		public virtual Boolean HasUnsavedChanges
		{
			get
			{
				return !Nullable.Equals( _columnDefaultValue, ErrorHandler.TryExecuteDbAction( () => _column.DefaultValue, _column.Domain ) )
					|| !Nullable.Equals( _columnMinimumValue, ErrorHandler.TryExecuteDbAction( () => _column.Minimum, _column.Domain ) )
					|| !Nullable.Equals( _columnMaximumValue, ErrorHandler.TryExecuteDbAction( () => _column.Maximum, _column.Domain ) );
			}
		}

		public T? DefaultValue
		{
			get { return _columnDefaultValue; }
			set { Set( ref _columnDefaultValue, value, "DefaultValue" ); }
		}

		public T? MinimumValue
		{
			get { return _columnMinimumValue; }
			set { Set( ref _columnMinimumValue, value, "MinimumValue" ); }
		}

		public T? MaximumValue
		{
			get { return _columnMaximumValue; }
			set { Set( ref _columnMaximumValue, value, "MaximumValue" ); }
		}

		/// <summary>
		/// Assigning the same value does nothing; a real change also raises HasUnsavedChanges.
		/// </summary>
		protected void Set<TValue>( ref TValue field, TValue value, String propertyName )
		{
			if ( Equals( field, value ) ) return;
			field = value;
			RaisePropertyChanged( propertyName );
			RaisePropertyChanged( "HasUnsavedChanges" );
		}

		// The fields are assigned directly, so loading raises no HasUnsavedChanges notice.
		protected virtual void PopulateColumnProperties()
		{
			ErrorHandler.TryExecuteDbAction( () =>
			{
				_columnDefaultValue = _column.DefaultValue;
				_columnMinimumValue = _column.Minimum;
				_columnMaximumValue = _column.Maximum;
			}, _column.Domain );

			RaisePropertyChanged( "DefaultValue" );
			RaisePropertyChanged( "MinimumValue" );
			RaisePropertyChanged( "MaximumValue" );
		}

		/// <summary>
		/// The default is cleared before the bounds change, so an old default never sits outside
		/// the new bounds; the new default is applied last.
		/// </summary>
		public virtual void Save()
		{
			if ( !AllFieldsAreValid ) return;

			ErrorHandler.TryExecuteDbAction( () =>
			{
				_column.DefaultValue = null;
				_column.Minimum = _columnMinimumValue;
				_column.Maximum = _columnMaximumValue;
				_column.DefaultValue = _columnDefaultValue;
			}, _column.Domain );
		}

		public void Refresh()
		{
			PopulateColumnProperties();
		}
	}

	internal class SmallIntegerTableColumnPropsVM : NumericTableColumnPropsVM<SmallIntColumn, Int16>
	{
		public SmallIntegerTableColumnPropsVM( SmallIntColumn column ) : base( column ) { }
		public override ColumnType TargetColumnType { get { return ColumnType.SmallInteger; } }
	}

	internal class IntegerTableColumnPropsVM : NumericTableColumnPropsVM<IntColumn, Int32>
	{
		public IntegerTableColumnPropsVM( IntColumn column ) : base( column ) { }
		public override ColumnType TargetColumnType { get { return ColumnType.Integer; } }
	}

	internal class BigIntegerTableColumnPropsVM : NumericTableColumnPropsVM<BigIntColumn, Int64>
	{
		public BigIntegerTableColumnPropsVM( BigIntColumn column ) : base( column ) { }
		public override ColumnType TargetColumnType { get { return ColumnType.BigInteger; } }
	}

	/// <summary>
	/// Adds precision and scale: a precision of at least 1 and a scale from 0 to the precision.
	/// </summary>
	internal class DecimalTableColumnPropsVM : NumericTableColumnPropsVM<DecimalColumn, Decimal>
	{
		private Int32? _columnPrecision;
		private Int32? _columnScale;

		public DecimalTableColumnPropsVM( DecimalColumn column ) : base( column ) { }

		public override ColumnType TargetColumnType { get { return ColumnType.Decimal; } }

		public Int32? Precision
		{
			get { return _columnPrecision; }
			set { Set( ref _columnPrecision, value, "Precision" ); }
		}

		public Int32? Scale
		{
			get { return _columnScale; }
			set { Set( ref _columnScale, value, "Scale" ); }
		}

		public override Boolean AllFieldsAreValid
		{
			get
			{
				if ( _columnPrecision != null && _columnPrecision < 1 ) return false;
				if ( _columnScale != null && ( _columnScale < 0 || _columnScale > ( _columnPrecision ?? _columnScale ) ) ) return false;
				return base.AllFieldsAreValid;
			}
		}

		public override Boolean HasUnsavedChanges
		{
			get
			{
				return _columnPrecision != ErrorHandler.TryExecuteDbAction( () => _column.Precision, _column.Domain )
					|| _columnScale != ErrorHandler.TryExecuteDbAction( () => _column.Scale, _column.Domain )
					|| base.HasUnsavedChanges;
			}
		}

		// Also called from the base constructor; these fields have no initializers, so the
		// values read here stay.
		protected override void PopulateColumnProperties()
		{
			ErrorHandler.TryExecuteDbAction( () =>
			{
				_columnPrecision = _column.Precision;
				_columnScale = _column.Scale;
			}, _column.Domain );

			RaisePropertyChanged( "Precision" );
			RaisePropertyChanged( "Scale" );
			base.PopulateColumnProperties();
		}

		/// <summary>
		/// Precision and scale are written before the bounds and default that must fit them.
		/// </summary>
		public override void Save()
		{
			if ( !AllFieldsAreValid ) return;

			ErrorHandler.TryExecuteDbAction( () =>
			{
				_column.Precision = _columnPrecision;
				_column.Scale = _columnScale;
			}, _column.Domain );
			base.Save();
		}
	}
}
