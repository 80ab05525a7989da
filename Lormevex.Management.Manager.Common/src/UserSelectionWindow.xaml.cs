using Lormevex.Core;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Lormevex.Management.Manager.Common
{
    /// <summary>
    /// Interaction logic for UserSelectionWindow.xaml
    /// </summary>
    public partial class UserSelectionWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserSelectionWindow" /> class.
        /// </summary>
        /// <param name="domain">The domain to query for users.</param>
        /// <param name="userSelector">A predicate used to select users.  If null, all users are selected.</param>
        public UserSelectionWindow(Domain domain, System.Predicate<User> userSelector = null)
        {
            // Checked before InitializeComponent so no window content is built for a missing
            // domain.
            if (domain == null) throw new System.ArgumentNullException("domain");

            InitializeComponent();
            // The view model becomes the DataContext, which the XAML list binds to through
            // InitialUserList.
            ViewModel = new UserSelectionWindowVM(domain, userSelector);
        }

        /// <summary>
        /// The underlying <see cref="UserSelectionWindowVM" />.
        /// </summary>
        private UserSelectionWindowVM ViewModel
        {
            get { return DataContext as UserSelectionWindowVM; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Gets the users selected by the user.
        /// </summary>
        public IEnumerable<User> SelectedUsers
        {
            get
            {
                // Deferred query: each enumeration reads the current IsSelected state of every
                // entry, so read it after the dialog closes.
                return ViewModel.InitialUserList.Where(u => u.IsSelected).Select(u => u.User);
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
