using System;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal partial class DomainRecycleBinPropertyPage : IPropertyWindowPage
    {
        /// <summary>
        /// Identifies the domain category (the shell's DomainDatabaseExplorerNode.DomainCategoryId);
        /// the property window matches pages to objects by this value.
        /// </summary>
        public readonly Guid DomainCategoryId = new Guid("9E3B0F4C-6B1D-4C52-A0E7-2D5F8C1A7B34");

        private Domain _domain;

        public DomainRecycleBinPropertyPage()
        {
            InitializeComponent();
        }

        public Guid ObjectCategoryId
        {
            get { return DomainCategoryId; }
        }

        public string PageHeader
        {
            get { return "Recycle Bin"; }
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

        public double MinPageHeight
        {
            get { return 80; }
        }

        /// <summary>
        /// Any connected user may see whether the recycle bin is on.
        /// </summary>
        public bool HasReadPermissions(object dataContext)
        {
            return dataContext is Domain;
        }

        /// <summary>
        /// Changing it takes the "change schema" right.
        /// </summary>
        public bool HasWritePermissions(object dataContext)
        {
            Domain domain = dataContext as Domain;
            return domain != null && domain.CurrentUserCanChangeSchema();
        }

        public void Initialize(object dataContext)
        {
            _domain = dataContext as Domain;
            if (_domain == null)
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    cbHasRecycleBin.IsChecked = _domain.HasRecycleBin;
                },
                _domain);

            IsEnabled = HasWritePermissions(_domain);
        }

        /// <summary>
        /// HasWritePermissions returns false while _domain is null, so saving before Initialize
        /// writes nothing.
        /// </summary>
        public void SaveChanges()
        {
            if (!HasWritePermissions(_domain))
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    _domain.HasRecycleBin = cbHasRecycleBin.IsChecked == true;
                },
                _domain);
        }
    }
}
