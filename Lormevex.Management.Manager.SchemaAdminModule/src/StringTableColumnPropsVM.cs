using System;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// ViewModel for StringTableColumnPropsUI.
	/// </summary>
	internal class StringTableColumnPropsVM : ViewModelBase, ITableColumnSpecificProps
	{
		#region Constructors, initializers

		/// <summary>
		/// Constructs a StringColumnPropsVM with the given target column
		/// </summary>
		/// <param name="column"></param>
		public StringTableColumnPropsVM( StringColumn column )
		{
			// PopulateColumnProperties reads through _column, so the null check has to come before
			// it.
			if ( column == null ) throw new ArgumentNullException( "column" );

			_column = column;
			PopulateColumnProperties();
		}

		#endregion

		#region ITableColumnSpecificProps implementation

		/// <summary>
		/// Gets the ColumnType of target column (reference and enum columns return this.ColumnType)
		/// </summary>
		public ColumnType TargetColumnType
		{
			get { return ColumnType.String; }
		}

		/// <summary>
		/// Gets a value to specify whether the fields contain valid values.
		/// </summary>
		public Boolean AllFieldsAreValid
		{
			get
			{
				// A null maximum length means unspecified length, and zero or negative is
				// rejected. A default longer than the limit is also rejected: a maximum of 5 with
				// the default "abcdef" (6 characters) is invalid.
				if ( _columnMaxLength != null && _columnMaxLength <= 0 )
					return false;
				if ( _columnMaxLength != null && _columnDefaultValue != null && _columnMaxLength < _columnDefaultValue.Length )
					return false;
				return true;
			}
		}

		/// <summary>
		/// Gets a value to specify whether the column specific property values were changed.
		/// </summary>
		public Boolean HasUnsavedChanges
		{
			get
			{
				// Compares the stored column values with the edited copies, reading the stored
				// values through the error handler.
				Int32? maxLength = ErrorHandler.TryExecuteDbAction( () => _column.MaxLength, _column.Domain );
				if ( maxLength != _columnMaxLength )
					return true;

				String defaultValue = ErrorHandler.TryExecuteDbAction( () => _column.DefaultValue, _column.Domain );
				if ( defaultValue != _columnDefaultValue )
					return true;

				return false;
			}
		}

		#endregion

		#region Special properties

		/// <summary>
		/// Gets or sets the value indicating the maximum allowed length for string columns (null for maximum unspecified length).
		/// </summary>
		public Int32? MaximumLength
		{
			get { return _columnMaxLength; }
			set
			{
				if ( _columnMaxLength == value ) return;
				_columnMaxLength = value;
				RaisePropertyChanged( "MaximumLength" );
				RaisePropertyChanged( "HasUnsavedChanges" );
			}
		}

		/// <summary>
		/// Gets or sets the default value for string columns.
		/// </summary>
		public String DefaultValue
		{
			get { return _columnDefaultValue; }
			set
			{
				if ( _columnDefaultValue == value ) return;
				_columnDefaultValue = value;
				RaisePropertyChanged( "DefaultValue" );
				RaisePropertyChanged( "HasUnsavedChanges" );
			}
		}

		#endregion

		#region Method implementation

		// updates the observable properties with column values
		private void PopulateColumnProperties()
		{
			// The fields are assigned directly rather than through the setters, so loading raises
			// no HasUnsavedChanges notice.
			ErrorHandler.TryExecuteDbAction( () =>
			{
				_columnMaxLength = _column.MaxLength;
				_columnDefaultValue = _column.DefaultValue;
			}, _column.Domain );

			RaisePropertyChanged( "MaximumLength" );
			RaisePropertyChanged( "AllowEmptyStrings" );
			RaisePropertyChanged( "RegularExpression" );
			RaisePropertyChanged( "DefaultValue" );
		}

		/// <summary>
		/// Saves observable property values to target column if they are valid.
		/// </summary>
		public void Save()
		{
			// Invalid edits are skipped without any message.
			if ( !AllFieldsAreValid ) return;

			ErrorHandler.TryExecuteDbAction( () =>
			{
				// The default is cleared before the length changes. An old default longer than the
				// new limit then never sits alongside it, and the new default is applied last.
				_column.DefaultValue = null;
				_column.MaxLength = _columnMaxLength;
				_column.DefaultValue = _columnDefaultValue;
			}, _column.Domain );
		}

		/// <summary>
		/// Method for refreshing ui elements associated with this view model.
		/// </summary>
		public void Refresh()
		{
			PopulateColumnProperties();
		}

		#endregion

		#region Private fields

		private readonly StringColumn _column;

		private Int32? _columnMaxLength;
		private String _columnDefaultValue;

		#endregion
	}
}
