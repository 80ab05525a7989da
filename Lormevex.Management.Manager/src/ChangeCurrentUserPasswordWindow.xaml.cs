/*
 * Dialog that changes the domain's current user password: the change button is enabled only while
 * both password boxes hold text, and clicking it calls ChangePassword with the old and new values.
 * On success it sets DialogResult to true so the caller can read NewUserPassword; a database error
 * shows a message instead.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System.Data.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a window for changing the current database user password.
    /// </summary>
    internal partial class ChangeCurrentUserPasswordWindow : Window
    {
        private readonly Domain _domain;

        public ChangeCurrentUserPasswordWindow(Domain domain)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");

            // initializing the window visuals
            InitializeComponent();

            _domain = domain;
        }

        private void UserPasswordChanged(object sender, KeyEventArgs e)
        {
            // Re-evaluated on key events, so pasting text by mouse alone does not update the
            // button.
            btChangeUserPassword.IsEnabled = (tbOldUserPassword.Password.Length > 0)
                && (tbNewUserPassword.Password.Length > 0);
        }

        private void ChangeUserPassword(object sender, RoutedEventArgs e)
        {
            try
            {
                _domain.CurrentUser.ChangePassword(tbOldUserPassword.Password, tbNewUserPassword.Password);
            }
            catch (DbException)
            {
                // Only DbException is caught here; any other exception propagates to the caller.
                MessageBox.Show("Cannot change the current user password. Probably the old password specified was incorrect.",
                    "Error changing the user password!", MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            // Setting DialogResult closes the dialog; the failure path returns earlier, so the
            // window stays open for another try.
            DialogResult = true;
        }

        /// <summary>
        /// Gets the new user password.
        /// </summary>
        public String NewUserPassword
        {
            get { return tbNewUserPassword.Password; }
        }
    }
}
