/*
 * A field viewer control whose CurrentTable and CurrentRowId pass straight through to the
 * RowViewerVM held in its DataContext, where setting either one reloads the shown fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Lormevex.Core;
using Table = Lormevex.Core.Table;

namespace Lormevex.Management.Manager.RecycleBin
{
    /// <summary>
    /// Interaction logic for RowViewer.xaml
    /// </summary>
    internal partial class RowViewer : UserControl
    {
        public RowViewer()
        {
            InitializeComponent();
            ViewModel = new RowViewerVM();
        }


        public RowViewerVM ViewModel
        {
            get { return DataContext as RowViewerVM; }
            private set { DataContext = value; }
        }


        public Table CurrentTable { get { return ViewModel.CurrentTable; } set { ViewModel.CurrentTable = value; } }
        public Guid? CurrentRowId { get { return ViewModel.CurrentRowId; } set { ViewModel.CurrentRowId = value; } }
    }
}
