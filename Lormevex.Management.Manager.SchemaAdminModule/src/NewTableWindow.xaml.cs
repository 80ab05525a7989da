/*
 * Dialog that creates a table in the assigned domain from a typed name and display name, and can
 * grant the current user all rights on the new table. Set CurrentDomain before use: it configures
 * the permissions checkbox, and the name check skips its existence lookup while no domain is set.
 * Each edit of the name enables the create button only for a valid identifier that no existing
 * table uses.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Lormevex.Management.Manager.SchemaAdminModule;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// Interaction logic for NewTableWindow.xaml
	/// </summary>
	internal partial class NewTableWindow : Window
	{
		private Domain _currentDomain;

		public NewTableWindow()
		{
			this.InitializeComponent();
			this.tbTableName.Focus();
		}

		public Domain CurrentDomain
		{
			get { return _currentDomain; }
			set
			{
				_currentDomain = value;
				if (_currentDomain != null)
				{
					// The grant option is offered, and pre-checked, only to users who can change
					// security.
					this.cbGrantPermissions.IsChecked = _currentDomain.CurrentUser.CanChangeSecurity;
					this.cbGrantPermissions.IsEnabled = _currentDomain.CurrentUser.CanChangeSecurity;
				}
			}
		}

		private void CreateTable(object sender, RoutedEventArgs e)
		{
			// Closes with a false result when no domain is set or the user lacks schema rights,
			// and creates nothing.
			if (CurrentDomain == null || !CurrentDomain.CurrentUserCanChangeSchema())
			{
				DialogResult = false;
				return;
			}

			ErrorHandler.TryExecuteDbAction(() =>
				{
					Table table = CurrentDomain.AddTable(this.tbTableName.Text.Trim());
					table.DisplayName = this.tbTableDisplayName.Text;
					if (this.cbGrantPermissions.IsChecked == true)
						table.GrantAll(CurrentDomain.CurrentUser);
				}, CurrentDomain);

			DialogResult = true;
		}

		private void TableNameChanged(object sender, TextChangedEventArgs e)
		{
			string newTableName = this.tbTableName.Text;

			try
			{
				DbRule.TestIdentifier(newTableName);
				this.btCreateTable.IsEnabled = true;
			}
			catch (ArgumentException)
			{
				this.btCreateTable.IsEnabled = false;
			}

			if (this.btCreateTable.IsEnabled && this.CurrentDomain != null)
			{
				this.btCreateTable.IsEnabled = ErrorHandler.TryExecuteDbAction(
					() =>
					{
						return this.CurrentDomain.GetTable(newTableName) == null;
					}, CurrentDomain);
			}
		}
	}
}
