/*
 * Dialog that creates a unit in a given domain. Each change of the name text box re-runs
 * validation to enable the create button. The create handler validates again before calling
 * AddUnit, takes the display name from the second text box, and sets DialogResult to true, which
 * closes the modal window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    /// <summary>
    /// Interaction logic for NewUnitWindow.xaml
    /// </summary>
    internal partial class NewUnitWindow : Window
    {
        private readonly Domain _domain;
        public Unit NewUnit { get; private set; }

        public NewUnitWindow(Domain domain)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");
            _domain = domain;
            InitializeComponent();
        }

        /// <summary>
        /// Valid means the name passes DbRule.TestIdentifier, which signals rejection by throwing
        /// ArgumentException, and no unit of that name already exists in the domain.
        /// </summary>
        private bool AllFieldsAreValid()
        {
            try
            {
                DbRule.TestIdentifier(tbUnitName.Text);
            }
            catch (ArgumentException)
            {
                return false;
            }

            if (ErrorHandler.TryExecuteDbAction(() => _domain.GetUnit(tbUnitName.Text) != null, _domain))
                return false;

            return true;
        }
        
        private void CreateUnit(object sender, RoutedEventArgs e)
        {
            if (!_domain.CurrentUserCanChangeSecurity()) return;
            // Validation runs again here, not only on text change, so the unit is checked once
            // more at the moment it is created.
            if (!AllFieldsAreValid()) return;

            ErrorHandler.TryExecuteDbAction(() =>
                    {
                        NewUnit = _domain.AddUnit(tbUnitName.Text);
                        NewUnit.DisplayName = tbUnitDisplayName.Text;
                    }, _domain);

            DialogResult = true;
        }

        private void OnUnitNameChanged(object sender, TextChangedEventArgs e)
        {
            btCreateUnit.IsEnabled = AllFieldsAreValid();
        }
    }
}
