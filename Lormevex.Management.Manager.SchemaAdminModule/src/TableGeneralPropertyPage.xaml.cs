using System;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal partial class TableGeneralPropertyPage : IPropertyWindowPage
    {
        /// <summary>
        /// Identifies the table category; the property window matches pages to objects by this
        /// value.
        /// </summary>
        public readonly Guid TableCategoryId = new Guid("708697DA-834E-4DF1-A81E-BB10C452D7A3");

        private Table _table;

        public TableGeneralPropertyPage()
        {
            InitializeComponent();
        }

        public Guid ObjectCategoryId
        {
            get { return TableCategoryId; }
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

        /// <summary>
        /// Anyone who sees the table may read its display name and description.
        /// </summary>
        public bool HasReadPermissions(object dataContext)
        {
            return dataContext is Table;
        }

        /// <summary>
        /// Changing it takes the "change schema" right.
        /// </summary>
        public bool HasWritePermissions(object dataContext)
        {
            Table table = dataContext as Table;
            return table != null && table.Domain.CurrentUserCanChangeSchema();
        }

        public void Initialize(object dataContext)
        {
            _table = dataContext as Table;
            if (_table == null)
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    tbDisplayName.Text = _table.DisplayName;
                    tbDescription.Text = _table.Description;
                },
                _table.Domain);

            IsEnabled = HasWritePermissions(_table);
        }

        /// <summary>
        /// HasWritePermissions returns false while _table is null, so saving before Initialize
        /// writes nothing.
        /// </summary>
        public void SaveChanges()
        {
            if (!HasWritePermissions(_table))
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    _table.DisplayName = tbDisplayName.Text;
                    _table.Description = tbDescription.Text;
                },
                _table.Domain);
        }
    }
}
