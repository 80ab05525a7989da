/*
 * Dialog that sets a new password for one user: the set button is enabled only while the password
 * box is non-empty, and clicking it calls ChangePassword through the error handler, then closes
 * with a true result.
 */
using System;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal partial class SetUserPasswordWindow
    {
        private readonly User _user;

        public SetUserPasswordWindow(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            _user = user;

            InitializeComponent();
        }

        private void UserPasswordChanged(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Re-evaluated on each key event, so an empty password box keeps the set button
            // disabled.
            btSetUserPassword.IsEnabled = (tbUserPassword.Password.Length > 0);
        }

        private void SetUserPassword(object sender, RoutedEventArgs e)
        {
			ErrorHandler.TryExecuteDbAction(() => _user.ChangePassword(tbUserPassword.Password), _user.Domain);

            DialogResult = true;
        }
    }
}
