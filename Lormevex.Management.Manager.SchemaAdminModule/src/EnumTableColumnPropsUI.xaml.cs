/*
 * Hosts the enumeration column editor. The constructor rejects a null column, loads the XAML and
 * then stores a new EnumTableColumnPropsVM as the DataContext for the control's bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Interaction logic for EnumTableColumnPropsUI.xaml
    /// </summary>
    internal partial class EnumTableColumnPropsUI : UserControl
    {
        public EnumTableColumnPropsUI(EnumColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            InitializeComponent();
            ViewModel = new EnumTableColumnPropsVM(column);
        }

        public EnumTableColumnPropsVM ViewModel 
        {
            // Because of the as cast, this returns null if the DataContext is later replaced by an
            // object of another type.
            get { return this.DataContext as EnumTableColumnPropsVM; }
            private set { this.DataContext = value; }
        }
    }
}
