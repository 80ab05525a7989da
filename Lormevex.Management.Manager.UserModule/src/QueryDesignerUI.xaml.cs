/*
 * Editor control that creates its query view model from the domain, display name and initial
 * script and holds it as its data context, pushing the editor's selected text into the view model
 * whenever the selection changes.
 */
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.UserModule
{
    /// <summary>
    /// Interaction logic for QueryDesignerUI.xaml
    /// </summary>
    internal partial class QueryDesignerUI : UserControl
    {
        public QueryDesignerUI(Domain domain, string domainDisplayName, string initialScript)
        {
            if (domain == null) throw new System.ArgumentNullException("domain");
            if (domainDisplayName == null) throw new System.ArgumentNullException("domainDisplayName");
            if (initialScript == null) throw new System.ArgumentNullException("initialScript");
            InitializeComponent();
            ViewModel = new QueryDesignerVM(domain, domainDisplayName, initialScript);
        }

        public QueryDesignerVM ViewModel
        {
            // Reads DataContext, so it is null if something replaces the context with another
            // type.
            get { return DataContext as QueryDesignerVM; }
            private set { DataContext = value; }
        }

        private void ScriptSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
                ViewModel.SelectedScript = ((TextBox)sender).SelectedText;
        }

        private void ScriptLostFocus(object sender, RoutedEventArgs e)
        {
            // Marked handled so the lost-focus event doesn't reach handlers further up the element
            // tree.
            e.Handled = true;
        }
    }
}
