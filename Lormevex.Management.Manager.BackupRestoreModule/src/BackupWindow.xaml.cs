/*
 * Code-behind for the backup dialog: it requires a domain, makes a BackupWindowVM its DataContext
 * and closes with DialogResult true once the view model reports a successful backup.
 */
using System;
using System.Windows;

namespace Lormevex.Management.Manager.BackupRestoreModule
{
	internal partial class BackupWindow
	{
		#region Construction

		public BackupWindow(Core.Domain domain)
		{
			if (domain == null) throw new ArgumentNullException("domain");

			InitializeComponent();
			ViewModel = new BackupWindowVM(domain);
			ViewModel.BackupCompletedSuccessfully += (o, e) => DialogResult = true;
		}

		#endregion

		#region UI

		public BackupWindowVM ViewModel
		{
			get { return DataContext as BackupWindowVM; }
			private set { DataContext = value; }
		}

		#endregion
	}
}
