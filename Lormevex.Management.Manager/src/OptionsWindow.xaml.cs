/*
 * Code-behind for the options dialog: it binds a new OptionsWindowVM as DataContext, and its Save
 * handler asks that view model to save before closing.
 */
using System.Windows;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Interaction logic for OptionsWindow.xaml
    /// </summary>
    internal partial class OptionsWindow : Window
    {
        public OptionsWindow()
        {
            InitializeComponent();
            ViewModel = new OptionsWindowVM();
        }

        #region Private: Properties

        public OptionsWindowVM ViewModel
        {
            get { return DataContext as OptionsWindowVM; }
            private set { DataContext = value; }
        }

        #endregion

        #region Private: Methods (event handlers)

        private void Save(object sender, RoutedEventArgs e)
        {
            // Saving comes first because setting DialogResult closes a window shown with
            // ShowDialog. If Save throws, the dialog stays open.
            ViewModel.Save();
            DialogResult = true;
        }

        #endregion
    }
}
