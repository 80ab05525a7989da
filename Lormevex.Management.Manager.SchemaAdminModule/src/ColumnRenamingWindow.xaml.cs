/*
 * A dialog renames a column. Assigning EditedColumn fills the text box with the current name.
 * Every text edit re-checks the name and enables the rename button only when DbRule accepts the
 * identifier and the column's table has no column by that name. The rename handler writes the
 * trimmed text as the new name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// Interaction logic for ColumnRenamingWindow.xaml
	/// </summary>
	internal partial class ColumnRenamingWindow : Window
	{
		private Column _editedColumn;
		/// <summary>
		/// Gets / Sets the column to rename.
		/// </summary>
		public Column EditedColumn
		{
			get { return _editedColumn; }
			set
			{
				_editedColumn = value;
				// The value must be non-null, because its Name is read here.
				tbColumnName.Text = value.Name;
			}
		}

		/// <summary>
		/// Constructs a ColumnRenamingWindow.
		/// </summary>
		public ColumnRenamingWindow()
		{
			InitializeComponent();
			tbColumnName.Focus();
		}

		private void RenameColumn( object sender, RoutedEventArgs e )
		{
			// Without a column or schema rights, the dialog closes with false and nothing is
			// written.
			if ( EditedColumn == null || !EditedColumn.Domain.CurrentUserCanChangeSchema() )
			{
				this.DialogResult = false;
				return;
			}

			ErrorHandler.TryExecuteDbAction( () =>
			{
				EditedColumn.Name = tbColumnName.Text.Trim();
			}, EditedColumn.Domain );
			this.DialogResult = true;
		}

		private void ColumnNameChanged( object sender, TextChangedEventArgs e )
		{
			String newColumnName = tbColumnName.Text;
			try
			{
				DbRule.TestIdentifier( newColumnName );
				btRenameColumn.IsEnabled = true;
			}
			catch ( ArgumentException )
			{
				btRenameColumn.IsEnabled = false;
			}

			// The table lookup runs only after the identifier passes. The button takes the
			// lookup's result as its enabled state.
			if ( btRenameColumn.IsEnabled && EditedColumn != null )
				btRenameColumn.IsEnabled = ErrorHandler.TryExecuteDbAction( () => EditedColumn.Table.GetColumn( newColumnName ) == null, EditedColumn.Domain );
		}
	}
}
