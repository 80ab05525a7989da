using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager {
    /// <summary>
    /// Interaction logic for DatabaseExplorer.xaml
    /// </summary>
    public partial class DatabaseExplorer : UserControl {
        /// <summary>
        /// Creating the view model here also loads the registered domain list from options.
        /// </summary>
        public DatabaseExplorer() {
            // Initialiser xaml.
            InitializeComponent();

            // Create view model.
            ViewModel = new DatabaseExplorerVM();

            // Focus our tree view.
            tvNodes.Focus();
        }

        #region ViewModel

        /// <summary>
        /// Get or set our ViewModel.
        /// </summary>
        internal DatabaseExplorerVM ViewModel {
            // Returns null if the DataContext was replaced by something other than a
            // DatabaseExplorerVM.
            get { return (this.DataContext as DatabaseExplorerVM); }
            set { this.DataContext = value; }
        }

        #endregion

        #region Handle key down

        /// <summary>
        /// Handle key down on the selected node.
        /// </summary>
        void HandleNodeKeyDown(object sender, KeyEventArgs e) {
            // Make sure we have a selected item.
            if (ViewModel.SelectedNode != null) {
                // Keys are handled on PreviewKeyDown of the whole control and forwarded to the
                // selected node, not to the one under focus.
                ViewModel.SelectedNode.HandleKeyPressed(e.Key);
            }

        }
        #endregion

        #region Handle selection

        /// <summary>
        /// The node selected in the tree becomes the view model's selected node.
        /// </summary>
        void HandleSelectedNodeChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            ViewModel.SelectedNode = e.NewValue as IDatabaseExplorerNode;
        }

        #endregion

    }
}
