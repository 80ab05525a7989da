using System;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal partial class TableColumnGeneralPropertyPage : IPropertyWindowPage
    {
        /// <summary>
        /// Identifies the table column category; the property window matches pages to objects by this
        /// value.
        /// </summary>
        public readonly Guid TableColumnCategoryId = new Guid("41d5797b-9daa-4e24-8ad6-1d095d9520fd");

        private Column _column;

        public TableColumnGeneralPropertyPage()
        {
            InitializeComponent();
        }

        public Guid ObjectCategoryId
        {
            get { return TableColumnCategoryId; }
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
        /// Anyone who sees the column may read its display name and description.
        /// </summary>
        public bool HasReadPermissions(object dataContext)
        {
            return dataContext is Column;
        }

        /// <summary>
        /// Changing it takes the "change schema" right.
        /// </summary>
        public bool HasWritePermissions(object dataContext)
        {
            Column column = dataContext as Column;
            return column != null && column.Domain.CurrentUserCanChangeSchema();
        }

        public void Initialize(object dataContext)
        {
            _column = dataContext as Column;
            if (_column == null)
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    tbDisplayName.Text = _column.DisplayName;
                    tbDescription.Text = _column.Description;
                },
                _column.Domain);

            IsEnabled = HasWritePermissions(_column);
        }

        /// <summary>
        /// HasWritePermissions returns false while _column is null, so saving before Initialize
        /// writes nothing.
        /// </summary>
        public void SaveChanges()
        {
            if (!HasWritePermissions(_column))
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    _column.DisplayName = tbDisplayName.Text;
                    _column.Description = tbDescription.Text;
                },
                _column.Domain);
        }
    }
}
