/*
 * Edits a DateTime column's default, maximum and minimum as three nullable local copies.
 * PopulateColumnProperties, run by the constructor and by Refresh, reads all three in one
 * ErrorHandler.TryExecuteDbAction call and then raises a notification for each. The setters change
 * only the copies, and HasUnsavedChanges reads each stored value again to compare it. Save writes
 * all three back in a single action. AllFieldsAreValid returns true, so this class enforces no
 * order between minimum, maximum and default.
 */
using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Provides the data interface for the <see cref="DateTimeTableColumnPropsUI"/>.
    /// </summary>
    internal class DateTimeTableColumnPropsVM : ViewModelBase, ITableColumnSpecificProps
    {
        private readonly DateTimeColumn _column;
        /// <summary>
        /// Null in any of these three means the column has no such setting. A copy differs from the
        /// column only between an edit and Save or Refresh.
        /// </summary>
        private DateTime? _columnDefaultValue;
        private DateTime? _columnMaximumValue;
        private DateTime? _columnMinimumValue;

        public DateTimeTableColumnPropsVM(DateTimeColumn column)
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
                _columnMaximumValue = _column.Maximum;
                _columnMinimumValue = _column.Minimum;
            }, _column.Domain);
            
            RaisePropertyChanged("DefaultValue");
            RaisePropertyChanged("MaximumValue");
            RaisePropertyChanged("MinimumValue");
        }

        #region ITableColumnSpecificProps Members

        public ColumnType TargetColumnType
        {
            get { return ColumnType.DateTime; }
        }

        public bool AllFieldsAreValid
        {
            // All DateTime columns with valid properties and values can be saved to DB.
            get { return true; }           
        }

        public bool HasUnsavedChanges
        {
            get
            {
                // Each stored value is read in its own DB action and compared with nullable
                // equality. A null copy against a stored date counts as a change. Checks run
                // default, then maximum, then minimum, and stop at the first difference.
                if (_columnDefaultValue != ErrorHandler.TryExecuteDbAction(() => _column.DefaultValue, _column.Domain))
                    return true;

                if (_columnMaximumValue != ErrorHandler.TryExecuteDbAction(() => _column.Maximum, _column.Domain))
                    return true;

                if (_columnMinimumValue != ErrorHandler.TryExecuteDbAction(() => _column.Minimum, _column.Domain))
                    return true;

                return false;
            }
        }
        #endregion

        #region Databinding properties

        public DateTime? DefaultValue
        {
            get { return _columnDefaultValue; }
            set
            {
                if (_columnDefaultValue == value)
                    return;
 
                _columnDefaultValue = value;
                RaisePropertyChanged("DefaultValue");
                // HasUnsavedChanges is computed, so each setter raises it after raising its own
                // property.
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }
        
        public DateTime? MaximumValue
        {
            get { return _columnMaximumValue; }
            set
            {
                if (_columnMaximumValue == value)
                    return;

                _columnMaximumValue = value;
                RaisePropertyChanged("MaximumValue");
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }

        public DateTime? MinimumValue
        {
            get { return _columnMinimumValue; }
            set
            {
                if (_columnMinimumValue == value)
                    return;

                _columnMinimumValue = value;
                RaisePropertyChanged("MinimumValue");
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }
        #endregion

        public void Save()
        {
            // AllFieldsAreValid always returns true here, so the write below always runs.
            if (!AllFieldsAreValid)
                return;

            ErrorHandler.TryExecuteDbAction(() =>
            {
                _column.DefaultValue = _columnDefaultValue;
                // All three writes share one DB action, in the order default, maximum, minimum.
                _column.Maximum = _columnMaximumValue;
                _column.Minimum = _columnMinimumValue;
            }, _column.Domain);
        }

        public void Refresh()
        {
            // Throws away unsaved edits by copying all three values from the column again.
            PopulateColumnProperties();
        }
    }
}
