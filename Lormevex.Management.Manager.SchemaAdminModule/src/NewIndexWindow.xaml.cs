/*
 * Modal dialog for defining a new index on a table: it hands the table to NewIndexWindowVM and,
 * when the view model reports the index was created, copies the index to NewIndex and closes with
 * a true DialogResult.
 */
using Lormevex.Core;
using System;
using System.Windows;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    #region Types

    internal partial class NewIndexWindow : Window
    {
        public Index NewIndex { get; private set; }

        public NewIndexWindow(Table table)
        {
            if (table == null) { throw new ArgumentNullException("table"); }

            InitializeComponent();

            ViewModel = new NewIndexWindowVM(table);
            ViewModel.OnIndexCreated += (o, e) =>
            {
                NewIndex = ViewModel.NewIndex;
                this.DialogResult = true;
            };
        }

        public NewIndexWindowVM ViewModel
        {
            get { return DataContext as NewIndexWindowVM; }
            private set { DataContext = value; }
        }
    }

    #endregion
}
