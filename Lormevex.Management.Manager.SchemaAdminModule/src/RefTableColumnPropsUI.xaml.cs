/*
 * Hosts the reference-column property editor, creating its view model from the given column and
 * exposing it as the control's DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal partial class RefTableColumnPropsUI : UserControl
    {
        public RefTableColumnPropsUI(RefColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            InitializeComponent();

            ViewModel = new RefTableColumnPropsVM(column);
        }

        /// <summary>
        /// Returns null if the DataContext is later replaced with an object of another type.
        /// </summary>
        public RefTableColumnPropsVM ViewModel { get { return this.DataContext as RefTableColumnPropsVM; } private set { this.DataContext = value; } }
    }
}
