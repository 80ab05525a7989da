/*
 * Hosts the Guid column editor. The constructor rejects a null column, loads the XAML and then
 * stores a new GuidTableColumnPropsVM as the DataContext for its bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Provides the designer experience for creating Guid columns.
    /// </summary>
    internal partial class GuidTableColumnPropsUI : UserControl
    {
        public GuidTableColumnPropsUI(GuidColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            InitializeComponent();
            ViewModel = new GuidTableColumnPropsVM(column);
        }

        public GuidTableColumnPropsVM ViewModel 
        {
            // Because of the as cast, this returns null if the DataContext is later replaced by an
            // object of another type.
            get { return this.DataContext as GuidTableColumnPropsVM; }
            private set { this.DataContext = value; }
        }
    }
}
