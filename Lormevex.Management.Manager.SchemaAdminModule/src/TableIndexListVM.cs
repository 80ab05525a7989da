/*
 * View model for a table's index list: it loads the table's indexes as TableIndexVM items sorted
 * by display name and keeps one selected. Commands reload the list, drop the selected index after
 * a schema-permission check and a confirmation, and open NewIndexWindow to add one. A reload keeps
 * the selection by index Id while that index still exists.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    #region Types

    internal class TableIndexListVM : ViewModelBase
    {
        // Fields
        private readonly SmartCollection<TableIndexVM> _indexes = new SmartCollection<TableIndexVM>();
        private readonly Table _table;
        private TableIndexVM _currentIndex;

        // Constructors
        public TableIndexListVM(Table table)
        {
            if (table == null) { throw new ArgumentNullException("table"); }

            _table = table;
            CreateCommands();
            PopulateIndexlist();
        }

        // Properties
        public ReadOnlyObservableCollection<TableIndexVM> Indexes
        {
            get { return new ReadOnlyObservableCollection<TableIndexVM>(_indexes); }
        }

        public TableIndexVM CurrentIndex
        {
            get { return _currentIndex; }
            set
            {
                if (_currentIndex == value) { return; }
                _currentIndex = value;
                RaisePropertyChanged("CurrentIndex");
            }
        }

        #region Commands

        private RelayCommand _refreshCommand;
        private RelayCommand _dropCurrentIndexCommand;
        private RelayCommand _createIndexCommand;

        public System.Windows.Input.ICommand RefreshCommand
        {
            get { return _refreshCommand; }
        }

        public System.Windows.Input.ICommand DropCurrentIndexCommand
        {
            get { return _dropCurrentIndexCommand; }
        }

        public System.Windows.Input.ICommand CreateIndexCommand
        {
            get { return _createIndexCommand; }
        }

        #endregion commands

        // Methods
        private void CreateCommands()
        {
            // Refresh and create have no CanExecute condition; create checks the schema permission
            // when it runs instead.
            _refreshCommand = new RelayCommand(() => Refresh());
            _dropCurrentIndexCommand = new RelayCommand(() => DropCurrentIndex(), () => CurrentIndex != null);
            _createIndexCommand = new RelayCommand(() => CreateIndex());

            // Only the drop command depends on the selection, so only it is re-evaluated.
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "CurrentIndex") { _dropCurrentIndexCommand.RefreshCanExecute(); }
            };
        }

        public void Refresh()
        {
            PopulateIndexlist();
        }

        /// <summary>
        /// The list is cleared first, so a null result from the database leaves an empty list
        /// instead of old entries. The old selection is matched by Id against the newly built view
        /// models, and falls back to the first index or null.
        /// </summary>
        private void PopulateIndexlist()
        {
            TableIndexVM oldCurrentIndex = CurrentIndex;
            _indexes.Clear();

            var result = ErrorHandler.TryExecuteDbAction(() => _table.Indexes.ToList(), _table.Domain);
            if (result == null) { return; }

            _indexes.AddRange(result.Select(i => new TableIndexVM(i)).OrderBy(vm => vm.DisplayName));

            if (oldCurrentIndex != null)
            {
                CurrentIndex = _indexes.FirstOrDefault(i => i.Index.Id == oldCurrentIndex.Index.Id);
            }

            if (CurrentIndex == null) { CurrentIndex = _indexes.FirstOrDefault(); }
        }

        private void DropCurrentIndex()
        {
            var current = CurrentIndex;
            if (current == null) { return; }
            if (!_table.Domain.CurrentUserCanChangeSchema()) { return; }

            // If the index no longer exists, the list is reloaded instead of asking, so the old
            // entry disappears.
            if (!ErrorHandler.TryExecuteDbAction(() => current.Index.Exists(), current.Index.Domain))
            {
                PopulateIndexlist();
                return;
            }

            // The default button is No, so only an explicit Yes goes on to the delete.
            if (MessageBox.Show(
                    string.Format("Do you want to drop the index '{0}'?", current.DisplayName),
                    "Confirm dropping the index",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(() => current.Index.Delete(), current.Index.Domain);

            // The entry is removed locally without a reload, and the first remaining index is
            // selected.
            if (_indexes.Contains(current)) { _indexes.Remove(current); }

            CurrentIndex = _indexes.FirstOrDefault();
        }

        private void CreateIndex()
        {
            if (!_table.Domain.CurrentUserCanChangeSchema()) { return; }

            // The dialog's owner is the shell's window for dialogs, resolved through IoC.
            var win = new NewIndexWindow(_table)
            {
                Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows
            };

            bool? ok = win.ShowDialog();

            // Did User cancel?
            if (ok != true) { return; }
            // A true result can still come with no index, so both checks are needed before adding.
            if (win.NewIndex == null) { return; }

            // Add the index to the UI
            var newIndexVM = new TableIndexVM(win.NewIndex);
            // Appended at the end instead of in display-name order; Refresh sorts it into place.
            _indexes.Add(newIndexVM);
            CurrentIndex = newIndexVM;
        }
    }

    #endregion
}
