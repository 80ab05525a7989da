/*
 * Dialog that creates a role in a given domain. Each change to the name box re-checks the fields
 * to enable the create button. The click handler checks again, adds the role with the typed name
 * and display name, and sets a true dialog result so the caller can read NewRole.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal partial class NewRoleWindow
    {
        private readonly Domain _domain;

        public NewRoleWindow(Domain domain)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");

            _domain = domain;

            InitializeComponent();
        }

        public Role NewRole { get; private set; }

        /// <summary>
        /// A name passes only if DbRule.TestIdentifier accepts it without throwing
        /// ArgumentException and the domain's principal lookup for that name returns null, so this
        /// runs a database lookup on every keystroke.
        /// </summary>
        private bool AllFieldsAreValid()
        {
            try
            {
                DbRule.TestIdentifier(tbRoleName.Text);
            }
            catch (ArgumentException)
            {
                return false;
            }

            if (ErrorHandler.TryExecuteDbAction(() => _domain.GetPrincipal(tbRoleName.Text), _domain) != null)
            {
                return false;
            }

            return true;
        }

        private void OnRoleNameChanged(object sender, TextChangedEventArgs e)
        {
            btCreateRole.IsEnabled = AllFieldsAreValid();
        }

        private void CreateRole(object sender, RoutedEventArgs e)
        {
            // Permission and field checks run again at click time; if either fails, the handler
            // returns without setting a result and the dialog stays open.
            if (!_domain.CurrentUserCanChangeSecurity()) return;
            if (!AllFieldsAreValid()) return;

            // AddRole and the display-name assignment run inside one error-handled action, and the
            // display name is set on the role AddRole returned.
            ErrorHandler.TryExecuteDbAction(() =>
                                                {
                                                    NewRole = _domain.AddRole(tbRoleName.Text);
                                                    NewRole.DisplayName = tbRoleDisplayName.Text;
                                                },
                                            _domain);

            DialogResult = true;
        }
    }
}
