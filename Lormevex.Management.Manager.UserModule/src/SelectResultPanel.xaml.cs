/*
 * Result tab for one select script, showing a caller-given header and a view model built from the
 * script, which serves as the control's data context for its bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Management.Manager.Common;
using Microsoft.Windows.Controls;

namespace Lormevex.Management.Manager.UserModule
{
    /// <summary>
    /// Interaction logic for SelectResultPanel.xaml
    /// </summary>
    internal partial class SelectResultPanel : UserControl, ISqlScriptResultPanel
    {
        private readonly string _header;

        public SelectResultPanel(string header, SqlScript sqlScript)
        {
            // Both arguments are required; a null header or script throws before the view is
            // built.
            if (header == null) throw new System.ArgumentNullException("header");
            if (sqlScript == null) throw new System.ArgumentNullException("sqlScript");

            InitializeComponent();
            _header = header;
            ViewModel = new SelectResultPanelVM(sqlScript);
        }

        public SelectResultPanelVM ViewModel
        {
            // Null if the data context is replaced by something other than a SelectResultPanelVM.
            get { return DataContext as SelectResultPanelVM; }
            private set { DataContext = value; }
        }

        #region ISqlScriptResultPanel Members

        public string Header
        {
            get { return _header; }
        }

        public FrameworkElement UI
        {
            get { return this; }
        }

        #endregion
    }
}
