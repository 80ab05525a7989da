/*
 * Lets the operator pick a domain user who is not yet in a given role and add them to it. On
 * construction a combo box is filled with the names of users outside the role, sorted by name, and
 * the first is selected. The chosen name is looked up again through the domain whenever it is
 * read. Adding checks the current user's security rights, skips existing members and closes the
 * dialog with a true result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule {
    /// <summary>
    /// Interaktionslogik für AddUserInRoleWindow.xaml
    /// </summary>
    internal partial class AddUserInRoleWindow : Window {
        private readonly Role _role;


        public AddUserInRoleWindow(Role role) {
            if(role == null)
                throw new ArgumentNullException("role");

            _role = role;
            this.InitializeComponent();
            this.PopulateUserList();
        }

        private User SelectedUser {
            get {
                // Covers both no selection (-1) and an empty list, so GetUser only ever receives a
                // listed name.
                if(this.cbUserList.SelectedIndex < 0 ||
                    this.cbUserList.SelectedIndex >= this.cbUserList.Items.Count)
                    return null;
                return ErrorHandler.TryExecuteDbAction(() => _role.Domain.GetUser((string)this.cbUserList.SelectedItem),
                                                       _role.Domain);
            }
        }

        private void PopulateUserList() {
            this.cbUserList.Items.Clear();
            var users = ErrorHandler.TryExecuteDbAction(() => _role.Domain.Users.ToList(), _role.Domain);
            if(users == null)
                return;
            // Each membership test is its own database action, so building the list costs one call
            // per domain user.
            foreach(var user in users.OrderBy(u => u.Name))
                if(!ErrorHandler.TryExecuteDbAction(() => _role.ContainsUser(user), _role.Domain))
                    this.cbUserList.Items.Add(user.Name);

            if(this.cbUserList.Items.Count > 0)
                this.cbUserList.SelectedIndex = 0;
        }

        private void AddUser(object sender, RoutedEventArgs e) {
            var user = this.SelectedUser;
            if(user == null)
                return;


            // Without rights the handler returns early and the dialog stays open.
            if(!_role.Domain.CurrentUserCanChangeSecurity())
                return;
            ErrorHandler.TryExecuteDbAction(() => {
                // The list was built when the dialog opened, so membership is checked again here.
                // An existing member is not added twice, yet the dialog still closes with true.
                if(_role.ContainsUser(user))
                    return;

                _role.AddUser(user);
            }, _role.Domain);

            this.DialogResult = true;
        }

        private void SelectedUserChanged(object sender, SelectionChangedEventArgs e) {
            this.btAddUser.IsEnabled = this.SelectedUser != null;
        }
    }
}
