/*
 * View model for the new-index dialog that moves a table's columns between an available list and
 * an ordered indexed list, then creates the index. A column leaves the available list when it is
 * indexed and goes back when it is dropped, so it sits in at most one list. Selection changes and
 * list edits re-evaluate the commands' CanExecute, and creating is blocked while the indexed
 * columns match an existing index column by column. On creation it stores NewIndex and raises
 * OnIndexCreated, which the window uses to close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    #region Types

    internal class NewIndexWindowVM : ViewModelBase
    {
        // Fields
        private readonly SmartCollection<TableColumnVM> _availableColumns = new SmartCollection<TableColumnVM>();
        /// <summary>
        /// The order here is the column order of the new index; the move commands change it and the
        /// duplicate check compares by position.
        /// </summary>
        private readonly SmartCollection<IndexedTableColumnVM> _indexedColumns = new SmartCollection<IndexedTableColumnVM>();
        private readonly Table _table;
        private bool _indexIsUnique;
        private TableColumnVM _currentAvailableColumn;
        private IndexedTableColumnVM _currentIndexedColumn;

        // Constructors
        public NewIndexWindowVM(Table table)
        {
            if (table == null) { throw new ArgumentNullException("table"); }
            _table = table;
            CreateCommands();
            PopulateAvailableColumns();
        }

        // Events
        public event EventHandler OnIndexCreated;

        // Properties
        public Index NewIndex { get; private set; }

        public ReadOnlyObservableCollection<TableColumnVM> AvailableColumns
        {
            // A new read-only wrapper is built on each get, but it views the same backing
            // collection, so later edits still reach bound views.
            get { return new ReadOnlyObservableCollection<TableColumnVM>(_availableColumns); }
        }

        public TableColumnVM CurrentAvailableColumn
        {
            get { return _currentAvailableColumn; }
            set
            {
                if (_currentAvailableColumn == value) { return; }
                _currentAvailableColumn = value;
                RaisePropertyChanged("CurrentAvailableColumn");
            }
        }

        public ReadOnlyObservableCollection<IndexedTableColumnVM> IndexedColumns
        {
            get { return new ReadOnlyObservableCollection<IndexedTableColumnVM>(_indexedColumns); }
        }

        public IndexedTableColumnVM CurrentIndexedColumn
        {
            get { return _currentIndexedColumn; }
            set
            {
                if (_currentIndexedColumn == value) { return; }
                _currentIndexedColumn = value;
                RaisePropertyChanged("CurrentIndexedColumn");
            }
        }

        #region Commands

        private RelayCommand _indexCurrentAvailableColumnCommand;
        private RelayCommand _createIndexCommand;
        private RelayCommand _dropCurrentIndexedColumnCommand;
        private RelayCommand _moveCurrentIndexedColumnUpCommand;
        private RelayCommand _moveCurrentIndexedColumnDownCommand;

        public System.Windows.Input.ICommand IndexCurrentAvailableColumnCommand
        {
            get { return _indexCurrentAvailableColumnCommand; }
        }

        public System.Windows.Input.ICommand CreateIndexCommand
        {
            get { return _createIndexCommand; }
        }

        public System.Windows.Input.ICommand DropCurrentIndexedColumnCommand
        {
            get { return _dropCurrentIndexedColumnCommand; }
        }

        public System.Windows.Input.ICommand MoveCurrentIndexedColumnUpCommand
        {
            get { return _moveCurrentIndexedColumnUpCommand; }
        }

        public System.Windows.Input.ICommand MoveCurrentIndexedColumnDownCommand
        {
            get { return _moveCurrentIndexedColumnDownCommand; }
        }

        #endregion commands

        public bool IndexIsUnique
        {
            get { return _indexIsUnique; }
            set
            {
                if (_indexIsUnique == value) { return; }
                _indexIsUnique = value;
                RaisePropertyChanged("IndexIsUnique");
            }
        }

        // Methods
        private void CreateCommands()
        {
            // Indexing needs a selected available column and room below
            // Index.IndexedColumnMaxCount. Creating needs at least one column and no identical
            // existing index, and that check queries the table's indexes on every refresh.
            _indexCurrentAvailableColumnCommand = new RelayCommand(
                () => IndexCurrentAvailableColumn(),
                () => CurrentAvailableColumn != null && _indexedColumns.Count < Index.IndexedColumnMaxCount);
            _createIndexCommand = new RelayCommand(() => CreateIndex(), () => IndexedColumns.Count > 0 && TableHasDuplicateIndex() == false);
            _dropCurrentIndexedColumnCommand = new RelayCommand(() => DropCurrentIndexedColumn(), () => CurrentIndexedColumn != null);
            _moveCurrentIndexedColumnUpCommand = new RelayCommand(() => MoveCurrentIndexedColumnUp(), () => CurrentIndexedColumn != null);
            _moveCurrentIndexedColumnDownCommand = new RelayCommand(() => MoveCurrentIndexedColumnDown(), () => CurrentIndexedColumn != null);

            // The predicates read the selections, so each selection change re-evaluates only the
            // commands that depend on it.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "CurrentAvailableColumn") { _indexCurrentAvailableColumnCommand.RefreshCanExecute(); }

                if (e.PropertyName == "CurrentIndexedColumn")
                {
                    _dropCurrentIndexedColumnCommand.RefreshCanExecute();
                    _moveCurrentIndexedColumnUpCommand.RefreshCanExecute();
                    _moveCurrentIndexedColumnDownCommand.RefreshCanExecute();
                }
            };
        }

        /// <summary>
        /// Rebuilds the available list from the table's columns, skipping those already indexed
        /// (matched by Id) and sorting by OrderIndex. The old view models are discarded, so the
        /// previous selection is restored by Id; otherwise the first column is selected, or null if
        /// none remain. A null column list leaves the list empty.
        /// </summary>
        private void PopulateAvailableColumns()
        {
            TableColumnVM oldCurrentAvailableColumn = CurrentAvailableColumn;
            _availableColumns.Clear();

            var columns = ErrorHandler.TryExecuteDbAction(() => _table.Columns.ToList(), _table.Domain);
            if (columns == null) { return; } // Safety check

            _availableColumns.AddRange(columns.Where(c => _indexedColumns.All(ic => ic.Column.Id != c.Id)).OrderBy(c => c.OrderIndex).Select(c => new TableColumnVM(c)));

            if (oldCurrentAvailableColumn != null)
            {
                CurrentAvailableColumn = _availableColumns.FirstOrDefault(c => c.Column.Id == oldCurrentAvailableColumn.Column.Id);
            }

            if (CurrentAvailableColumn == null) { CurrentAvailableColumn = _availableColumns.FirstOrDefault(); }
        }

        private void IndexCurrentAvailableColumn()
        {
            var current = CurrentAvailableColumn;
            
            if (current == null) { return; }
            if (_indexedColumns.Count >= Index.IndexedColumnMaxCount) { return; } // Max limit reached

            // Example: available [A, B, C] with B selected gives indexed [..., B], available [A,
            // C] and A selected.
            var indexed = new IndexedTableColumnVM(current.Column);
            _indexedColumns.Add(indexed);

            CurrentIndexedColumn = indexed;

            if (_availableColumns.Contains(current))
            {
                _availableColumns.Remove(current);
            }

            CurrentAvailableColumn = _availableColumns.FirstOrDefault();

            // The indexed count changed, so both the max-count condition and the non-empty
            // condition need re-evaluating.
            _indexCurrentAvailableColumnCommand.RefreshCanExecute();
            _createIndexCommand.RefreshCanExecute();
        }

        /// <summary>
        /// Returns true when some existing index has exactly the same columns in the same order,
        /// compared by Id. Example: an existing index on (A, B) matches [A, B] but not [B, A] or
        /// [A, B, C]. A null index list counts as no duplicate.
        /// </summary>
        private bool TableHasDuplicateIndex()
        {
            var indexes = ErrorHandler.TryExecuteDbAction(() => _table.Indexes.ToList(), _table.Domain);
            if (indexes == null) { return false; } // Safety check
            foreach (Index idx in indexes)
            {
                List<Column> idxColumns = idx.Columns.ToList();
                // Only indexes with the same column count can match, so the positional loop stays
                // within both lists.
                if (idxColumns.Count == _indexedColumns.Count)
                {
                    bool identicalColumnMatch = true;

                    for (int i = 0; i < idxColumns.Count; i++)
                    {
                        if (idxColumns[i].Id != ErrorHandler.TryExecuteDbAction(() => _indexedColumns[i].Column.Id, _table.Domain))
                        {
                            identicalColumnMatch = false; break;
                        }
                    }

                    if (identicalColumnMatch) { return true; }
                }
            }
            return false;
        }

        private void CreateIndex()
        {
            if (IndexedColumns.Count == 0) { return; }

            // Don't create duplicate indexes
            if (TableHasDuplicateIndex()) { return; }

            // Takes a snapshot of the columns in their current order and passes it to AddIndex
            // with the unique flag.
            var indexedColumns = _indexedColumns.Select(c => c.Column).ToArray();

            NewIndex = ErrorHandler.TryExecuteDbAction(() => _table.AddIndex(_indexIsUnique, indexedColumns), _table.Domain);

            // The window's handler copies NewIndex and closes the dialog; the caller checks
            // NewIndex for null.
            if (OnIndexCreated != null) { OnIndexCreated(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Moves the selected indexed column back to the available list and selects it there.
        /// PopulateAvailableColumns then rebuilds the list in OrderIndex order, so the appended
        /// entry lands at its table position and the selection is restored by Id. Example:
        /// available [A, C] plus dropped B becomes [A, B, C] with B selected.
        /// </summary>
        private void DropCurrentIndexedColumn()
        {
            var current = CurrentIndexedColumn;
            if (current == null) { return; }

            if (_indexedColumns.Contains(current))
            {
                _indexedColumns.Remove(current);
                var available = new TableColumnVM(current.Column);
                _availableColumns.Add(available);

                // The selection falls to the first remaining indexed column, or to null if the
                // list is now empty.
                CurrentIndexedColumn = _indexedColumns.FirstOrDefault();
                CurrentAvailableColumn = available;

                PopulateAvailableColumns();
            }

            _indexCurrentAvailableColumnCommand.RefreshCanExecute();
            _createIndexCommand.RefreshCanExecute();
        }

        /// <summary>
        /// Moves the selected column one place toward the front; the first column stays where it
        /// is. Example: [A, B, C] with C selected becomes [A, C, B].
        /// </summary>
        private void MoveCurrentIndexedColumnUp()
        {
            var current = CurrentIndexedColumn;
            if (current == null) { return; }

            int index = _indexedColumns.IndexOf(current);

            // Is it movable?
            if (index > 0)
            {
                _indexedColumns.Remove(current);
                _indexedColumns.Insert(index - 1, current);
                // Assigning the same item again raises nothing unless the selection changed during
                // Remove/Insert; in that case it reselects the moved item.
                CurrentIndexedColumn = current;
            }

            // Column order affects the duplicate-index check, so the create command is
            // re-evaluated after every move.
            _createIndexCommand.RefreshCanExecute();
        }

        /// <summary>
        /// Mirror of the move up: the last column stays where it is. Example: [A, B, C] with A
        /// selected becomes [B, A, C].
        /// </summary>
        private void MoveCurrentIndexedColumnDown()
        {
            var current = CurrentIndexedColumn;
            if (current == null) { return; }

            int index = _indexedColumns.IndexOf(current);

            // Is it movable?
            if (index < _indexedColumns.Count - 1)
            {
                _indexedColumns.Remove(current);
                _indexedColumns.Insert(index + 1, current);
                CurrentIndexedColumn = current;
            }

            _createIndexCommand.RefreshCanExecute();
        }
    }

    #endregion
}
