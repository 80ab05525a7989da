/*
 * Property page for a User's display name and its logon, schema-change and security-change flags.
 * Initialize fills the text box and three check boxes when the current user may read the user, and
 * disables the page when they lack write rights. It also locks the flag boxes when the edited user
 * is the current one. SaveChanges copies the controls back under the same write check, which, like
 * the read check, depends only on the domain's change-security permission for the current user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal partial class UserGeneralPropertyPage : IPropertyWindowPage
    {
        /// <summary>
        /// Fixed id that ObjectCategoryId reports for this page.
        /// </summary>
        public readonly Guid UserCategoryId = new Guid("c5d03843-cffd-47ca-a2d8-3949122ac2e3");

        private User _user;

        public UserGeneralPropertyPage()
        {
            InitializeComponent();
        }

        public Guid ObjectCategoryId
        {
            get { return UserCategoryId; }
        }

        public string PageHeader
        {
            get { return "General"; }
        }

        public double OrderIndex
        {
            get { return 1; }
        }

        public FrameworkElement UI
        {
            get { return this; }
        }

        public double MinPagePageWidth
        {
            get { return 300; }
        }

        public double MinPageHeight
        {
            get { return 150; }
        }

        /// <summary>
        /// A null or non-User context yields false before any Domain access, so Initialize returns
        /// early instead of dereferencing a null user.
        /// </summary>
        public bool HasReadPermissions(object dataContext)
        {
            //Set context
            User user = dataContext as User;
            if (user == null)
            {
                return false;
            }

            //anyone with "change security" permission has read access
            return user.Domain.CurrentUserCanChangeSecurity();
        }

        public bool HasWritePermissions(object dataContext)
        {
            //Set context
            User user = dataContext as User;
            if (user == null)
            {
                return false;
            }

            //change only with "change security permission"
            return user.Domain.CurrentUserCanChangeSecurity();
        }

        public void Initialize(object dataContext)
        {
            if (!HasReadPermissions(dataContext))
            {
                return;
            }

            //Set context
            _user = dataContext as User;
            if (_user == null)
            {
                return;
            }

            //Init user display name
            ErrorHandler.TryExecuteDbAction(
                () =>
                    {
                        tbDisplayName.Text = _user.DisplayName;
                        cbUserCanLogin.IsChecked = _user.CanLogon;
                        cbUserCanChangeSchema.IsChecked = _user.CanChangeSchema;
                        cbUserCanChangeSecurity.IsChecked = _user.CanChangeSecurity;

                    },
                _user.Domain);

            IsEnabled = HasWritePermissions(_user);

            //Users shouldn't have any permision to lock themselves
            if (_user.Name == _user.Domain.CurrentUser.Name)
            {
                cbUserCanLogin.IsEnabled = false;
                cbUserCanChangeSchema.IsEnabled = false;
                cbUserCanChangeSecurity.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns without saving when _user is null, that is, when Initialize was not called or
        /// stopped early.
        /// </summary>
        public void SaveChanges()
        {
            if (!HasWritePermissions(_user))
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(
                () =>
                    {
                        _user.DisplayName = tbDisplayName.Text;
                        // IsChecked == true maps an unset (null) check box to false.
                        _user.CanLogon = cbUserCanLogin.IsChecked == true;
                        _user.CanChangeSchema = cbUserCanChangeSchema.IsChecked == true;
                        _user.CanChangeSecurity = cbUserCanChangeSecurity.IsChecked == true;
                    },
                _user.Domain);
        }
    }
}
