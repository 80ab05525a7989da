/*
 * Hosts the DateTime column editor. The constructor rejects a null column, loads the XAML and then
 * stores a new DateTimeTableColumnPropsVM as the DataContext that the control's bindings use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Provides the designer experience for creating DateTime columns.
    /// </summary>
    internal partial class DateTimeTableColumnPropsUI : UserControl
    {
        public DateTimeTableColumnPropsUI(DateTimeColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            InitializeComponent();
            ViewModel = new DateTimeTableColumnPropsVM(column);
        }

        public DateTimeTableColumnPropsVM ViewModel 
        {
            // Because of the as cast, this returns null if the DataContext is later replaced by an
            // object of another type.
            get { return this.DataContext as DateTimeTableColumnPropsVM; }
            private set { this.DataContext = value; }
        }
    }
}
