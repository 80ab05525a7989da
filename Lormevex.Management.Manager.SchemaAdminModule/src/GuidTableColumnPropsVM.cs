/*
 * Edits a Guid column's nullable default value through a local copy. PopulateColumnProperties
 * reads the stored value, the DefaultValue setter changes the copy, HasUnsavedChanges compares the
 * copy with a fresh read, and Save writes it back. ClearDefaultValueCommand lets the UI set the
 * copy to null. A cleared value stays unsaved until Save runs.
 */
using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System.Windows.Input;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Provides the data interface for the <see cref="GuidTableColumnPropsUI"/>.
    /// </summary>
    internal class GuidTableColumnPropsVM : ViewModelBase, ITableColumnSpecificProps
    {
        private readonly GuidColumn _column;
        /// <summary>
        /// Null means the column has no default value.
        /// </summary>
        private Guid? _columnDefaultValue;

        private readonly RelayCommand _clearDefaultValueCommand;

        public GuidTableColumnPropsVM(GuidColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            _column = column;

            // The command is built before PopulateColumnProperties and is never replaced, because
            // its field is readonly.
            _clearDefaultValueCommand = new RelayCommand(ClearDefaultValue);
        
            PopulateColumnProperties();
        }

        #region Commands

        public ICommand ClearDefaultValueCommand { get { return _clearDefaultValueCommand; } }

        #endregion

        private void PopulateColumnProperties()
        {
            ErrorHandler.TryExecuteDbAction(() =>
            {
                _columnDefaultValue = _column.DefaultValue;
            }, _column.Domain);

            RaisePropertyChanged("DefaultValue");
        }

        #region Databinding properties

        public Guid? DefaultValue
        {
            get { return _columnDefaultValue; }
            set
            {
                if (_columnDefaultValue == value)
                    return;
 
                _columnDefaultValue = value;
                RaisePropertyChanged("DefaultValue");
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }
        #endregion

        #region ITableColumnSpecificProps Members

        public ColumnType TargetColumnType
        {
            get { return ColumnType.Guid; }
        }

        public bool AllFieldsAreValid
        {
            // Guids do not have any in-application validations
            get { return true; }
        }

        public bool HasUnsavedChanges
        {
            get
            {
                // Null equals null, but a stored Guid against a null copy counts as a change, for
                // example after ClearDefaultValue.
                if (_columnDefaultValue != ErrorHandler.TryExecuteDbAction(() => _column.DefaultValue, _column.Domain))
                    return true;

                return false;
            }
        }

        public void ClearDefaultValue()
        {
            // Goes through the setter rather than the field, so DefaultValue and HasUnsavedChanges
            // are raised. If the copy is already null, nothing changes.
            DefaultValue = null;
        }

        public void Save()
        {
            // AllFieldsAreValid always returns true here, so the write below always runs.
            if (!AllFieldsAreValid)
                return;

            ErrorHandler.TryExecuteDbAction(() =>
            {
                _column.DefaultValue = _columnDefaultValue;
            }, _column.Domain);
        }

        public void Refresh()
        {
            // Throws away an unsaved edit or clear by reading the stored default again.
            PopulateColumnProperties();
        }

        #endregion
    }
}
