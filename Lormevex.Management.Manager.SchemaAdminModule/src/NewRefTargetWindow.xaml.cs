/*
 * Dialog that lists in a combo box every table of the ref column's domain that is not yet one of
 * its targets, sorted by name. On Create it adds the chosen table as a new target, using the check
 * box for the cascade-delete flag. The new target is exposed as NewRefTarget and the dialog closes
 * with a true result.
 */
using Lormevex.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal partial class NewRefTargetWindow : Window
    {
        readonly RefColumn _refColumn;
        /// <summary>
        /// Kept parallel to the combo box items, so the combo's SelectedIndex picks the matching
        /// Table here.
        /// </summary>
        readonly List<Table> _refTableList = new List<Table>();

        public NewRefTargetWindow(RefColumn refColumn)
        {
            if (refColumn == null) { throw new ArgumentNullException("refColumn"); }

            InitializeComponent();

            _refColumn = refColumn;
            PopulateRefTables();
        }

        private void PopulateRefTables()
        {
            cbRefTable.Items.Clear();
            _refTableList.Clear();

            var tables = ErrorHandler.TryExecuteDbAction(() => _refColumn.Domain.Tables.ToList(), _refColumn.Domain);
            if (tables == null) { return; }

            //Fylla på Combon med names för alla Tables som inte redan är targets.
            foreach (Table table in tables.Where(t => _refColumn.Targets.Any(target => ErrorHandler.TryExecuteDbAction(() => target.RefTable.Id, target.Domain) == t.Id) == false).OrderBy(t => t.Name))
            {
                // Both lists are filled in the same loop so their positions stay aligned.
                _refTableList.Add(table);
                cbRefTable.Items.Add(table.Name);
            }

            //Om vi har tables att lägga till, sätt indexet till den första eller disabla knappen.
            if (_refTableList.Count > 0) { cbRefTable.SelectedIndex = 0; }
            else { btCreate.IsEnabled = false; }
        }

        /// <summary>
        /// Det RefTarget som skapats i dialogen
        /// </summary>
        public RefTarget NewRefTarget { get; private set; }

        private void CreateRefTarget(object sender, RoutedEventArgs e)
        {
            if (_refColumn.Domain.CurrentUserCanChangeSchema() == false) { return; }

            // Guards against no selection (-1) before indexing the parallel list.
            if (cbRefTable.SelectedIndex < 0 || cbRefTable.SelectedIndex >= _refTableList.Count) { return; }
            ErrorHandler.TryExecuteDbAction(() =>
                {
                    NewRefTarget = _refColumn.AddTarget(_refTableList[cbRefTable.SelectedIndex]);
                    // IsChecked is nullable, so an indeterminate check box counts as false.
                    NewRefTarget.HasCascadeDelete = cbHasCascadeDelete.IsChecked == true;
                }
                , _refColumn.Domain);

            DialogResult = true;
        }
    }
}
