using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Microsoft.Win32;

namespace Lormevex.Management.Manager.BackupRestoreModule
{
	/// <summary>
	/// View model for the backup dialog. It holds the component tree, the target file and the
	/// running state, and runs the backup on a separate thread.
	/// </summary>
	internal class BackupWindowVM : ViewModelBase
	{
		#region Construction

		public BackupWindowVM(Domain domain)
		{
			if (domain == null) throw new ArgumentNullException("domain");

			_domain = domain;
			// The IsChecked handlers read _backupCommand only when they fire. No node may raise
			// IsChecked before CreateCommands has run, or the handler hits a null command.
			BuildDomainComponentTree();
			CreateCommands();
			InfoMessage = string.Empty;
		}

		private void CreateCommands()
		{
			_selectTargetFileNameCommand = new RelayCommand(SelectTargetFileName);
			// Backup is enabled only with a file name, at least one checked component and no run
			// in progress. File name changes re-query it below, and checkbox changes re-query it
			// through the tree handlers.
			_backupCommand = new RelayCommand(Backup, () => !string.IsNullOrEmpty(TargetFileName) && GetIncludedComponents() != DomainComponents.None && !_backupIsRunning);
			_cancelBackupCommand = new RelayCommand(CancelBackup, () => _backupIsRunning);
			PropertyChanged += (o, e) => { if (e.PropertyName == "TargetFileName") { _backupCommand.RefreshCanExecute(); }};
		}

		#endregion

		#region Private methods

		private DomainComponents GetIncludedComponents()
		{
			// ORs the flags reported by each top node. With nothing checked the result stays None,
			// which disables Backup; checking Users and Roles yields Users | Roles.
			return _topDomainComponents.Aggregate(DomainComponents.None, (current, node) => current | node.GetIncludedComponents());
		}

		/// <summary>
		/// Builds one top node, TransactionLog, with LogicalSchemas and SecurityConfiguration under
		/// it. Every node re-queries Backup's CanExecute when its IsChecked changes.
		/// </summary>
		private void BuildDomainComponentTree()
		{
			_topDomainComponents.Clear();

			var transactionLog = new DomainComponentVM(DomainComponents.TransactionLog);
			transactionLog.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			_topDomainComponents.Add(transactionLog);

			var logicalSchemas = new DomainComponentVM(DomainComponents.LogicalSchemas);
			logicalSchemas.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			transactionLog.AddChildComponent(logicalSchemas);

			var physicalSchemas = new DomainComponentVM(DomainComponents.CurrentPhysicalSchema);
			physicalSchemas.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			logicalSchemas.AddChildComponent(physicalSchemas);

			var nodeTypeConfiguration = new DomainComponentVM(DomainComponents.NodeTypeConfiguration);
			nodeTypeConfiguration.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			logicalSchemas.AddChildComponent(nodeTypeConfiguration);

			var nodeTypes = new DomainComponentVM(DomainComponents.NodeTypes);
			nodeTypes.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			nodeTypeConfiguration.AddChildComponent(nodeTypes);

			var linkTypes = new DomainComponentVM(DomainComponents.LinkTypes);
			linkTypes.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			nodeTypeConfiguration.AddChildComponent(linkTypes);

			var enumerations = new DomainComponentVM(DomainComponents.Enumerations);
			enumerations.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			nodeTypeConfiguration.AddChildComponent(enumerations);

			var data = new DomainComponentVM(DomainComponents.Content);
			data.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			nodeTypeConfiguration.AddChildComponent(data);

			var userColors = new DomainComponentVM(DomainComponents.UserColors);
			userColors.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			logicalSchemas.AddChildComponent(userColors);

			var securityConfiguration = new DomainComponentVM(DomainComponents.SecurityConfiguration);
			securityConfiguration.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			transactionLog.AddChildComponent(securityConfiguration);

			var users = new DomainComponentVM(DomainComponents.Users);
			users.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			securityConfiguration.AddChildComponent(users);

			var workgroups = new DomainComponentVM(DomainComponents.Workgroups);
			workgroups.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			securityConfiguration.AddChildComponent(workgroups);

			var roles = new DomainComponentVM(DomainComponents.Roles);
			roles.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			securityConfiguration.AddChildComponent(roles);
		}

		#endregion

		#region Public members

		public ICommand SelectTargetFileNameCommand { get { return _selectTargetFileNameCommand; } }

		public ICommand BackupCommand { get { return _backupCommand; } }

		public ICommand CancelBackupCommand { get { return _cancelBackupCommand; } }

		public string TargetFileName
		{
			get { return _targetFileName; }
			set
			{
				if (_targetFileName == value) return;
				_targetFileName = value;
				RaisePropertyChanged("TargetFileName");
			}
		}

		public IEnumerable<DomainComponentVM> TopTopDomainComponents
		{
			get { return _topDomainComponents; }
		}

		public string InfoMessage { get; private set; }

		private void ClearInfoMessage()
		{
			InfoMessage = string.Empty;
			RaisePropertyChanged("InfoMessage");
		}

