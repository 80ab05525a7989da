/*
 * Drives the backup dialog: a tree of checkable domain components, a target zip file, and commands
 * to start or cancel a backup. Backup runs a BackupTask on a separate thread and shows its
 * messages newest first in InfoMessage. The _backupIsRunning flag is the shared state behind the
 * commands' CanExecute and the four visibility properties, so each change to it is followed by
 * raising all four and refreshing both commands. A successful run ends with a message box and the
 * BackupCompletedSuccessfully event.
 */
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
	internal class BackupWindowVM : ViewModelBase
	{
		#region Construction

		public BackupWindowVM(Domain domain)
		{
			if (domain == null) throw new ArgumentNullException("domain");

			_domain = domain;
			BuildDomainComponentTree();
			CreateCommands();
			InfoMessage = string.Empty;
		}

		private void CreateCommands()
		{
			_selectTargetFileNameCommand = new RelayCommand(SelectTargetFileName);
			// Backup is enabled only with a target file, at least one included component and no
			// run in progress; permissions are checked inside Backup itself, so without them the
			// command stays enabled but does nothing.
			_backupCommand = new RelayCommand(Backup, () => !string.IsNullOrEmpty(TargetFileName) && GetIncludedComponents() != DomainComponents.None && !_backupIsRunning);
			_cancelBackupCommand = new RelayCommand(CancelBackup, () => _backupIsRunning);
			// Changing the file name alters the first condition above, so CanExecute is re-queried
			// here.
			PropertyChanged += (o, e) => { if (e.PropertyName == "TargetFileName") { _backupCommand.RefreshCanExecute(); }};
		}

		#endregion

		#region Private methods

		private DomainComponents GetIncludedComponents()
		{
			// ORs together what each top node reports as included; with nothing checked the result
			// stays DomainComponents.None, which disables Backup.
			return _topDomainComponents.Aggregate(DomainComponents.None, (current, node) => current | node.GetIncludedComponents());
		}

		/// <summary>
		/// Builds one top node, All, with Metadata (Schema; Security with Units, Roles, Users and
		/// TablePermissions), Data (SystemColumns, Rows, DeletedRows) and DomainOptions under it. Every
		/// node re-queries Backup's CanExecute when its IsChecked changes.
		/// </summary>
		private void BuildDomainComponentTree()
		{
			_topDomainComponents.Clear();

			var all = AddDomainComponent(null, DomainComponents.All);
			var metadata = AddDomainComponent(all, DomainComponents.Metadata);
			AddDomainComponent(metadata, DomainComponents.Schema);
			var security = AddDomainComponent(metadata, DomainComponents.Security);
			AddDomainComponent(security, DomainComponents.Units);
			AddDomainComponent(security, DomainComponents.Roles);
			AddDomainComponent(security, DomainComponents.Users);
			AddDomainComponent(security, DomainComponents.TablePermissions);
			var data = AddDomainComponent(all, DomainComponents.Data);
			AddDomainComponent(data, DomainComponents.SystemColumns);
			AddDomainComponent(data, DomainComponents.Rows);
			AddDomainComponent(data, DomainComponents.DeletedRows);
			AddDomainComponent(all, DomainComponents.DomainOptions);
		}

		/// <summary>
		/// Adds a node under parent, or as a top node when parent is null.
		/// </summary>
		private DomainComponentVM AddDomainComponent(DomainComponentVM parent, DomainComponents domainComponent)
		{
			var node = new DomainComponentVM(domainComponent);
			// Each checkbox change can move the included set to or from None, so Backup's
			// CanExecute is re-queried.
			node.PropertyChanged += (o, e) => { if (e.PropertyName == "IsChecked") { _backupCommand.RefreshCanExecute(); }};
			if (parent == null) _topDomainComponents.Add(node); else parent.AddChildComponent(node);
			return node;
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

		/// <summary>
		/// New text goes in front, so the latest line appears first: with InfoMessage holding line
		/// a, appending b gives b followed by a.
		/// </summary>
		private void AppendToInfoMessage(string text)
		{
			if (!text.EndsWith("\n")) text += "\n";
			InfoMessage = text + InfoMessage;
			RaisePropertyChanged("InfoMessage");
			DispatcherHelper.DoEvents();
		}

		private void SelectTargetFileName()
		{
			var dlg = new SaveFileDialog {CheckPathExists = true, AddExtension = true, DefaultExt = ".zip", OverwritePrompt = true, ValidateNames = true, Filter = "Zip Files|*.zip|All Files|*.*", FilterIndex = 0};
			var dialogResult = dlg.ShowDialog();
			if (dialogResult.GetValueOrDefault() && dialogResult != null) TargetFileName = dlg.FileName;
		}

		private void Backup()
		{
			// Repeats the CanExecute conditions and adds the schema and security permission
			// checks, returning silently if any of them fails.
			if (string.IsNullOrEmpty(TargetFileName)) return;
			if (GetIncludedComponents() == DomainComponents.None) return;
			if (!_domain.CurrentUserCanChangeSchema() || !_domain.CurrentUserCanChangeSecurity()) return;
			if (_backupIsRunning) return;

			ClearInfoMessage();
			var backupTask = new BackupTask(_domain) {FileName = TargetFileName, IncludedComponents = GetIncludedComponents()};
			backupTask.MessageReceived += (o, e) => AppendToInfoMessage(e.Message);
			// Set by the worker thread and read later inside the dispatcher callback of the same
			// closure.
			bool operationCompletedSuccessfully = false;

			_backupThread = new Thread(() =>
			{
				try
				{
					backupTask.Run();
					operationCompletedSuccessfully = true;
				}
				catch (ThreadAbortException)
				{
					// the backup was canceled; CancelBackup reports it
				}
				catch (Exception e)
				{
					ErrorHandler.DisplayErrorMessage(e, _domain, ErrorTypes.BackupError);
				}

				// This reset runs on the dispatcher, since it touches the window, after both success
				// and failure, putting the buttons back into their idle state.
				DispatcherHelper.RunOnDispatcher(() =>
				{
					// The runtime re-raises ThreadAbortException at the end of its catch block, so
					// this reset is not reached after a cancel; CancelBackup performs the same
					// reset itself.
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
						// Raised only after the idle state is restored; BackupWindow closes itself
						// on it.
						if (BackupCompletedSuccessfully != null) BackupCompletedSuccessfully(this, EventArgs.Empty);
					}
				});
			});
			_backupThread.Start();

			// The worker is already started when the flag is set; from here the Cancel button and
			// progress bar show and Backup is disabled until one of the resets clears the flag.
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
		/// Backup and Close buttons show only while idle, Cancel and the progress bar only while
		/// running; all four derive from _backupIsRunning.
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

			// Aborting the worker skips its own reset, so the idle state is restored here and the
			// cancel is reported in InfoMessage.
			_backupThread.Abort();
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
		/// <summary>
		/// Holds only the All node after BuildDomainComponentTree; the rest of the tree hangs under
		/// it.
		/// </summary>
		private readonly List<DomainComponentVM> _topDomainComponents = new List<DomainComponentVM>();

		#endregion
	}
}
