using System;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
  internal partial class TableRenamingWindow : Window
  {
    // Tabelle, umbenannt wird
    private Table _editedTable;



    // Öffentliche Property: EditedTable (vor und nach dem Umbenennen)
    public Table EditedTable
    {
      get { return _editedTable; }
      set
      {
        _editedTable = value;
        // The text box is filled from the name, so value must not be null.
        tbTableName.Text = value.Name;
      }
    }

    

    
    public TableRenamingWindow()
    {
      InitializeComponent();
      
      tbTableName.Focus();
    }



    private void RenameTable(object sender, RoutedEventArgs e)
    {
      // Without schema change rights, the dialog closes with false and nothing is saved.
      if (EditedTable == null || !EditedTable.Domain.CurrentUserCanChangeSchema())
      {
        DialogResult = false;
        return;
      }

      // Name speichern
      ErrorHandler.TryExecuteDbAction(() => {
                                        // The name is trimmed before it is saved.
                                        EditedTable.Name = tbTableName.Text.Trim();
                                      }, EditedTable.Domain);
      
      DialogResult = true;

    }



    // wird bei jeder Änderung im getippten Tabellennamen aufgerufen
    private void TableNameChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      string newTableName = tbTableName.Text;


      // Button deaktivieren wenn der eingegebene Text nicht zuläßig ist (Tabelle existiert,...)

      // Test nur auf Zeichen-Ebene
      try
      {
        // This is a character-level check only. An ArgumentException disables the button.
        DbRule.TestIdentifier(newTableName);
        btRenameTable.IsEnabled = true;
      }
      catch (ArgumentException)
      {
        btRenameTable.IsEnabled = false;
      }

      // The database is asked on every keystroke that passes the character check. The table's
      // current name also exists, so retyping it disables the button.
      if (btRenameTable.IsEnabled && EditedTable != null) // test ob der Name auf der Datenbank vorkommt?
        btRenameTable.IsEnabled = ErrorHandler.TryExecuteDbAction(() => EditedTable.Domain.GetTable(newTableName) == null, 
                                                                        EditedTable.Domain);
    }
  }
}
