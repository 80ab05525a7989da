/*
 * Shows column properties through a TableColumnPropsVM that the constructor creates and sets as
 * DataContext; ToolbarIsVisible shows the main toolbar when true and collapses it, freeing its
 * layout space, when false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
  internal partial class TableColumnPropsUI : UserControl
  {
    public TableColumnPropsUI()
    {
      InitializeComponent();
      ViewModel = new TableColumnPropsVM();
    }



    public TableColumnPropsVM ViewModel
    {
      get { return DataContext as TableColumnPropsVM; }
      set { DataContext = value; }
    }

    public bool ToolbarIsVisible
    {
      get { return tbMainToolbar.Visibility == Visibility.Visible; }
      set { tbMainToolbar.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
    }
  }
}
