/*
 * Hosts the permissions designer view. The constructor rejects a null domain or principal, loads
 * the XAML, and sets a PrincipalPermissionDesignerVM as DataContext so the view's bindings resolve
 * against it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    /// <summary>
    /// Interaction logic for PrincipalPermissionsDesignerUI.xaml
    /// </summary>
    partial class PrincipalPermissionsDesignerUI : UserControl
    {
        public PrincipalPermissionsDesignerUI(Domain domain, IPrincipal principal)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");
            if (principal == null)
                throw new ArgumentNullException("principal");

            InitializeComponent();

            ViewModel = new PrincipalPermissionDesignerVM(domain, principal);
        }

        public PrincipalPermissionDesignerVM ViewModel
        {
            // Returns null if the DataContext was later replaced by something other than the view
            // model.
            get { return this.DataContext as PrincipalPermissionDesignerVM; }
            private set { this.DataContext = value; }
        }
    }
}
