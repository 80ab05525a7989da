/*
 * Code-behind for the about dialog: after loading the XAML, the constructor sets a new
 * AboutWindowVM as DataContext for the bindings to read.
 */
using System.Windows;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    internal partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            ViewModel = new AboutWindowVM();
        }

        #region Private: Properties

        /// <summary>
        /// The getter reads back whatever DataContext holds; the as cast gives null if another
        /// object has replaced it.
        /// </summary>
        public AboutWindowVM ViewModel
        {
            get { return DataContext as AboutWindowVM; }
            private set { DataContext = value; }
        }

        #endregion
    }
}
