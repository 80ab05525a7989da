/*
 * Works like the role dialog, but for a unit: it lists domain users outside the unit, sorted by
 * name, and adds the chosen one. The combo box holds only names. SelectedUser turns the current
 * name back into a User through the domain each time it is read. The add handler relies on it,
 * along with a rights check and a second membership test, before it sets a true dialog result.
 */
namespace Lormevex.Management.Manager.SecurityAdminModule {
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Lormevex.Core;
    using Lormevex.Management.Manager.Common;


    /// <summary>Interaktionslogik für AddUserInUnitWindow.xaml</summary>
    internal partial class AddUserInUnitWindow : Window {
        /// <summary>
        /// The unit whose members are edited. It is set once in the constructor and supplies the
        /// domain for every lookup.
        /// </summary>
        private readonly Unit _unit;


        public AddUserInUnitWindow(Unit unit) {
            if (unit == null)
                throw new ArgumentNullException("unit");

            _unit = unit;
            this.InitializeComponent();
            this.PopulateUserList();
        }

        private void PopulateUserList() {
            this.cbUserList.Items.Clear();

            var users = ErrorHandler.TryExecuteDbAction(() => _unit.Domain.Users.ToList(), _unit.Domain);
            if(users == null)
                return;
            foreach(var user in users.OrderBy(u => u.Name))
                if(!ErrorHandler.TryExecuteDbAction(() => _unit.ContainsUser(user), _unit.Domain))
                    this.cbUserList.Items.Add(user.Name);

            // When every user already belongs to the unit, nothing is selected and SelectedUser
            // returns null.
            if(this.cbUserList.Items.Count > 0)
                this.cbUserList.SelectedIndex = 0;
        }

        /// <summary>
        /// Each read makes a new database lookup, so the selection handler and AddUser query
        /// separately.
        /// </summary>
        private User SelectedUser {
            get {
                if(this.cbUserList.SelectedIndex < 0 ||
                   this.cbUserList.SelectedIndex >= this.cbUserList.Items.Count)
                    return null;
                return ErrorHandler.TryExecuteDbAction(() => _unit.Domain.GetUser((string)this.cbUserList.SelectedItem),
                                                       _unit.Domain);
            }
        }

        private void SelectedUserChanged(object sender, SelectionChangedEventArgs e) {
            // The add button is enabled only while the selection resolves to a real user.
            this.btAddUser.IsEnabled = this.SelectedUser != null;
        }

        private void AddUser(object sender, RoutedEventArgs e) {
            var user = this.SelectedUser;
            if(user == null)
                return;

            if(!_unit.Domain.CurrentUserCanChangeSecurity())
                return;
            ErrorHandler.TryExecuteDbAction(() => {
                // Checks membership again inside the same database action, because the list may be
                // stale. A user who is already a member causes no change, but the dialog still
                // closes.
                if(_unit.ContainsUser(user))
                    return;

                _unit.AddUser(user);
            }, _unit.Domain);

            this.DialogResult = true;
        }
    }
}