		private void AppendToInfoMessage(string text)
		{
			// Each entry ends with a newline and is put in front, so the newest message is on top:
			// "A" then "B" gives "B\nA\n".
			if (!text.EndsWith("\n")) text += "\n";
			InfoMessage = text + InfoMessage;
			RaisePropertyChanged("InfoMessage");
			DispatcherHelper.DoEvents();
		}

		private void SelectTargetFileName()
		{
			var dlg = new SaveFileDialog {CheckPathExists = true, AddExtension = true, DefaultExt = ".zip", OverwritePrompt = true, ValidateNames = true, Filter = "Zip Files|*.zip|All Files|*.*", FilterIndex = 0};
			var dialogResult = dlg.ShowDialog();
			// GetValueOrDefault turns a null result into false. Cancelling the dialog leaves
			// TargetFileName unchanged.
			if (dialogResult.GetValueOrDefault() && dialogResult != null) TargetFileName = dlg.FileName;
		}

		private void Backup()
		{
			// These repeat the CanExecute conditions and also require both schema and security
			// rights. If any check fails the method returns without a message.
			if (string.IsNullOrEmpty(TargetFileName)) return;
			if (GetIncludedComponents() == DomainComponents.None) return;
			if (!_domain.CurrentUserCanChangeSchema() || !_domain.CurrentUserCanChangeSecurity()) return;
			if (_backupIsRunning) return;

			ClearInfoMessage();
			// The component flags are read once here, so checkbox changes during the run do not
			// affect this task.
			var backupTask = new BackupTask(_domain) {FileName = TargetFileName, IncludedComponents = GetIncludedComponents()};
			backupTask.MessageReceived += (o, e) => AppendToInfoMessage(e.Message);
			bool operationCompletedSuccessfully = false;

			// A failure is shown through ErrorHandler and leaves operationCompletedSuccessfully
			// false, so neither the success box nor BackupCompletedSuccessfully follows.
			_backupThread = new Thread(() =>
			{
				try
				{
					backupTask.Run();
					operationCompletedSuccessfully = true;
				}
				catch (Exception e)
				{
					ErrorHandler.DisplayErrorMessage(e, _domain, ErrorTypes.BackupError);
				}

				// This reset runs after both success and failure, putting the buttons back into
				// their idle state.
				_backupIsRunning = false;
				RaisePropertyChanged("BackupButtonVisibility");
				RaisePropertyChanged("CancelButtonVisibility");
				RaisePropertyChanged("CloseButtonVisibility");
				RaisePropertyChanged("ProgressBarVisibility");
				_backupCommand.RefreshCanExecute();
				_cancelBackupCommand.RefreshCanExecute();

				if (operationCompletedSuccessfully)
				{
					MessageBox.Show("The backup operation was successful", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
					// The window handles this event by setting DialogResult, which closes it.
					if (BackupCompletedSuccessfully != null) BackupCompletedSuccessfully(this, EventArgs.Empty);
				}
			});
			_backupThread.Start();

			_backupIsRunning = true;
			RaisePropertyChanged("BackupButtonVisibility");
			RaisePropertyChanged("CancelButtonVisibility");
			RaisePropertyChanged("CloseButtonVisibility");
			RaisePropertyChanged("ProgressBarVisibility");
			_backupCommand.RefreshCanExecute();
			_cancelBackupCommand.RefreshCanExecute();
		}

		public event EventHandler BackupCompletedSuccessfully;

		/// <summary>
		/// Backup and Close show only when idle; Cancel and the progress bar show only while
		/// running. All four are raised whenever _backupIsRunning changes.
		/// </summary>
		public Visibility BackupButtonVisibility
		{
			get { return _backupIsRunning ? Visibility.Collapsed : Visibility.Visible; }
		}

		public Visibility CancelButtonVisibility
		{
			get { return _backupIsRunning ? Visibility.Visible : Visibility.Collapsed; }
		}

		public Visibility CloseButtonVisibility
		{
			get { return _backupIsRunning ? Visibility.Collapsed : Visibility.Visible; }
		}

		public Visibility ProgressBarVisibility
		{
			get { return _backupIsRunning ? Visibility.Visible : Visibility.Collapsed; }
		}

		private void CancelBackup()
		{
			if (!_backupIsRunning) return;

			_backupThread.Abort();
			// The state is reset here instead of relying on the aborted thread's own reset.
			_backupIsRunning = false;
			RaisePropertyChanged("BackupButtonVisibility");
			RaisePropertyChanged("CancelButtonVisibility");
			RaisePropertyChanged("CloseButtonVisibility");
			RaisePropertyChanged("ProgressBarVisibility");
			_backupCommand.RefreshCanExecute();
			_cancelBackupCommand.RefreshCanExecute();
			AppendToInfoMessage("Backup canceled");
		}

		#endregion

		#region Private fields

		private readonly Domain _domain;
		private Thread _backupThread;
		private bool _backupIsRunning;

		private RelayCommand _selectTargetFileNameCommand;
		private RelayCommand _backupCommand;
		private RelayCommand _cancelBackupCommand;

		private string _targetFileName = string.Empty;
		private readonly List<DomainComponentVM> _topDomainComponents = new List<DomainComponentVM>();

		#endregion
	}
}
