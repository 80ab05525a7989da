/*
 * An options-dialog page with one checkbox for node descriptions. InitializePage copies the stored
 * setting into the checkbox, and Save writes the checkbox back through IDatabaseExplorerOptions
 * resolved from IoC.Default.
 */
using System.Windows.Controls;
using Lormevex.Management.Manager.Common;
using Ninject;
using IOptionsPage = Lormevex.Management.Manager.Common.IOptionsPage;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Interaction logic for DatabaseExplorerOptionsPage.xaml
    /// </summary>
    internal partial class DatabaseExplorerOptionsPage : UserControl, IOptionsPage
    {
        public DatabaseExplorerOptionsPage()
        {
            InitializeComponent();
        }

        public string DisplayName
        {
            get { return "Database Explorer"; }
        }

        public int OrderIndex
        {
            get { return 5; }
        }

        public System.Windows.FrameworkElement UI
        {
            // The control itself is the page content, so the host places this same instance in its
            // layout.
            get { return this; }
        }

        public void InitializePage()
        {
            var options = IoC.Default.Get<IDatabaseExplorerOptions>();
            cbNodeDescriptionEnabled.IsChecked = options.DisplayNodeDescription;
        }

        public void Save()
        {
            var options = IoC.Default.Get<IDatabaseExplorerOptions>();
            // IsChecked is nullable, so an indeterminate checkbox is stored as false.
            options.DisplayNodeDescription = this.cbNodeDescriptionEnabled.IsChecked ?? false;
        }
    }
}
