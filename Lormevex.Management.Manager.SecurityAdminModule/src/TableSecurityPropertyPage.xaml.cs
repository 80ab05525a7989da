/*
 * Provides the "Security" property page for tables, matched by TableCategoryId. It shows and edits
 * the table's HasUnitLevelSecurity flag through a check box. Initialize loads the flag and
 * SaveChanges writes it back, both through ErrorHandler against the table's domain. Access
 * requires the data context to be a Table and the current user to be able to change security in
 * its domain. The page's minimum height is measured from its own layout rather than fixed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    /// <summary>
    /// Interaction logic for TableSecurityPropertyPage.xaml
    /// </summary>
    partial class TableSecurityPropertyPage : IPropertyWindowPage
    {
        /// <summary>
        /// A fixed category id that ObjectCategoryId reports for this page.
        /// </summary>
        public readonly Guid TableCategoryId = new Guid("708697DA-834E-4DF1-A81E-BB10C452D7A3");
        private Table _table;

        public TableSecurityPropertyPage()
        {
            InitializeComponent();
        }

        #region IPropertyWindowPage Members

        public Guid ObjectCategoryId
        {
            get { return TableCategoryId; }
        }

        public string PageHeader
        {
            get { return "Security"; }
        }

        public double OrderIndex
        {
            get { return 2; }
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
        /// The control is measured at its minimum width with 400 of height available, and 30 is
        /// added to the measured height. For example, a desired height of 220 gives 250. Each read
        /// of this property runs a fresh Measure pass.
        /// </summary>
        public double MinPageHeight
        {
            get
            {
                var size = new Size(MinPagePageWidth, 400);
                Measure(size);
                return (DesiredSize.Height + 30);
            }
        }

        /// <summary>
        /// A non-Table context, including null, yields false.
        /// </summary>
        public bool HasReadPermissions(object dataContext)
        {
            var table = dataContext as Table;
            if (table == null)
                return false;

            return table.Domain.CurrentUserCanChangeSecurity();
        }

        public bool HasWritePermissions(object dataContext)
        {
            var table = dataContext as Table;
            if (table == null)
                return false;

            return table.Domain.CurrentUserCanChangeSecurity();
        }

        public void Initialize(object dataContext)
        {
            // When the user lacks permission, the method returns before _table is set, so
            // SaveChanges later finds a null table and returns.
            if (!HasReadPermissions(dataContext))
                return;

            _table = dataContext as Table;
            if (_table == null)
                return;

            ErrorHandler.TryExecuteDbAction(() =>
                                                {
                                                    this.cbHasUnitLevelSecurity.IsChecked =
                                                        _table.HasUnitLevelSecurity;
                                                }, _table.Domain);

            // Reading passed the same test, so this always enables the page.
            this.IsEnabled = HasWritePermissions(_table);
        }

        public void SaveChanges()
        {
            if (!HasWritePermissions(_table))
                return;

            ErrorHandler.TryExecuteDbAction(() =>
                                                {
                                                    // IsChecked is a nullable bool; comparing with true
                                                    // turns an unchecked or indeterminate box into
                                                    // false.
                                                    _table.HasUnitLevelSecurity =
                                                        this.cbHasUnitLevelSecurity.IsChecked == true;
                                                }, _table.Domain);
        }

        #endregion
    }
}
