/*
 * Lists the rows of one table that are marked inactive in its internal base table, and lets the
 * user restore them or delete them for good. The constructor loads the list at once through
 * Refresh. The view sets CurrentDeletedRows from its selection, and that setter re-evaluates
 * whether the restore and delete commands are enabled. Both commands go through
 * ApplyToCurrentDeletedRows, which asks for confirmation, calls the table once per selected id and
 * then reloads the list with Refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lormevex.Management.Manager.Common;
using Lormevex.Core;

namespace Lormevex.Management.Manager.RecycleBin
{

    /// <summary>
    /// Lists one table's deleted rows and restores or deletes for good the selected ones.
    /// </summary>
    class RecycleBinExplorerDesignerVM : ViewModelBase
    {
        // ** members

        private readonly Table _currentTable;
        /// <summary>
        /// Refresh clears this collection and fills it with one DeletedRowVM for each inactive row.
        /// </summary>
        private readonly SmartCollection<DeletedRowVM> _deletedRows = new SmartCollection<DeletedRowVM>();
        private IEnumerable<DeletedRowVM> _currentDeletedRows;
        private readonly RelayCommand _refreshCommand;
        private readonly RelayCommand _restoreRowsCommand;
        private readonly RelayCommand _deleteRowsCommand;


        /// <summary>
        /// Default constructor.
        /// </summary>
        public RecycleBinExplorerDesignerVM(Table table)
        {
            if (table == null) throw new ArgumentNullException("table");

            _currentTable = table;
            _refreshCommand = new RelayCommand(Refresh);
            // Enabled only when the selection holds at least one row, so a null or empty selection
            // disables both restore and delete.
            _restoreRowsCommand = new RelayCommand(RestoreRows, () => CurrentDeletedRows != null && CurrentDeletedRows.Any());
            _deleteRowsCommand = new RelayCommand(DeleteRows, () => CurrentDeletedRows != null && CurrentDeletedRows.Any());
            Refresh();
        }


        // ** public members

        public ICommand RefreshCommand { get { return _refreshCommand; } }
        public ICommand RestoreRowsCommand { get { return _restoreRowsCommand; } }
        public ICommand DeleteRowsCommand { get { return _deleteRowsCommand; } }


        public Table CurrentTable { get { return _currentTable; } }


        public ReadOnlyObservableCollection<DeletedRowVM> DeletedRows
        {
            // Each read wraps the same _deletedRows in a new read-only view, so every view sees
            // the rows that later Refresh calls add.
            get { return new ReadOnlyObservableCollection<DeletedRowVM>(_deletedRows); }
        }


        /// <summary>
        /// The rows selected in the list; restore and delete work on all of them.
        /// </summary>
        public IEnumerable<DeletedRowVM> CurrentDeletedRows
        {
            get { return _currentDeletedRows; }
            set
            {
                _currentDeletedRows = value;
                // A RelayCommand tells the UI to re-read its enabled state only when
                // RefreshCanExecute is called, so every selection change must call it for both
                // commands.
                _restoreRowsCommand.RefreshCanExecute();
                _deleteRowsCommand.RefreshCanExecute();
            }
        }


        // ** private members

        private void Refresh()
        {
            // The list is cleared before the query, so a failed query leaves it empty rather than
            // stale. A null id is read as Guid.Empty, and a null deleted_on is read as
            // DateTime.MinValue.
            _deletedRows.Clear();
            // Deleted rows stay only in the internal base table, with is_active = 0.
            ErrorHandler.TryExecuteDbAction(() => _currentTable.Domain.DbAccess.ExecuteReader(
                cmd => cmd.CommandText = string.Format("select {0},{1},{2} from {3} where {4}=0",
                    "id", "deleted_by", "deleted_on", _currentTable.FullInternalName, "is_active"),
                reader => _deletedRows.Add(new DeletedRowVM(
                    DbValue.GetGuid(reader["id"]).GetValueOrDefault(),
                    DbValue.GetString(reader["deleted_by"]),
                    DbValue.GetDateTime(reader["deleted_on"]).GetValueOrDefault()))),
                _currentTable.Domain);
        }


        private void RestoreRows()
        {
            ApplyToCurrentDeletedRows("Do you want to restore the selected rows?", "Confirm restoring the rows",
                id => _currentTable.RestoreRow(id));
        }


        private void DeleteRows()
        {
            // The row is deleted from the internal base table, which is the table that Refresh
            // reads deleted rows from.
            ApplyToCurrentDeletedRows("Do you want to delete the selected rows for good?", "Confirm deleting the rows",
                id => _currentTable.DeleteRow(id, DataSource.InternalTable));
        }


        /// <summary>
        /// Asks for confirmation, runs the action for every selected row, each with its own error
        /// handling, then reloads the list.
        /// </summary>
        private void ApplyToCurrentDeletedRows(string question, string caption, Action<Guid> action)
        {
            if (CurrentDeletedRows == null) return;
            // The ids are copied into a list first, so the loop depends on neither the live
            // selection nor _deletedRows, which Refresh clears.
            var ids = CurrentDeletedRows.Select(r => r.RowIdValue).ToList();
            if (ids.Count == 0) return;
            // The default button is No, and any answer other than Yes, including closing the box,
            // changes nothing.
            if (MessageBox.Show(question, caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes) return;

            foreach (var id in ids)
            {
                ErrorHandler.TryExecuteDbAction(() => action(id), _currentTable.Domain);
            }
            // The list is reloaded once after all rows are handled, so restored or deleted rows
            // drop out of it.
            Refresh();
        }
    }
}
