namespace Lormevex.Management.Manager.RecycleBin
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Lormevex.Core;
    using Lormevex.Management.Manager.Common;
    using Ninject;
    
    using Domain = Lormevex.Core.Domain;

    #endregion

    /// <summary>
    /// Represents a view model for a designer of Recycle Bin.
    /// </summary>
    internal class RecycleBinDesignerVM: ViewModelBase
    {
        #region Instance Fields

        /// <summary>
        /// Hold a reference to a 'Domain' object associated with the designer.
        /// </summary>
        private readonly Domain _domain;

        /// <summary>
        /// Contains the text for the display name of 'Domain'.
        /// </summary>
        private readonly string _domainDisplayName;

        /// <summary>
        /// Contains the value of the property <see cref="Tables"/>.
        /// </summary>
        private readonly SmartCollection<RecycleBinDesignerTableVM> _tables = 
            new SmartCollection<RecycleBinDesignerTableVM>();

        /// <summary>
        /// Contains the value of the property <see cref="CurrentTable"/>.
        /// </summary>
        private RecycleBinDesignerTableVM _currentTable;

        /// <summary>
        /// Contains the value of the property <see cref="RefreshCommand"/>.
        /// </summary>
        private RelayCommand _refreshCommand;
        
        /// <summary>
        /// Contains the value of the property <see cref="RestoreAllTableRowsCommand"/>.
        /// </summary>
        private RelayCommand _restoreAllTableRowsCommand;
        
        /// <summary>
        /// Contains the value of the property <see cref="ClearTableRecycleBinCommand"/>.
        /// </summary>
        private RelayCommand _clearTableRecycleBinCommand;

        /// <summary>
        /// Contains the value of the property <see cref="BrowseTableRecycleBinCommand"/>.
        /// </summary>
        private RelayCommand _browseTableRecycleBinCommand;

        #endregion Instance Fields

        #region Constructor

        /// <summary>
        /// Create a new instance of the <see cref="RecycleBinDesignerVM"/> class.
        /// </summary>
        /// <param name="domain">The object representing a domain.</param>
        /// <param name="domainDisplayName">The display name of 'domain'.</param>
        /// <exception cref="System.ArgumentNullException">
        /// 'domain' is null, or 'domainDisplayName' is null.
        /// </exception>
        public RecycleBinDesignerVM(Domain domain, string domainDisplayName)
        {
            // These checks repeat the designer's so the view model is still guarded when built
            // directly by RecycleBinDesignerUI.
            if (domain == null)
                throw new ArgumentNullException("domain");
            if (domainDisplayName == null)
                throw new ArgumentNullException("domainDisplayName");

            this._domain = domain;
            this._domainDisplayName = domainDisplayName;

            // Commands must exist before Refresh, because Refresh sets CurrentTable, which raises
            // the change that calls RefreshCanExecute on them.
            this.CreatesCommands();

            this.Refresh();
        }

        /// <summary>
        /// Creates the commands.
        /// </summary>
        private void CreatesCommands()
        {
            // Refresh has no guard, so this command is always enabled.
            this._refreshCommand = new RelayCommand(this.Refresh);

            this._restoreAllTableRowsCommand = new RelayCommand(
                this.RestoreAllTableRows,
                () => this.CurrentTable != null);

            this._clearTableRecycleBinCommand = new RelayCommand(
                this.ClearTableRecycleBin,
                () => this.CurrentTable != null);

            this._browseTableRecycleBinCommand = new RelayCommand(
                this.BrowseCurrentTableRecycleBin,
                () => this.CurrentTable != null);

            // The guards depend only on CurrentTable, so only that property's change re-evaluates
            // whether the three commands can run.
            this.PropertyChanged += (o, e) =>
                {
                    if (e.PropertyName == "CurrentTable")
                    {
                        this._restoreAllTableRowsCommand.RefreshCanExecute();
                        this._clearTableRecycleBinCommand.RefreshCanExecute();
                        this._browseTableRecycleBinCommand.RefreshCanExecute();
                    }
                };
        }

        #endregion Constructor

        #region Commands

        /// <summary>
        /// Refresh the data.
        /// </summary>
        public ICommand RefreshCommand
        {
            get { return this._refreshCommand; }
        }
        
        /// <summary>
        /// Restore all deleted rows of the selected table.
        /// </summary>
        public ICommand RestoreAllTableRowsCommand
        {
            get { return this._restoreAllTableRowsCommand; }
        }
        
        /// <summary>
        /// Clear the recycle bin of the selected table.
        /// </summary>
        public ICommand ClearTableRecycleBinCommand
        {
            get { return this._clearTableRecycleBinCommand; }
        }

        /// <summary>
        /// Browse the recycle bin of the selected table.
        /// </summary>
        public ICommand BrowseTableRecycleBinCommand
        {
            get { return this._browseTableRecycleBinCommand; }
        }

        #endregion Commands

        #region Bindable  

        /// <summary>
        /// Gets the name of the user associated with the domain.
        /// </summary>
        public string CurrentUserName
        {
            // A database failure goes through ErrorHandler instead of escaping from a binding
            // getter.
            get { return ErrorHandler.TryExecuteDbAction(() => this._domain.CurrentUser.Name, this._domain); }
        }        

        /// <summary>
        /// Gets the text for the display name of the domain.
        /// </summary>
        public string DomainDisplayName
        {
            get { return this._domainDisplayName; }
        }

        /// <summary>
        /// Gets all the tables in the domain.
        /// </summary>
        public ReadOnlyObservableCollection<RecycleBinDesignerTableVM> Tables
        {
            get 
            { 
                // A new read-only wrapper on each read; it still follows changes to _tables, and
                // callers cannot add or remove tables.
                return new ReadOnlyObservableCollection<RecycleBinDesignerTableVM>(this._tables); 
            }
        }

        /// <summary>
        /// Gets or sets the currently selected table.
        /// </summary>
        public RecycleBinDesignerTableVM CurrentTable
        {
            get { return this._currentTable; }
            set
            {
                // A reference comparison; setting the same table again raises no change and does
                // not re-evaluate the commands.
                if (this._currentTable == value)
                    return;

                this._currentTable = value;
                this.RaisePropertyChanged("CurrentTable");
            }
        }

        /// <summary>
        /// Gets or sets the currently selected tables.
        /// </summary>
        public IEnumerable<RecycleBinDesignerTableVM> CurrentTables { get; set; }

        #endregion Bindable

        #region Instance Methods

        /// <summary>
        /// Refresh the data.
        /// </summary>
        private void Refresh()
        {
            // Remember the selection by name, because the table view models are rebuilt and the
            // old instances stop matching.
            var oldCurrentTableName = this.CurrentTable != null ? this.CurrentTable.TableName : null;
            // The list is cleared first, so if the database read fails the list stays empty rather
            // than stale.
            this._tables.Clear();
            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    // Sorted by name so the order stays stable across refreshes.
                    foreach (var table in this._domain.Tables.OrderBy(t => t.Name))
                        this._tables.Add(new RecycleBinDesignerTableVM(table));
                }, 
                this._domain);

            // When the old table is gone, this sets null and the fallback below picks the first
            // table, or null if none are left.
            if (oldCurrentTableName != null)
                this.CurrentTable = this._tables.FirstOrDefault(t => oldCurrentTableName == t.TableName);
            if (this.CurrentTable == null)
                this.CurrentTable = this._tables.FirstOrDefault();
        }

        /// <summary>
        /// Restore all deleted rows of the selected table.
        /// </summary>
        private void RestoreAllTableRows()
        {
            // The prompt names every selected table in CurrentTables, which the loop below works on.
            if (this.CurrentTable == null || this.CurrentTables == null)
                return;

            if (MessageBox.Show(
                string.Format(
                    "Do you want to restore all deleted rows in the table(s) '{0}'?",
                    string.Join("', '", this.CurrentTables.Select(t => t.TableName))),
                "Confirm restoring the rows",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }

            // A single list reused for every table; it is cleared each time so IDs from one table
            // are never restored in another.
            var rowsToRestore = new List<Guid>();
            foreach (var tableVM in this.CurrentTables)
            {
                rowsToRestore.Clear();
            
                // Only rows with is_active = 0 are read, which are the soft-deleted ones; a null
                // id becomes Guid.Empty through GetValueOrDefault.
                ErrorHandler.TryExecuteDbAction(
                    () => this._domain.DbAccess.ExecuteReader(
                        cmd => cmd.CommandText =
                            string.Format(
                                "select {0} from {1} where {2}=0",
                                "id",
                                tableVM.Table.FullInternalName,
                                "is_active"),
                        reader => rowsToRestore.Add(DbValue.GetGuid(reader["id"]).GetValueOrDefault())),
                    this._domain);
            
                // One action per row, each wrapped in its own error handling, so one failing row
                // does not stop the rest. The lambda captures tableVM, which C# 5 and later give a
                // fresh copy on each loop pass.
                var acts = rowsToRestore.Select(
                    id =>
                        new Action(
                            () => ErrorHandler.TryExecuteDbAction(
                                () => tableVM.Table.RestoreRow(id),
                                this._domain))).ToList();
                
                // One modal dialog per selected table; with three tables selected the user sees
                // three progress dialogs, one after another.
                var dlg = new 
                    QueryExecutionWindow(acts)
                    {
                        Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows
                    };
                dlg.ShowDialog();
            }
            
            // Every table is refreshed, not just the processed ones, so all row counts match the
            // database.
            foreach (var tableVM in this._tables)
                tableVM.Refresh();            
        }

        /// <summary>
        /// Clear the recycle bin of the selected table.
        /// </summary>
        private void ClearTableRecycleBin()
        {
            // This uses the same pattern as restoring, but DeleteRow with DataSource.InternalTable
            // removes the rows for good.
            if (this.CurrentTable == null || this.CurrentTables == null)
                return;

            if (MessageBox.Show(
                string.Format(
                    "Do you want to clear the recycle bin of the table(s) '{0}'?",
                    string.Join("', '", this.CurrentTables.Select(t => t.TableName))),
                "Confirm clearing the recycle bin",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question,
                MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }

            var rowsToBeDeleted = new List<Guid>();
            foreach (var tableVM in this.CurrentTables)
            {
                // Cleared on each pass so the IDs of one table are never deleted from another.
                rowsToBeDeleted.Clear();
                
                ErrorHandler.TryExecuteDbAction(
                    () => this._domain.DbAccess.ExecuteReader(
                        cmd => cmd.CommandText =
                            string.Format(
                                "select {0} from {1} where {2}=0",
                                "id",
                                tableVM.Table.FullInternalName,
                                "is_active"),
                        reader => rowsToBeDeleted.Add(DbValue.GetGuid(reader["id"]).GetValueOrDefault())),
                    this._domain);
                
                var acts = rowsToBeDeleted.Select(
                    id =>
                        new Action(
                            () => ErrorHandler.TryExecuteDbAction(
                                () => tableVM.Table.DeleteRow(id, DataSource.InternalTable),
                                this._domain))).ToList();

                var dlg = new 
                    QueryExecutionWindow(acts)
                    {
                        Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows
                    };
                dlg.ShowDialog();
            }

            // The refresh runs after every dialog has closed, so counts update only when all
            // selected tables are done.
            foreach (var tableVM in this._tables)
                tableVM.Refresh();
        }

        /// <summary>
        /// Browse the recycle bin of the selected table.
        /// </summary>
        private void BrowseCurrentTableRecycleBin()
        {
            // Browsing uses only CurrentTable; any other selected tables are ignored.
            if (this.CurrentTable == null)
                return;

            var shell = IoC.Default.Get<IShell>();
            // Opens a new designer tab each time; this method does not check for an existing
            // explorer on the same table.
            shell.DesignerContainer.OpenDesigner(
                new RecycleBinExplorerDesigner(this.CurrentTable.Table));
        }
        
        #endregion Instance Methods
    }
}
