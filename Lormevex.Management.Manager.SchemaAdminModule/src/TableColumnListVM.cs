/*
 * Keeps a bindable list of a table's non-system columns in OrderIndex order, tracks the selected
 * column and offers commands to refresh, create, drop, rename and reorder columns. Refresh and
 * both moves rebuild the whole list from the database, create appends one row, drop removes one
 * and rename only refreshes one row. Database calls go through ErrorHandler.TryExecuteDbAction
 * with the table's or column's Domain. CurrentColumn is the shared state: the commands act on it,
 * and each change to it re-queries the four selection-gated commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
  internal class TableColumnListVM : ViewModelBase
  {
    private readonly Table _table;
    /// <summary>
    /// One TableColumnVM per displayed column; each get of Columns builds a new read-only wrapper
    /// over this same collection.
    /// </summary>
    private readonly SmartCollection<TableColumnVM> _columns;

    private TableColumnVM _currentColumn;

    /// <summary>
    /// Drop, rename and both move commands get a CurrentColumn != null predicate, while refresh and
    /// create are built with only an action.
    /// </summary>
    private readonly RelayCommand _createColumnCommand;
    private readonly RelayCommand _dropCurrentColumnCommand;
    private readonly RelayCommand _renameCurrentColumnCommand;
    private readonly RelayCommand _refreshCommand;
    private readonly RelayCommand _moveCurrentColumnUpCommand;
    private readonly RelayCommand _moveCurrentColumnDownCommand;



    public TableColumnListVM(Table table)
    {
      if (table == null) throw new ArgumentNullException("table");
      _table = table;

      _columns = new SmartCollection<TableColumnVM>();

      _refreshCommand = new RelayCommand(Refresh);

      _createColumnCommand = new RelayCommand(CreateColumn);
      _dropCurrentColumnCommand = new RelayCommand(DropCurrentColumn, () => CurrentColumn != null);
      _renameCurrentColumnCommand = new RelayCommand(RenameCurrentColumn, () => CurrentColumn != null);
      _moveCurrentColumnUpCommand = new RelayCommand(MoveCurrentColumnUp, () => CurrentColumn != null );
      _moveCurrentColumnDownCommand = new RelayCommand(MoveCurrentColumnDown, () => CurrentColumn != null );

      // Callback: wenn CurrentColumn sich ändert müssen die Chmmands geprüft werden
      PropertyChanged += (o, e) =>
      {
        if (e.PropertyName == "CurrentColumn")
        {
          _dropCurrentColumnCommand.RefreshCanExecute();
          _renameCurrentColumnCommand.RefreshCanExecute();
          _moveCurrentColumnUpCommand.RefreshCanExecute();
          _moveCurrentColumnDownCommand.RefreshCanExecute();
        }
      };

      // Runs last, after the handler above is attached, so the initial selection it makes also
      // re-queries the gated commands.
      PopulateColumnList();
    }



    // einige wichtige Commands
    public ICommand RefreshCommand { get { return _refreshCommand; } }
    public ICommand CreateColumnCommand { get { return _createColumnCommand; } }
    public ICommand DropCurrentColumnCommand { get { return _dropCurrentColumnCommand; } }
    public ICommand RenameCurrentColumnCommand { get { return _renameCurrentColumnCommand; } }
    public ICommand MoveCurrentColumnUpCommand { get { return _moveCurrentColumnUpCommand; } }
    public ICommand MoveCurrentColumnDownCommand { get { return _moveCurrentColumnDownCommand; } }


    
    // wichtige Daten-Properties
    public ReadOnlyObservableCollection<TableColumnVM> Columns { get { return new ReadOnlyObservableCollection<TableColumnVM>(_columns); } }
    public TableColumnVM CurrentColumn
    {
      get { return _currentColumn; }
      set
      {
        // Assigning the same instance raises no PropertyChanged, so the commands are not
        // re-queried.
        if (_currentColumn == value) return;
        _currentColumn = value;
        RaisePropertyChanged("CurrentColumn");
      }
    }




    private void PopulateColumnList()
    {
      // aktuelle Spalte sichern für späteres Aktivieren
      var lastCurrentColumn = CurrentColumn;

      // Clearing leaves _currentColumn pointing at the old view model, which is matched again by
      // Id below.
      _columns.Clear();

      var tableColumns = ErrorHandler.TryExecuteDbAction(() => _table.Columns.ToList(), _table.Domain);
      // When the fetch yields null the list stays empty and CurrentColumn keeps its old value.
      if (tableColumns == null) return;

      // alle Spalten zur Anzeige übernehmen
      _columns.SuspendCollectionChangeNotification();
      // System columns are left out and the rest sorted ascending by OrderIndex, so indexes 3, 1,
      // 2 display as 1, 2, 3; the adds sit between the suspend and resume calls and are followed
      // by one explicit RaiseCollectionChangedEvent.
      foreach (var column in tableColumns.Where(c => !c.IsSystem).OrderBy(c => c.OrderIndex))
      {
        _columns.Add(new TableColumnVM(column));
      }
      _columns.ResumeCollectionChangeNotification();
      _columns.RaiseCollectionChangedEvent();

      // Selection is restored by Id because each rebuild creates new TableColumnVM instances; if
      // that column is gone the first column is chosen, or null for an empty list.
      if (lastCurrentColumn != null)
        CurrentColumn = _columns.FirstOrDefault(c => c.Id == lastCurrentColumn.Id);
      if (CurrentColumn == null) CurrentColumn = _columns.FirstOrDefault();
    }



    /// <summary>
    /// Rebuilds the list, keeping the selection where possible, then raises OnRefresh; both move
    /// commands end with this call.
    /// </summary>
    public void Refresh()
    {
      PopulateColumnList();
      if (OnRefresh != null) OnRefresh(this, EventArgs.Empty);
    }
    public event EventHandler OnRefresh;


    private void CreateColumn()
    {
      var parentWindow = IoC.Default.Get<IShell>().OwnerForDialogWindows;

     
      // Stops before any dialog opens when the existence check yields false.
      if (!ErrorHandler.TryExecuteDbAction(() => _table.Exists(), _table.Domain)) return;


      // Fenster anzeigen
      var newColumnForm = new NewColumnWindow(_table) { Owner = parentWindow };
      // Only a confirmed dialog with a non-null NewColumn changes the list; the new row is
      // appended at the end rather than sorted in, and becomes the selection.
      if (newColumnForm.ShowDialog() == true && newColumnForm.NewColumn != null)
      {
        // neues Spalte in die Auflistung übernehmen
        var newColumn = new TableColumnVM(newColumnForm.NewColumn);
        _columns.Add(newColumn);
        CurrentColumn = newColumn;
      }
    }



    private void DropCurrentColumn()
    {
      if (CurrentColumn == null) return;
      // Captured once so the existence check, prompt, delete and removal all use this one view
      // model.
      var columnToDrop = CurrentColumn;
      
     
      // Without schema rights the command returns without any message.
      if (!_table.Domain.CurrentUserCanChangeSchema()) return;
     
      // testen ob die Spalte überhaupt noch existiert
      if (!ErrorHandler.TryExecuteDbAction(() => columnToDrop.Column.Exists(), columnToDrop.Column.Domain))
      {
        // A column already gone from the database leads to a full rebuild instead of a prompt.
        PopulateColumnList();
        return;
      }


      // fragen was werden soll
      if (MessageBox.Show(string.Format("Do you want to drop the column '{0}'?", columnToDrop.Name),
                          "Confirm dropping the column",
                          MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
      return;

      // Spalte löschen
      ErrorHandler.TryExecuteDbAction(() => columnToDrop.Column.Delete(), columnToDrop.Column.Domain);

      // aus Auflistung der gelöschten Spalten entfernen 
      if (_columns.Contains(columnToDrop))
        _columns.Remove(columnToDrop);
      // The selection moves to the first remaining column, or null when none remain.
      CurrentColumn = _columns.FirstOrDefault();
    }



    private void RenameCurrentColumn()
    {
      if (CurrentColumn == null) return;
      var columnToRename = CurrentColumn;


      if (!_table.Domain.CurrentUserCanChangeSchema()) return;
     
      // testen ob die Spalte überhaupt noch existiert
      if (!ErrorHandler.TryExecuteDbAction(() => columnToRename.Column.Exists(), columnToRename.Column.Domain))
      {
        PopulateColumnList();
        return;
      }

    
      // Fenster erstellen und anzeigen
      var renamingForm = new ColumnRenamingWindow
                         {
                           Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows,
                           EditedColumn = columnToRename.Column
                         };
      // On a confirmed rename only this row's bindings are refreshed; the list is not rebuilt.
      if (renamingForm.ShowDialog() == true)
       columnToRename.Refresh();
    }



    private void MoveCurrentColumnUp()
    {
      if (CurrentColumn == null) return;

      // Picks the neighbour with the largest OrderIndex below the current one and swaps the two
      // values: current 5 with others at 2 and 4 swaps with 4, leaving current 4 and neighbour 5.
      // At the top no neighbour exists and nothing changes.
      ErrorHandler.TryExecuteDbAction(() => {
                                        // vorherige Spalte (die mit dem nächst kleineren OrderIndex)
                                        var previousColumn = _columns.Where(c => !c.Column.IsSystem)
                                                                     .OrderByDescending(c => c.Column.OrderIndex)
                                                                     .FirstOrDefault(c => c.Column.OrderIndex < CurrentColumn.Column.OrderIndex);

                                        if (previousColumn != null)
                                        {
                                          // Order-Werte der Spalten

                                          int orderTemp = CurrentColumn.Column.OrderIndex;
                                          CurrentColumn.Column.OrderIndex = previousColumn.Column.OrderIndex;
                                          previousColumn.Column.OrderIndex = orderTemp;

                                          CurrentColumn.Refresh();
                                        }
                                      }, CurrentColumn.Column.Domain);
      // The rebuild re-sorts the list, and the Id match in PopulateColumnList keeps the moved
      // column selected.
      Refresh();
    }



    private void MoveCurrentColumnDown()
    {
      if (CurrentColumn == null) return;

      // Mirror of the upward move: the neighbour has the smallest OrderIndex above the current
      // one, so current 2 with others at 3 and 7 swaps with 3; at the bottom nothing changes.
      ErrorHandler.TryExecuteDbAction(() => {
                                        // nächste Spalte (die mit dem nächst größeren OrderIndex)
                                        var nextColumn = _columns.Where(c => !c.Column.IsSystem)
                                                                 .OrderBy(c => c.Column.OrderIndex)
                                                                 .FirstOrDefault(c => c.Column.OrderIndex > CurrentColumn.Column.OrderIndex);

                                        if (nextColumn != null)
                                        {
                                          // Order-Werte der Spalten

                                          int orderTemp = CurrentColumn.Column.OrderIndex;
                                          CurrentColumn.Column.OrderIndex = nextColumn.Column.OrderIndex;
                                          nextColumn.Column.OrderIndex = orderTemp;

                                          CurrentColumn.Refresh();
                                        }
                                      }, CurrentColumn.Column.Domain);
      Refresh();
    }
  }
}
