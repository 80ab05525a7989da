/*
 * Code-behind for the recycle bin explorer view. The constructor creates the view model for the
 * table and places a RowViewer in the row fields tab. It wires two handlers: list selection sends
 * the selected deleted rows to the view model and the selected row's id to the RowViewer, while a
 * change of the view model's CurrentTable retargets the RowViewer. The view model is stored in
 * DataContext, which the ViewModel property reads back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Lormevex.Core;
using Table = Lormevex.Core.Table;

namespace Lormevex.Management.Manager.RecycleBin
{
    /// <summary>
    /// Interaction logic for RecycleBinExplorerDesignerUI.xaml
    /// </summary>
    internal partial class RecycleBinExplorerDesignerUI : UserControl
    {
        public RecycleBinExplorerDesignerUI(Table table)
        {
            if (table == null) throw new ArgumentNullException("table");

            // Must run first, because it creates tiRowFields and lvRows, which are used below.
            InitializeComponent();
            ViewModel = new RecycleBinExplorerDesignerVM(table);

            // init row fields tab
            var rowViewerUI = new RowViewer();
            rowViewerUI.CurrentTable = table;
            tiRowFields.Content = rowViewerUI;

            // notify row fields tab when row is (de)selected
            lvRows.SelectionChanged += (object o, SelectionChangedEventArgs e) =>
            {
                ViewModel.CurrentDeletedRows = lvRows.SelectedItems.Cast<DeletedRowVM>();
                // With several rows selected, SelectedItem is the first of them, so the field view
                // shows only that row; an empty selection passes null, which empties the field
                // list.
                rowViewerUI.CurrentRowId = (lvRows.SelectedItem == null) ? (Guid?)null : ((DeletedRowVM)lvRows.SelectedItem).RowIdValue;
            };

            // notify row fields tab when table is (de)selected
            ViewModel.PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == "CurrentTable")
                {
                    rowViewerUI.CurrentTable = ViewModel.CurrentTable;
                }
            };
        }


        public RecycleBinExplorerDesignerVM ViewModel
        {
            // Returns null if DataContext is later replaced by anything other than this view
            // model.
            get { return DataContext as RecycleBinExplorerDesignerVM; }
            private set { DataContext = value; }
        }
    }
}
