/*
 * Drives the restore dialog: the user picks an existing file, then Restore runs a RestoreTask for
 * the domain on a separate thread, and Cancel aborts that thread. The _restoreIsRunning flag sets
 * the enabled state of both commands and the four Visibility properties, so each change to it is
 * followed by notifications for all of them. Messages from the task are prepended to InfoMessage.
 * The outcome is reported through the dispatcher, where a success also raises
 * RestoreCompletedSuccessfully.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Microsoft.Win32;

namespace Lormevex.Management.Manager.BackupRestoreModule
{
    internal class RestoreWindowVM : ViewModelBase
    {
        private readonly Domain _domain;
        private RelayCommand _selectTargetFileNameCommand;
        private RelayCommand _restoreCommand;
        private RelayCommand _cancelRestoreCommand;
        private string _targetFileName = string.Empty;
        private Thread _restoreThread;
        private bool _restoreIsRunning;
        
        public RestoreWindowVM(Domain domain)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");

            _domain = domain;
            InfoMessage = string.Empty;
            CreateCommands();
        }

        private void CreateCommands()
        {
            _selectTargetFileNameCommand = new RelayCommand(SelectTargetFileName);
            // Restore is enabled only when there is a file name and no restore is in progress;
            // Cancel is enabled only while a restore is running.
            _restoreCommand = new RelayCommand(Restore, () => !string.IsNullOrEmpty(TargetFileName) && !_restoreIsRunning);
            _cancelRestoreCommand = new RelayCommand(CancelRestore, () => _restoreIsRunning);
            // Re-evaluates the Restore command whenever TargetFileName changes, so choosing a file
            // enables the button.
            PropertyChanged += (o, e) =>
                                   {
                                       if (e.PropertyName == "TargetFileName")
                                           _restoreCommand.RefreshCanExecute();
                                   };
        }

        public ICommand SelectTargetFileNameCommand
        {
            get { return _selectTargetFileNameCommand; }
        }

        public ICommand RestoreCommand
        {
            get { return _restoreCommand; }
        }

        public ICommand CancelRestoreCommand
        {
            get { return _cancelRestoreCommand; }
        }

        public string TargetFileName
        {
            get { return _targetFileName; }
            set
            {
                if (_targetFileName == value)
                    return;

                _targetFileName = value;
                RaisePropertyChanged("TargetFileName");
            }
        }

        public string InfoMessage { get; private set; }

        private void ClearInfoMessage()
        {
            InfoMessage = string.Empty;
            RaisePropertyChanged("InfoMessage");
        }

        /// <summary>
        /// Prepends the text, so the newest message appears at the top; a newline is added when
        /// missing so that messages stay on separate lines.
        /// </summary>
        private void AppendToInfoMessage(string text)
        {
            if (!text.EndsWith("\n"))
                text += "\n";

            InfoMessage = text + InfoMessage;

            RaisePropertyChanged("InfoMessage");
            DispatcherHelper.DoEvents();
        }

        private void SelectTargetFileName()
        {
            var dialog = new OpenFileDialog
                             {
                                 CheckFileExists = true,
                                 CheckPathExists = true,
                                 AddExtension = true,
                                 DefaultExt = ".zip",
                                 ValidateNames = true,
                                 Filter = "Zip Files|*.zip|All Files|*.*",
                                 FilterIndex = 0
                             };

            // The file name changes only when the user confirms the dialog; cancelling it keeps
            // the previous value.
            if (dialog.ShowDialog() == true)
                TargetFileName = dialog.FileName;
        }

        /// <summary>
        /// This event is used to notify the listeners of the restore window that the
        /// restore has been completed.
        /// </summary>
        public event EventHandler RestoreCompletedSuccessfully;

        private void Restore()
        {
            // These guards repeat the command's CanExecute conditions and also require the schema
            // and security rights, so a direct call does nothing without them.
            if (string.IsNullOrEmpty(TargetFileName))
                return;

            if (!(_domain.CurrentUserCanChangeSchema() && _domain.CurrentUserCanChangeSecurity()))
                return;

            if (_restoreIsRunning)
                return;

            ClearInfoMessage();
            
            // create restore task
            var restoreTask = new RestoreTask(_domain) {FileName = TargetFileName};
            restoreTask.MessageReceived += (o, e) => AppendToInfoMessage(e.Message);
            // Captured by the thread lambda and set only after Run returns without throwing,
            // so the success message appears only then.
            var operationCompletedSuccessfully = false;

            // Run the restore operation in a separate thread.
            _restoreThread = new Thread(() =>
                {
                    // Cancel aborts this thread; the ThreadAbortException is caught below without
                    // any dialog, so only other exceptions show an error.
                    try
                    {
                        // The flag becomes true only if Run returns normally; an abort or any
                        // other exception leaves it false.
                        restoreTask.Run();
                        operationCompletedSuccessfully = true;
                    }
                    catch (ThreadAbortException)
                    {
                        // the restore operation was canceled
                    }
                    catch (Exception e)
                    {
                        // The error display is passed to the dispatcher because this code runs on
                        // the restore thread.
                        DispatcherHelper.RunOnDispatcher(() =>
                                                             {
                                                                 ErrorHandler.DisplayErrorMessage(e, _domain);
                                                             });
                    }
                    finally
                    {

                        // Runs after every outcome, including an abort, and sends the state reset
                        // and the notifications to the dispatcher; after a cancel it repeats what
                        // CancelRestore already did.
                        DispatcherHelper.RunOnDispatcher(() =>
                        {
                            // update UI
                            _restoreIsRunning = false;
                            RaisePropertyChanged("RestoreButtonVisibility");
                            RaisePropertyChanged("CancelButtonVisibility");
                            RaisePropertyChanged("CloseButtonVisibility");
                            RaisePropertyChanged("ProgressBarVisibility");
                            _restoreCommand.RefreshCanExecute();
                            _cancelRestoreCommand.RefreshCanExecute();

                            // Only a successful run shows the message box and raises the event,
                            // which RestoreWindow uses to close itself with a true result.
                            if (operationCompletedSuccessfully)
                            {
                                MessageBox.Show("The restore operation was successful", "Information",
                                                MessageBoxButton.OK, MessageBoxImage.Information);
                                if (RestoreCompletedSuccessfully != null)
                                    RestoreCompletedSuccessfully(this, EventArgs.Empty);
                            }
                        });
                    }
                });

            _restoreThread.Start();
            // Set right after Start; from this point the Visibility getters report their running
            // state.
            _restoreIsRunning = true;
            
            // update UI
            RaisePropertyChanged("RestoreButtonVisibility");
            RaisePropertyChanged("CancelButtonVisibility");
            RaisePropertyChanged("CloseButtonVisibility");
            RaisePropertyChanged("ProgressBarVisibility");
            _restoreCommand.RefreshCanExecute();
            _cancelRestoreCommand.RefreshCanExecute();
        }

        /// <summary>
        /// The Restore and Close buttons show only while idle, and the Cancel button and the
        /// progress bar show only while a restore runs.
        /// </summary>
        public Visibility RestoreButtonVisibility
        {
            get { return _restoreIsRunning ? Visibility.Collapsed : Visibility.Visible;}
        }

        public Visibility CancelButtonVisibility
        {
            get { return _restoreIsRunning ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility CloseButtonVisibility
        {
            get { return _restoreIsRunning ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility ProgressBarVisibility
        {
            get { return !_restoreIsRunning ? Visibility.Collapsed : Visibility.Visible; }
        }

        private void CancelRestore()
        {
            if (!_restoreIsRunning)
                return;

            // Abort raises ThreadAbortException on the restore thread; its catch handles it
            // without a dialog, and its finally then updates the UI through the dispatcher.
            _restoreThread.Abort();
            _restoreIsRunning = false;

            // update UI
            RaisePropertyChanged("RestoreButtonVisibility");
            RaisePropertyChanged("CancelButtonVisibility");
            RaisePropertyChanged("CloseButtonVisibility");
            RaisePropertyChanged("ProgressBarVisibility");
            _restoreCommand.RefreshCanExecute();
            _cancelRestoreCommand.RefreshCanExecute();
            // Adds the cancel note at the top of the message list.
            AppendToInfoMessage("Restore canceled");
        }

    }
}
