using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// ViewModel for TableColumnPropsUI.
	/// </summary>
	internal class TableColumnPropsVM : ViewModelBase
	{
		#region Constructors, initializers

		/// <summary>
		/// Constructs a TableColumnPropsVM with empty values.
		/// </summary>
		public TableColumnPropsVM()
		{
			// Holds edited copies of the general column fields plus a type-specific child view
			// model. Nothing reaches the column until SaveColumnProperties runs.
			_columnName = String.Empty;
			_columnDisplayName = String.Empty;
			_columnDescription = String.Empty;
			_columnOrderIndex = 1;
			_columnAllowsNulls = true;
			_columnType = String.Empty;
			// Save is enabled only with a current column, valid fields and at least one pending
			// change.
			_saveCurrentColumnPropsCommand = new RelayCommand( this.SaveColumnProperties, () => CurrentColumn != null && this.AllFieldsAreValid && this.HasUnsavedChanges );
			_refreshCommand = new RelayCommand( this.Refresh );

			// Re-evaluates whether Save is allowed when any edited field or the column changes.
			// Changes to the type-specific properties arrive through
			// HandleUnsavedChangesInSpecificProperties instead.
			PropertyChanged += ( o, e ) =>
			{
				if ( e.PropertyName == "CurrentColumn" ) _saveCurrentColumnPropsCommand.RefreshCanExecute();
				if ( e.PropertyName == "Name" ) _saveCurrentColumnPropsCommand.RefreshCanExecute();
				if ( e.PropertyName == "DisplayName" ) _saveCurrentColumnPropsCommand.RefreshCanExecute();
				if ( e.PropertyName == "Description" ) _saveCurrentColumnPropsCommand.RefreshCanExecute();
				if ( e.PropertyName == "AllowNulls" ) _saveCurrentColumnPropsCommand.RefreshCanExecute();
				if ( e.PropertyName == "OrderIndex" ) _saveCurrentColumnPropsCommand.RefreshCanExecute();
			};
		}
		#endregion

		#region Special properties

		/// <summary>
		/// Gets the command for saving the changes made to current column properties.
		/// </summary>
		public System.Windows.Input.ICommand SaveCurrentColumnCommand { get { return _saveCurrentColumnPropsCommand; } }

		/// <summary>
		/// Gets the command for refreshing the observable properties with column values.
		/// </summary>
		public System.Windows.Input.ICommand RefreshCommand { get { return _refreshCommand; } }

		/// <summary>
		/// Gets or sets the column associated with this view model
		/// </summary>
		public TableColumnVM CurrentColumn
		{
			get { return _currentColumn; }
			set
			{
				// Selecting the same column again keeps the current edits.
				if ( _currentColumn == value ) return;

				// check for unsaved changes before changing the column
				if (
					_currentColumn != null
					&& Common.ErrorHandler.TryExecuteDbAction( () => _currentColumn.Column.Exists(), _currentColumn.Column.Domain ) )
				{
					// On leaving a column that still exists, valid pending edits prompt a save,
					// with No as the default. Invalid edits are dropped without asking. The old
					// column is refreshed either way.
					if (
						HasUnsavedChanges
						&& AllFieldsAreValid
						&& System.Windows.MessageBox.Show
						(
							String.Format( "Do you want to save the column '{0}'?", _currentColumn.Name ),
							"Confirm saving the column",
							MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No
						)
						== System.Windows.MessageBoxResult.Yes )
					{
						this.SaveColumnProperties();
					}
					_currentColumn.Refresh();
				}

				// unhook event handlers for previous column
				if ( _currentColumn != null )
					_currentColumn.OnRefresh -= OnCurrentColumnRefresh;

				_currentColumn = value;

				// add event handlers for new column
				if ( _currentColumn != null )
					_currentColumn.OnRefresh += OnCurrentColumnRefresh;

				// update properties
				PopulateColumnProperties();

				RaisePropertyChanged( "CurrentColumn" );
				// the designer's Save follows: edits left behind with the old column are gone
				RaisePropertyChanged( "HasUnsavedChanges" );
			}
		}
		private void OnCurrentColumnRefresh( Object sender, EventArgs e )
		{
			PopulateColumnProperties();
		}

		/// <summary>
		/// Gets a value indicating whether the properties was changed.
		/// </summary>
		public Boolean HasUnsavedChanges
		{
			get
			{
				// With no column there is nothing to save.
				if ( CurrentColumn == null )
					return false;

				Column currentColumn = CurrentColumn.Column;
				if ( _columnName != Common.ErrorHandler.TryExecuteDbAction( () => currentColumn.Name, currentColumn.Domain ) )
					return true;
				if ( _columnDisplayName != Common.ErrorHandler.TryExecuteDbAction( () => currentColumn.DisplayName, currentColumn.Domain ) )
					return true;
				if ( _columnDescription != Common.ErrorHandler.TryExecuteDbAction( () => currentColumn.Description, currentColumn.Domain ) )
					return true;
				if ( _columnOrderIndex != Common.ErrorHandler.TryExecuteDbAction( () => currentColumn.OrderIndex, currentColumn.Domain ) )
					return true;
				// AllowNulls is stored as the inverse of IsNotNull.
				if ( _columnAllowsNulls != !Common.ErrorHandler.TryExecuteDbAction( () => currentColumn.IsNotNull, currentColumn.Domain ) )
					return true;

				// Pending edits in the type-specific properties count as unsaved changes too.
				if ( _specificPropsVM != null && _specificPropsVM.HasUnsavedChanges )
					return true;

				return false;
			}
		}

		/// <summary>
		/// Method for refreshing ui elements associated with this view model.
		/// </summary>
		public void Refresh()
		{
			PopulateColumnProperties();
			if ( _specificPropsVM != null )
				_specificPropsVM.Refresh();
			// Raised after both the general and the specific properties are reloaded, so listeners
			// compare against fresh values.
			RaisePropertyChanged( "HasUnsavedChanges" );
		}

		// updates the observable properties with column values
		private void PopulateColumnProperties()
		{
			// These defaults match the constructor: empty text, nulls allowed and order index 1.
			if ( CurrentColumn == null )
			{
				// set default values instead
				_columnName = String.Empty;
				_columnDisplayName = String.Empty;
				_columnDescription = String.Empty;
				_columnAllowsNulls = true;
				_columnOrderIndex = 1;
				_columnType = String.Empty;
			}
			else
			{
				// The fields are assigned directly rather than through the setters, so reloading
				// raises no HasUnsavedChanges notice.
				Common.ErrorHandler.TryExecuteDbAction( () =>
				{
					_columnName = CurrentColumn.Column.Name;
					_columnDisplayName = CurrentColumn.Column.DisplayName;
					_columnDescription = CurrentColumn.Column.Description;
					_columnAllowsNulls = !CurrentColumn.Column.IsNotNull;
					_columnOrderIndex = CurrentColumn.Column.OrderIndex;
					_columnType = CurrentColumn.ColumnType;
				}, CurrentColumn.Column.Domain );
			}

			RaisePropertyChanged( "Name" );
			RaisePropertyChanged( "DisplayName" );
			RaisePropertyChanged( "Description" );
			RaisePropertyChanged( "AllowNulls" );
			RaisePropertyChanged( "OrderIndex" );
			RaisePropertyChanged( "ColumnType" );
			// The type-specific control is rebuilt on every reload, so its unsaved edits are
			// discarded.
			PopulateSpecificColumnPropertiesUI();
		}

		// updates the UserControl for specific column properties according to column type
		private void PopulateSpecificColumnPropertiesUI()
		{
			// The old child view model is unhooked before it is replaced, so it can no longer
			// raise notices here.
			_specificPropsUI = null;
			if ( _specificPropsVM != null )		// unhook existing event handlers
				_specificPropsVM.PropertyChanged -= this.HandleUnsavedChangesInSpecificProperties;
			_specificPropsVM = null;
			TableColumnVM cp = CurrentColumn;
			if ( cp != null )
			{
				// Types without a case, such as Binary and Text, get no specific control and leave
				// _specificPropsVM null. If the column object is not the class matching its
				// ColumnType, the cast yields null and the control constructor throws
				// ArgumentNullException.
				switch ( cp.Column.ColumnType )
				{
					case Lormevex.Core.ColumnType.String:
						StringTableColumnPropsUI strUI = new StringTableColumnPropsUI( cp.Column as StringColumn );
						_specificPropsVM = strUI.ViewModel;
						_specificPropsUI = strUI;
						break;
					case Lormevex.Core.ColumnType.Decimal:
						DecimalTableColumnPropsUI decUI = new DecimalTableColumnPropsUI( cp.Column as DecimalColumn );
						_specificPropsVM = decUI.ViewModel;
						_specificPropsUI = decUI;
						break;
					case Lormevex.Core.ColumnType.Integer:
						IntegerTableColumnPropsUI intUI = new IntegerTableColumnPropsUI( cp.Column as IntColumn );
						_specificPropsVM = intUI.ViewModel;
						_specificPropsUI = intUI;
						break;
					case Lormevex.Core.ColumnType.SmallInteger:
						SmallIntegerTableColumnPropsUI smallIntUI = new SmallIntegerTableColumnPropsUI( cp.Column as SmallIntColumn );
						_specificPropsVM = smallIntUI.ViewModel;
						_specificPropsUI = smallIntUI;
						break;
					case Lormevex.Core.ColumnType.BigInteger:
						BigIntegerTableColumnPropsUI bigIntUI = new BigIntegerTableColumnPropsUI( cp.Column as BigIntColumn );
						_specificPropsVM = bigIntUI.ViewModel;
						_specificPropsUI = bigIntUI;
						break;
					case Lormevex.Core.ColumnType.Boolean:
						BooleanTableColumnPropsUI boolUI = new BooleanTableColumnPropsUI( cp.Column as BoolColumn );
						_specificPropsVM = boolUI.ViewModel;
						_specificPropsUI = boolUI;
						break;
					case Lormevex.Core.ColumnType.DateTime:
						DateTimeTableColumnPropsUI dateTimeUI = new DateTimeTableColumnPropsUI( cp.Column as DateTimeColumn );
						_specificPropsVM = dateTimeUI.ViewModel;
						_specificPropsUI = dateTimeUI;
						break;
					case Lormevex.Core.ColumnType.Guid:
						GuidTableColumnPropsUI guidUI = new GuidTableColumnPropsUI( cp.Column as GuidColumn );
						_specificPropsVM = guidUI.ViewModel;
						_specificPropsUI = guidUI;
						break;
					case Lormevex.Core.ColumnType.Enumeration:
						EnumTableColumnPropsUI enumUI = new EnumTableColumnPropsUI( cp.Column as EnumColumn );
						_specificPropsVM = enumUI.ViewModel;
						_specificPropsUI = enumUI;
						break;
					case Lormevex.Core.ColumnType.Reference:
						RefTableColumnPropsUI refUI = new RefTableColumnPropsUI( cp.Column as RefColumn );
						_specificPropsVM = refUI.ViewModel;
						_specificPropsUI = refUI;
						break;
				}
			}
			if ( _specificPropsVM != null )		// hooking up event handlers
				_specificPropsVM.PropertyChanged += this.HandleUnsavedChangesInSpecificProperties;
			RaisePropertyChanged( "SpecificPropsUI" );
		}

		// will handle the unsaved changes event from ITableColumnSpecificProps viewmodel
		private void HandleUnsavedChangesInSpecificProperties( Object sender, PropertyChangedEventArgs e )
		{
			// Only HasUnsavedChanges is forwarded. It is forwarded both as a notice and as a
			// re-check of the Save command.
			if ( e.PropertyName == "HasUnsavedChanges" )
			{
				RaisePropertyChanged( "HasUnsavedChanges" );
				_saveCurrentColumnPropsCommand.RefreshCanExecute();
			}
		}

		/// <summary>
		/// Gets a value indicating whether current column properties are valid.
		/// </summary>
		public Boolean AllFieldsAreValid
		{
			get
			{
				// test column name identifier
				try
				{
					// DbRule.TestIdentifier signals an invalid name by throwing ArgumentException.
					DbRule.TestIdentifier( _columnName );
				}
				catch ( ArgumentException )
				{
					return false;
				}

				// test for all other columns
				if ( _specificPropsVM != null )
					return _specificPropsVM.AllFieldsAreValid;

				return true;
			}
		}

		/// <summary>
		/// Gets or sets name of the column
		/// </summary>
		public String Name
		{
			get { return _columnName; }
			set
			{
				if ( _columnName == value ) return;
				_columnName = value;
				RaisePropertyChanged( "Name" );
				RaisePropertyChanged( "HasUnsavedChanges" );
			}
		}
		/// <summary>
		/// Gets or sets display name of the column
		/// </summary>
		public String DisplayName
		{
			get { return _columnDisplayName; }
			set
			{
				if ( _columnDisplayName == value ) return;
				_columnDisplayName = value;
				RaisePropertyChanged( "DisplayName" );
				RaisePropertyChanged( "HasUnsavedChanges" );
			}
		}
		/// <summary>
		/// Gets or sets description of the column
		/// </summary>
		public String Description
		{
			get { return _columnDescription; }
			set
			{
				if ( _columnDescription == value ) return;
				_columnDescription = value;
				RaisePropertyChanged( "Description" );
				RaisePropertyChanged( "HasUnsavedChanges" );
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the column allows null values.
		/// </summary>
		public Boolean AllowNulls
		{
			get { return _columnAllowsNulls; }
			set
			{
				if ( _columnAllowsNulls == value ) return;
				_columnAllowsNulls = value;
				RaisePropertyChanged( "AllowNulls" );
				RaisePropertyChanged( "HasUnsavedChanges" );
			}
		}
		/// <summary>
		/// Gets or sets a value representing the order index of this column.
		/// </summary>
		public Int32 OrderIndex
		{
			get { return _columnOrderIndex; }
			set
			{
				if ( _columnOrderIndex == value ) return;
				_columnOrderIndex = value;
				RaisePropertyChanged( "OrderIndex" );
				RaisePropertyChanged( "HasUnsavedChanges" );
			}
		}

		/// <summary>
		/// Gets the data type of the column.
		/// </summary>
		public String ColumnType { get { return _columnType; } }

		/// <summary>
		/// Specifies the user interface that corresponds to the specific column properties.
		/// </summary>
		public System.Windows.FrameworkElement SpecificPropsUI { get { return _specificPropsUI; } }

		#endregion

		#region Method implementation

		private void SaveColumnProperties()
		{
			// Callers reach this only with a current column, because the Save command and the
			// CurrentColumn setter both check it first.
			Column column = this.CurrentColumn.Column;
			if ( column == null )
				return;
			if ( !column.Domain.CurrentUserCanChangeSchema() )
				return;
			if ( !AllFieldsAreValid )
				return;
			// A column dropped elsewhere is not saved.
			if ( !Common.ErrorHandler.TryExecuteDbAction<Boolean>( () => column.Exists(), column.Domain ) )
				return;

			// save the column properties
			Common.ErrorHandler.TryExecuteDbAction( () =>
			{
				// General properties are written first and the type-specific ones after.
				column.Name = _columnName;
				column.DisplayName = _columnDisplayName;
				column.Description = _columnDescription;
				column.OrderIndex = _columnOrderIndex;
				column.IsNotNull = ! _columnAllowsNulls;
			}, _currentColumn.Column.Domain );

			// save specific column properties
			if ( _specificPropsVM != null )
				_specificPropsVM.Save();

			// Raised after the specific save, so the comparison uses the newly stored values.
			RaisePropertyChanged( "HasUnsavedChanges" );
			// notify the UI
			CurrentColumn.Refresh();
		}

		#endregion

		#region Private fields

		private String _columnName;
		private String _columnDisplayName;
		private String _columnDescription;
		private Int32 _columnOrderIndex;
		private Boolean _columnAllowsNulls;
		private String _columnType;
		private System.Windows.FrameworkElement _specificPropsUI;
		private ITableColumnSpecificProps _specificPropsVM;
		private TableColumnVM _currentColumn;
		private readonly RelayCommand _saveCurrentColumnPropsCommand;
		private readonly RelayCommand _refreshCommand;

		#endregion
	}
}
