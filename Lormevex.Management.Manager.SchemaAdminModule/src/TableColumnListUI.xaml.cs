/*
 * Hosts the column list for one table: the constructor rejects a null table, builds the XAML and
 * installs a new TableColumnListVM as DataContext, which ViewModel reads back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
  internal partial class TableColumnListUI : UserControl
  {
    public TableColumnListUI(Table table)
    {
      if (table == null) throw new ArgumentNullException("table");
      
      InitializeComponent();
      ViewModel = new TableColumnListVM(table);
    }



    public TableColumnListVM ViewModel
    {
      get { return DataContext as TableColumnListVM; }
      set { DataContext = value; }
    }
  }
}
