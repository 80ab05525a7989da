/*
 * Dialog that creates a user in a domain. Every change to the name, the password or the
 * preserve-password box reruns AllFieldsAreValid to enable or disable the create button.
 * CreateUser repeats that check and adds a change-security permission check before adding the user
 * and closing with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal partial class NewUserWindow
    {
        /// <summary>
        /// Domain used for the name lookup and for adding the user; never null.
        /// </summary>
        private readonly Domain _domain;

        public NewUserWindow(Domain domain)
        {
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }

            _domain = domain;
            InitializeComponent();
        }

        /// <summary>
        /// Stops at the first failing rule: a name DbRule.TestIdentifier rejects, an empty or
        /// unconfirmed password when the password is not preserved, or a name already in use. The
        /// database lookup comes last, so it runs only for names and passwords that already pass.
        /// </summary>
        private bool AllFieldsAreValid()
        {
            //Check valid userName 
            try
            {
                DbRule.TestIdentifier(tbUserName.Text);
            }
            catch (ArgumentException)
            {
                return false;
            }

            //Check valid password
            if (cbPreserveUserPassword.IsChecked == false)
            {
                if (tbUserPassword.Password == String.Empty)
                {
                    return false;
                }

                if (tbUserPassword.Password != tbUserConfirmedPassword.Password)
                {
                    return false;
                }

            }

            //Check if user name does exist
            if (ErrorHandler.TryExecuteDbAction(
                () => _domain.GetPrincipal(tbUserName.Text),
                _domain) != null)
            {
                // A non-null principal from GetPrincipal means the name is already taken.
                return false;
            }

            return true;
        }

        private void CreateUser(object sender, RoutedEventArgs e)
        {
            if (!AllFieldsAreValid())
            {
                return;
            }

            if (!_domain.CurrentUserCanChangeSecurity())
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    // A preserved password adds the user with a null password. Each flag is true
                    // only when its box is checked, so an unset (null) box counts as false.
                    User user = cbPreserveUserPassword.IsChecked == true
                                    ? _domain.AddUser(tbUserName.Text, null)
                                    : _domain.AddUser(tbUserName.Text, tbUserPassword.Password);
                    user.CanLogon = cbUserCanLogin.IsChecked == true;
                    user.CanChangeSchema = cbUserCanChangeSchema.IsChecked == true;
                    user.CanChangeSecurity = cbUserCanChangeSecurity.IsChecked == true;
                    user.DisplayName = tbUserDisplayName.Text;
                },
                _domain);
            DialogResult = true;
        }

        private void OnUserNameChanged(object sender, TextChangedEventArgs e)
        {
            btCreateUser.IsEnabled = AllFieldsAreValid();
        }

        private void OnPreserveUserPasswordChanged(object sender, RoutedEventArgs e)
        {
            btCreateUser.IsEnabled = AllFieldsAreValid();
        }

        private void OnUserPasswordChanged(object sender, System.Windows.Input.KeyEventArgs e)
        {
            btCreateUser.IsEnabled = AllFieldsAreValid();
        }
    }
}
