/*
 * Provides the "General" property page for roles, matched by RoleCategoryId. Initialize loads the
 * role's display name into the text box, and SaveChanges writes it back, both through ErrorHandler
 * against the role's domain. Reading and writing are both allowed only when the data context is a
 * Role and the current user may change security in its domain. That means the page never shows
 * read-only data: it is either loaded and enabled, or left untouched.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    /// <summary>
    /// Interaction logic for RoleGeneralPropertyPage.xaml
    /// </summary>
    partial class RoleGeneralPropertyPage : IPropertyWindowPage
    {
        /// <summary>
        /// A fixed category id that ObjectCategoryId reports for this page.
        /// </summary>
        public readonly Guid RoleCategoryId = new Guid("B65A075A-2DAC-4BB3-B58C-CEFBE0C2BE9C");

        private Role _role;

        public RoleGeneralPropertyPage()
        {
            InitializeComponent();
        }

        #region IPropertyWindowPage Members

        public Guid ObjectCategoryId
        {
            get { return RoleCategoryId; }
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

        /// <summary>
        /// Unlike the table security page, this height is fixed rather than measured.
        /// </summary>
        public double MinPageHeight
        {
            get { return 100d; }
        }

        /// <summary>
        /// A non-Role context, including null, yields false.
        /// </summary>
        public bool HasReadPermissions(object dataContext)
        {
            var role = dataContext as Role;
            if (role == null)
                return false;

            return role.Domain.CurrentUserCanChangeSecurity();
        }

        /// <summary>
        /// Uses the same test as HasReadPermissions, so read and write access always agree.
        /// </summary>
        public bool HasWritePermissions(object dataContext)
        {
            var role = dataContext as Role;
            if (role == null)
                return false;

            return role.Domain.CurrentUserCanChangeSecurity();
        }

        public void Initialize(object dataContext)
        {
            // When the user lacks permission, the method returns before _role is set, and
            // SaveChanges will later return early too.
            if (!HasReadPermissions(dataContext))
                return;

            _role = dataContext as Role;
            if (_role == null)
                return;

            ErrorHandler.TryExecuteDbAction(() =>
                                                {
                                                    this.tbDisplayName.Text = _role.DisplayName;
                                                }, _role.Domain);

            // Since reading passed the same test, this always enables the page.
            this.IsEnabled = HasWritePermissions(_role);
        }

        public void SaveChanges()
        {
            // If Initialize never stored a role, _role is null, HasWritePermissions(null) returns
            // false, and nothing is saved.
            if (!HasWritePermissions(_role))
                return;

            ErrorHandler.TryExecuteDbAction(() =>
                                                {
                                                    _role.DisplayName = this.tbDisplayName.Text;
                                                }, _role.Domain);
        }

        #endregion
    }
}
