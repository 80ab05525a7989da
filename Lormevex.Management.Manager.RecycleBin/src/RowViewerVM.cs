/*
 * View model for the row fields tab: it reads one row of the current table from the internal table
 * and exposes its columns as RowFieldVM items. Changing CurrentTable or CurrentRowId rebuilds the
 * list through PopulateRowFields, and the constructor's PropertyChanged handler then re-evaluates
 * RefreshCommand; changing CurrentField does the same for CopyFieldValueCommand. Binary and Text
 * columns are shown as placeholders, and their real value is read only when the copy command asks
 * for it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using Lormevex.Management.Manager.Common;
using Lormevex.Core;

namespace Lormevex.Management.Manager.RecycleBin
{

    class RowViewerVM : ViewModelBase
    {
        // ** members

        private Table _currentTable;
        private Guid? _currentRowId;
        /// <summary>
        /// The one backing list; it is cleared and refilled in place, never replaced.
        /// </summary>
        private readonly SmartCollection<RowFieldVM> _fields;
        private RowFieldVM _currentField;
        private readonly RelayCommand _refreshCommand;
        private readonly RelayCommand _copyFieldValueCommand;


        /// <summary>
        /// Default constructor.
        /// </summary>
        public RowViewerVM()
        {
            _fields = new SmartCollection<RowFieldVM>();
            // Refresh is enabled only with both a table and a row id, the same condition
            // PopulateRowFields needs in order to load anything.
            _refreshCommand = new RelayCommand(PopulateRowFields,
                () => CurrentTable != null && CurrentRowId.HasValue);
            _copyFieldValueCommand = new RelayCommand(CopyCurrentFieldValue,
                () => CurrentField != null);

            // Listening to its own notifications keeps each command's enabled state in step with
            // the property it depends on.
            PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "CurrentTable") _refreshCommand.RefreshCanExecute();
                if (e.PropertyName == "CurrentRowId") _refreshCommand.RefreshCanExecute();
                if (e.PropertyName == "CurrentField") _copyFieldValueCommand.RefreshCanExecute();
            };
        }


        // ** public members

        /// <summary>
        /// Refresh specified row field's data.
        /// </summary>
        public ICommand RefreshCommand { get { return _refreshCommand; } }


        /// <summary>
        /// Copy specified row field's value to the clipboard.
        /// </summary>
        public ICommand CopyFieldValueCommand { get { return _copyFieldValueCommand; } }


        /// <summary>
        /// Currently selected row field.
        /// </summary>
        public RowFieldVM CurrentField
        {
            get { return _currentField; }
            set
            {
                if (_currentField == value) return;
                _currentField = value;
                RaisePropertyChanged("CurrentField");
            }
        }


        /// <summary>
        /// Currently selected table.
        /// </summary>
        public Table CurrentTable
        {
            get { return _currentTable; }
            set
            {
                if (_currentTable == value) return;
                _currentTable = value;
                RaisePropertyChanged("CurrentTable");
                PopulateRowFields();
            }
        }


        /// <summary>
        /// Currently selected row id.
        /// </summary>
        public Guid? CurrentRowId
        {
            get { return _currentRowId; }
            set
            {
                if (_currentRowId == value) return;
                _currentRowId = value;
                RaisePropertyChanged("CurrentRowId");
                // Setting the same id again is ignored, so selecting the same row does not reload
                // it; RefreshCommand forces a re-read.
                PopulateRowFields();
            }
        }


        /// <summary>
        /// Field data for specified CurrentRow.
        /// </summary>
        public ReadOnlyObservableCollection<RowFieldVM> RowFields
        {
            // A new read-only wrapper is made on each get, but every wrapper is over the same
            // _fields, so one held earlier still reports later changes.
            get { return new ReadOnlyObservableCollection<RowFieldVM>(_fields); }
        }


        // ** private members

        private void PopulateRowFields()
        {
            // The name is captured before clearing, because the old RowFieldVM objects are
            // discarded and the selection can only be matched again by name.
            string oldCurrentFieldName = CurrentField != null ? CurrentField.FieldName : null;
            _fields.Clear();
            if (_currentTable == null || !_currentRowId.HasValue) return;

            // get row column values
            var columnValues = ErrorHandler.TryExecuteDbAction(() =>
                _currentTable.Columns.OrderBy(c => c.OrderIndex)
                .Where(c => c.Name != "is_active")
                .Where(c => c.Name != "deleted_by")
                .Where(c => c.Name != "deleted_on")
                .Select(c => c.EmptyValue())
                .ToList(),
                _currentTable.Domain);

            // read row field data into column values, skip bin columns for this purspose
            bool rowWasFound = false;
            // Columns come from the table definition in OrderIndex order, without is_active,
            // deleted_by and deleted_on, each starting as an empty value. ReadRow fills only the
            // non-Binary, non-Text entries for this row from the internal table and reports
            // whether the row exists.
            ErrorHandler.TryExecuteDbAction(() =>
                rowWasFound = _currentTable.ReadRow(
                    _currentRowId.Value, DataSource.InternalTable,
                    columnValues.Where(c =>
                        c.Column.ColumnType != ColumnType.Binary
                        && c.Column.ColumnType != ColumnType.Text
                    ).ToArray()),
                _currentTable.Domain);

            // set values of binary and text fields
            columnValues.Where(c => c.Column.ColumnType == ColumnType.Binary).ToList().ForEach(c =>
            {
                // A placeholder only; CopyCurrentFieldValue fetches the real content when the user
                // copies the field.
                c.Value = "<binary>";
            });
            columnValues.Where(c => c.Column.ColumnType == ColumnType.Text).ToList().ForEach(c =>
            {
                c.Value = "<text>";
            });

            // convert column values to row field data
            if (rowWasFound)
            {
                // Reached only when ReadRow found the row; otherwise no fields are added and the
                // list stays empty.
                foreach (var columnValue in columnValues)
                {
                    // Binary and Text entries hold their placeholder string, so they are shown
                    // with ToString; every other type goes through SerializeColumnValue.
                    string columnValueString =
                        (columnValue.Column.ColumnType != ColumnType.Binary && columnValue.Column.ColumnType != ColumnType.Text)
                        ? SerializeColumnValue(columnValue)
                        : columnValue.Value.ToString();
                    _fields.Add(new RowFieldVM(columnValue.ColumnName, columnValueString, columnValue.Column.ColumnType));
                }
            }

            // restore currently selected field
            if (oldCurrentFieldName != null)
            {
                // Keeps the same field selected across rows: if "Name" was selected and the new
                // row also has a Name field, it stays selected; if not, this gives null.
                CurrentField = _fields.FirstOrDefault(f => f.FieldName == oldCurrentFieldName);
            }
            // Falls back to the first field, or to null when the list is empty.
            if (CurrentField == null) CurrentField = _fields.FirstOrDefault();
        }


        /// <summary>
        /// Convert specified column value to its string representation.
        /// </summary>
        private string SerializeColumnValue(ColumnValue columnValue)
        {
            if (columnValue == null) throw new ArgumentNullException("columnValue");
            // Both null and DBNull show as "<null>", which also meets RowFieldVM's rule against a
            // null value.
            if (columnValue.Value == null || columnValue.Value == DBNull.Value) return "<null>";

            if (columnValue.Column.ColumnType == ColumnType.Decimal)
            {
                // Invariant culture keeps a decimal point in every locale, so 12.5 becomes "12.5";
                // a null from DbValue becomes 0 through GetValueOrDefault.
                return DbValue.GetDecimal(columnValue).GetValueOrDefault().ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            if (columnValue.Column.ColumnType == ColumnType.DateTime)
            {
                return StringConverters.DateTimeToString(DbValue.GetDateTime(columnValue).GetValueOrDefault());
            }
            if (columnValue.Column.ColumnType == ColumnType.Guid || columnValue.Column.ColumnType == ColumnType.Reference)
            {
                return DbValue.GetGuid(columnValue).GetValueOrDefault().ToString();
            }
            if (columnValue.Column.ColumnType == ColumnType.Enumeration)
            {
                // Example: a stored value of 3 whose member display name is "Open" gives "3 -
                // Open"; when the lookup gives null or empty text, the result is just "3".
                int enumValue = DbValue.GetInteger(columnValue).GetValueOrDefault();

                // Try to retrieve enum member's name; if it fails, then simply ignore it
                string enumMemberName = ErrorHandler.TryExecuteDbAction(() =>
                   ((EnumColumn)columnValue.Column).GetMember(enumValue).DisplayName,
                   _currentTable.Domain);

                if (String.IsNullOrEmpty(enumMemberName))
                {
                    return enumValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                return String.Format("{0} - {1}", enumValue, enumMemberName);
            }
            // Reached only from CopyCurrentFieldValue, because PopulateRowFields never serializes
            // Binary columns.
            if (columnValue.Column.ColumnType == ColumnType.Binary)
            {
                return StringConverters.ByteArrayToString(DbValue.GetBinary(columnValue));
            }
            return columnValue.Value.ToString();
        }


        /// <summary>
        /// Copy selected field's value to clipboard in textual form.
        /// </summary>
        private void CopyCurrentFieldValue()
        {
            if (_currentTable == null || !_currentRowId.HasValue) return;
            if (CurrentField == null) return;

            string fieldValueString = string.Empty;
            // Other types are copied exactly as displayed.
            if (CurrentField.FieldType != ColumnType.Binary && CurrentField.FieldType != ColumnType.Text)
            {
                fieldValueString = CurrentField.FieldValue;
            }
            else
            {
                // Binary and Text fields hold only a placeholder, so their value is read from the
                // internal table for the current row at copy time; if the column is not found,
                // nothing is read and an empty string is copied.
                ColumnValue columnValue = ErrorHandler.TryExecuteDbAction(() =>
                {
                    var column = _currentTable.GetColumn(CurrentField.FieldName);
                    if (column == null) return null;
                    return column.Read(_currentRowId.Value, DataSource.InternalTable);
                },
                _currentTable.Domain);
                if (columnValue != null)
                {
                    fieldValueString = SerializeColumnValue(columnValue);
                }
            }

            System.Windows.Clipboard.SetText(fieldValueString);
        }
    }
}
