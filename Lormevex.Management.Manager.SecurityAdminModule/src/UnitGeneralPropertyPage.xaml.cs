/*
 * Property page that shows and edits a Unit's display name. Initialize loads the name when the
 * current user may read the unit and disables the page when they may not write it. SaveChanges
 * writes the text box back under the same write check. Both checks reduce to whether the unit's
 * domain lets the current user change security.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal partial class UnitGeneralPropertyPage : IPropertyWindowPage
    {
        /// <summary>
        /// Fixed id that ObjectCategoryId reports for this page.
        /// </summary>
        public readonly Guid UnitCategoryId = new Guid("0bc49f1b-0c07-4a5e-8b90-394e0c6cc039");

        private Unit _unit;

        public UnitGeneralPropertyPage()
        {
            InitializeComponent();
        }

        public Guid ObjectCategoryId
        {
            get { return UnitCategoryId; }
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
            get { return 100; }
        }

        /// <summary>
        /// Returns false for null or for any object that is not a Unit. Otherwise it applies the
        /// same rule as HasWritePermissions, so a user who may read a unit may also write it.
        /// </summary>
        public bool HasReadPermissions(object dataContext)
        {
            //Set context
            Unit unit = dataContext as Unit;
            if (unit == null)
            {
                return false;
            }

            //anyone with "change security" permission has read access
            return unit.Domain.CurrentUserCanChangeSecurity();
        }

        public bool HasWritePermissions(object dataContext)
        {
            //Set context
            Unit unit = dataContext as Unit;
            if (unit == null)
            {
                return false;
            }

            //change only with "change security permission"
            return unit.Domain.CurrentUserCanChangeSecurity();
        }

        public void Initialize(object dataContext)
        {
            if (!HasReadPermissions(dataContext))
            {
                return;
            }

            //Set context
            _unit = dataContext as Unit;
            if (_unit == null)
            {
                return;
            }

            //Init unit display name
            ErrorHandler.TryExecuteDbAction(
                () => { tbDisplayName.Text = _unit.DisplayName; },
                _unit.Domain);

            // Disabling the page also disables every control on it, leaving the loaded name
            // read-only for users without write rights.
            IsEnabled = HasWritePermissions(_unit);
        }

        /// <summary>
        /// _unit stays null if Initialize was never called or returned early. HasWritePermissions
        /// then returns false, so nothing is saved.
        /// </summary>
        public void SaveChanges()
        {
            if (!HasWritePermissions(_unit))
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(
                () => { _unit.DisplayName = tbDisplayName.Text; },
                _unit.Domain);
        }
    }
}
