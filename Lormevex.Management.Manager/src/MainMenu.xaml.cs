/*
 * Code-behind for the main menu control: after loading the XAML, it sets a new MainMenuVM as
 * DataContext, and the menu bindings draw from that.
 */
using System.Windows.Controls;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    internal partial class MainMenu : UserControl
    {
        public MainMenu()
        {
            InitializeComponent();
            ViewModel = new MainMenuVM();
        }

        #region Private: Properties

        /// <summary>
        /// The as cast returns null if DataContext is later replaced with an object of another
        /// type.
        /// </summary>
        public MainMenuVM ViewModel
        {
            get { return DataContext as MainMenuVM; }
            private set { DataContext = value; }
        }

        #endregion
    }
}
