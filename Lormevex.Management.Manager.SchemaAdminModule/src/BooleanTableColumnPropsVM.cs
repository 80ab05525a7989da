/*
 * Keeps an editable copy of a boolean column's nullable default value and writes it back when
 * asked. The constructor and Refresh copy the stored value in through
 * ErrorHandler.TryExecuteDbAction, and the DefaultValue setter changes only the copy.
 * HasUnsavedChanges compares the copy with the column, and Save writes the copy back. Bound UI
 * learns of each change through the property names passed to RaisePropertyChanged.
 */
using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Provides the data interface for the <see cref="BooleanTableColumnPropsUI"/>.
    /// </summary>
    internal class BooleanTableColumnPropsVM : ViewModelBase, ITableColumnSpecificProps
    {
        private readonly BoolColumn _column;
        /// <summary>
        /// Null means no default. The copy differs from the column only between an edit and the
        /// next Save or Refresh.
        /// </summary>
        private bool? _columnDefaultValue;

        public BooleanTableColumnPropsVM(BoolColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            _column = column;

            PopulateColumnProperties();
        }

        private void PopulateColumnProperties()
        {
            ErrorHandler.TryExecuteDbAction(() =>
            {
                _columnDefaultValue = _column.DefaultValue;
            }, _column.Domain);

            RaisePropertyChanged("DefaultValue");
        }

        #region Databinding properties

        public bool? DefaultValue
        {
            get { return _columnDefaultValue; }
            set
            {
                if (_columnDefaultValue == value)
                    return;
 
                _columnDefaultValue = value;
                RaisePropertyChanged("DefaultValue");
                // HasUnsavedChanges has no field of its own, so it has to be raised by hand each
                // time the copy changes.
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }
        #endregion

        #region ITableColumnSpecificProps Members

        public ColumnType TargetColumnType
        {
            get { return ColumnType.Boolean; }
        }

        public bool AllFieldsAreValid
        {
            // Boolean columns do not have any in-application validations
            get { return true; }
        }

        public bool HasUnsavedChanges
        {
            get
            {
                // Reads the column directly, not through ErrorHandler. Null equals null, but null
                // and false count as different values.
                if (_columnDefaultValue != _column.DefaultValue)
                    return true;

                return false;
            }
        }

        public void Save()
        {
            // AllFieldsAreValid returns true for this column type, so this guard does not stop the
            // write.
            if (!AllFieldsAreValid)
                return;

            ErrorHandler.TryExecuteDbAction(() =>
            {
                _column.DefaultValue = _columnDefaultValue;
            }, _column.Domain);
        }

        public void Refresh()
        {
            PopulateColumnProperties();
        }

        #endregion
    }
}
