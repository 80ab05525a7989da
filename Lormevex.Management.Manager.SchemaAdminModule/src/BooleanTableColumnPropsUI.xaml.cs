/*
 * Hosts the boolean column editor. The constructor rejects a null column, loads the XAML and then
 * stores a new BooleanTableColumnPropsVM as the DataContext that the control's bindings read from.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Provides the designer experience for creating boolean columns.
    /// </summary>
    internal partial class BooleanTableColumnPropsUI : UserControl
    {
        public BooleanTableColumnPropsUI(BoolColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            InitializeComponent();
            ViewModel = new BooleanTableColumnPropsVM(column);
        }

        public BooleanTableColumnPropsVM ViewModel 
        {
            // Because of the as cast, this returns null if the DataContext has since been set to
            // something other than this view model type.
            get { return this.DataContext as BooleanTableColumnPropsVM; }
            private set { this.DataContext = value; }
        }
    }
}
