/*
 * Provides the read-only General tab of the domain property category. The Properties action picks
 * it for nodes whose category is DomainCategoryId, and the page accepts the object only when it is
 * a Domain. Initialize fills four text boxes from that domain. SaveChanges is empty, which matches
 * HasWritePermissions returning false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// The read-only general page of a connected domain.
    /// </summary>
    internal partial class DomainGeneralPropertiesPage : UserControl, IPropertyWindowPage
    {
        public DomainGeneralPropertiesPage()
        {
            InitializeComponent();
        }

        public Guid ObjectCategoryId
        {
            get { return DomainDatabaseExplorerNode.DomainCategoryId; }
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
            get { return 120; }
        }

        public bool HasReadPermissions(object dataContext)
        {
            return (dataContext is Domain);
        }

        public bool HasWritePermissions(object dataContext)
        {
            return false;
        }

        public void Initialize(object dataContext)
        {
            var domain = dataContext as Domain;
            // If the context is not a Domain, the boxes keep whatever they already show.
            if (domain == null)
                return;

            tbDbProviderName.Text = domain.DbProviderName;
            tbDbSchemaName.Text = domain.DbSchemaName;
            // The database name and the current user are read through TryExecuteDbAction with the
            // domain, so a failed database read is handled there. The provider and schema names
            // are read directly.
            ErrorHandler.TryExecuteDbAction(() =>
            {
                tbDbName.Text = domain.DbName;
                tbCurrentUserName.Text = domain.CurrentUser.Name;
            }, domain);
        }

        public void SaveChanges()
        {
        }
    }
}
