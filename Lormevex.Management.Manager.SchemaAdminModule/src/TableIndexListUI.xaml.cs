/*
 * User control that shows a table's indexes by creating a TableIndexListVM for the table and using
 * it as the DataContext that its bindings read.
 */
using Lormevex.Core;
using System;
using System.Windows.Controls;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    #region Types

    internal partial class TableIndexListUI : UserControl
    {
        public TableIndexListUI(Table table)
        {
            if (table == null) { throw new ArgumentNullException("table"); }

            InitializeComponent();
            ViewModel = new TableIndexListVM(table);
        }

        public TableIndexListVM ViewModel
        {
            get { return DataContext as TableIndexListVM; }
            private set { DataContext = value; }
        }
    }

    #endregion
}
