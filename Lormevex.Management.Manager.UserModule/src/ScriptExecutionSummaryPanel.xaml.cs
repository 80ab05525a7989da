/*
 * Result tab headed "Summary" that shows the executed scripts by setting them as the item source
 * of its list box, refreshed as a whole on each call.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Lormevex.Management.Manager.UserModule
{
    /// <summary>
    /// Interaction logic for ScriptExecutionSummaryPanel.xaml
    /// </summary>
    internal partial class ScriptExecutionSummaryPanel : UserControl, ISqlScriptResultPanel
    {
        #region ISqlScriptResultPanel Members

        public ScriptExecutionSummaryPanel()
        {
            InitializeComponent();
        }

        public string Header
        {
            get { return "Summary"; }
        }

        public FrameworkElement UI
        {
            get { return this; }
        }

        public void Refresh(IEnumerable<SqlScript> scripts)
        {
            // Each call replaces the previously shown list with the given scripts.
            lbMain.ItemsSource = scripts;
        }

        #endregion
    }
}
