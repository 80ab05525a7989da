/*
 * Modal dialog that adds one column to a given table. The constructor fills the type list from the
 * ColumnType enum, sorted by display name, with String preselected. Every edit of the name
 * re-validates it, and the create button is enabled only for a legal, unused identifier with a
 * type chosen. Create adds the column through the error handler, applies the nullability choice
 * and default sizes, exposes the column through NewColumn and closes with a positive result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// Interaction logic for NewColumnWindow.xaml
	/// </summary>
	internal partial class NewColumnWindow : Window
	{
		public const int DefaultStringColumnMaxLength = 80;
		public const int DefaultDecimalColumnPrecision = 10;
		public const int DefaultDecimalColumnScale = 2;

		private readonly Table _table;

		public NewColumnWindow(Table table)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			InitializeComponent();

			_table = table;

			var columnTypes = new List<ColumnTypeVM>();
			foreach (var ct in Enum.GetValues(typeof (ColumnType)))
			{
				columnTypes.Add(new ColumnTypeVM((ColumnType) ct));
			}

			// Types without a name (TimeSpan, which Table.AddColumn does not support) are left out.
			columnTypes.RemoveAll(c => c.Name.Length == 0);

			columnTypes = columnTypes.OrderBy(c => c.Name).ToList();

			columnTypes.ForEach(c => cbColumnType.Items.Add(c));

			// If String is absent from the list, Find returns null, IndexOf gives -1 and nothing
			// is preselected.
			cbColumnType.SelectedIndex = columnTypes.IndexOf(columnTypes.Find(c => c.ColumnType == ColumnType.String));

			tbColumnName.Focus();
		}

		public Column NewColumn { get; private set; }

		private void CreateColumn(object sender, RoutedEventArgs e)
		{
			if (_table == null || !_table.Domain.CurrentUserCanChangeSchema())
			{
				DialogResult = false;
				return;
			}

            // With no type selected, the handler returns without setting DialogResult, so the
            // window stays open.
            if (cbColumnType.SelectedItem == null)
                return;

			ErrorHandler.TryExecuteDbAction(
				delegate
					{
					    NewColumn = _table.AddColumn(tbColumnName.Text, (cbColumnType.SelectedItem as ColumnTypeVM).ColumnType);
                        NewColumn.DisplayName = tbColumnDisplayName.Text;
					    // A checked Allow Nulls box gives IsNotNull false; an unchecked or
					    // indeterminate box gives true.
					    NewColumn.IsNotNull = !(cbAllowNulls.IsChecked ?? false);

					    if (NewColumn.ColumnType == ColumnType.String)
                        {
                            (NewColumn as StringColumn).MaxLength = DefaultStringColumnMaxLength;
                        }
					    if (NewColumn.ColumnType == ColumnType.Decimal)
					    {
                            (NewColumn as DecimalColumn).Precision = DefaultDecimalColumnPrecision;
					        (NewColumn as DecimalColumn).Scale = DefaultDecimalColumnScale;
					    }
					}
				, _table.Domain);

			DialogResult = true;
		}

		private void ColumnNameChanged(object sender, TextChangedEventArgs e)
		{
			string newColumnName = tbColumnName.Text;

			try
			{
				// TestIdentifier signals an invalid name by throwing ArgumentException, which the
				// catch turns into a disabled button.
				DbRule.TestIdentifier(newColumnName);

				btCreateColumn.IsEnabled = true;
			}
			catch (ArgumentException)
			{
				btCreateColumn.IsEnabled = false;
			}

			if (btCreateColumn.IsEnabled)
			{
				btCreateColumn.IsEnabled = cbColumnType.SelectedItem != null;
			}

			// The duplicate-name lookup runs only after the earlier checks pass. The button stays
			// enabled only when the handled lookup yields true, meaning no column with that name
			// exists.
			if (btCreateColumn.IsEnabled && _table != null)
			{
				btCreateColumn.IsEnabled = ErrorHandler.TryExecuteDbAction(
                    () => _table.GetColumn(newColumnName) == null, _table.Domain);
			}
		}
	}
}
