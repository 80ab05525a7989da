/*
 * Two view models edit a reference column. RefTargetVM holds a pending cascade-delete flag for one
 * reference target and writes it back on Save. RefTableColumnPropsVM keeps pending
 * reference-checking and default-value settings for the column, plus a list of RefTargetVM sorted
 * by referenced table name with one current target. It subscribes to the current target's
 * PropertyChanged so its save command and its own HasUnsavedChanges follow that target's edits.
 * Switching targets offers to save and then refreshes the previous target, and Save writes the
 * column settings first, then the current target.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal class RefTargetVM : ViewModelBase
    {
        private readonly RefTarget _refTarget;
        /// <summary>
        /// This pending flag differs from the stored RefTarget flag until Save or Refresh runs.
        /// </summary>
        private bool _refTargetHasCascadeDelete;

        public RefTargetVM(RefTarget refTarget)
        {
            if (refTarget == null)
            {
                throw new ArgumentNullException("refTarget");
            }

            _refTarget = refTarget;

            PopulateTargetProperties();
        }

        public RefTarget RefTarget { get { return _refTarget; } }

        public string DisplayName
        {
            get
            {
                // Reads the stored flag, not the pending one, so a referenced table named Orders
                // shows "Orders (cascade delete)" only after the flag has been saved.
                string name = ErrorHandler.TryExecuteDbAction(() => _refTarget.RefTable.Name, _refTarget.Domain);

                if (ErrorHandler.TryExecuteDbAction(() => _refTarget.HasCascadeDelete, _refTarget.Domain))
                {
                    name += " (cascade delete)";
                }

                return name;
            }
        }

        public bool HasUnsavedChanges
        {
            get
            {
                if (_refTargetHasCascadeDelete != ErrorHandler.TryExecuteDbAction(() => _refTarget.HasCascadeDelete, _refTarget.Domain))
                {
                    return true;
                }

                return false;
            }
        }

        public bool HasCascadeDelete
        {
            get { return _refTargetHasCascadeDelete; }
            set
            {
                if (_refTargetHasCascadeDelete == value) return;

                _refTargetHasCascadeDelete = value;
                RaisePropertyChanged("HasCascadeDelete");
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }

        /// <summary>
        /// Reloads the pending flag from the stored target, discarding any edit.
        /// </summary>
        private void PopulateTargetProperties()
        {
            _refTargetHasCascadeDelete = _refTarget.HasCascadeDelete;
            RaisePropertyChanged("HasCascadeDelete");
        }

        public void Save()
        {
            ErrorHandler.TryExecuteDbAction(
                () => { _refTarget.HasCascadeDelete = _refTargetHasCascadeDelete; },
                _refTarget.Domain);

            // DisplayName is raised here rather than in the setter because it reads the stored
            // flag, which only changes on save.
            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("HasCascadeDelete");
            RaisePropertyChanged("HasUnsavedChanges");
        }

        public void Refresh()
        {
            PopulateTargetProperties();
        }
    }

    internal class RefTableColumnPropsVM : ViewModelBase, ITableColumnSpecificProps
    {
        private readonly RefColumn _column;
        /// <summary>
        /// This is the backing list behind Targets; PopulateTargets clears and refills it, and
        /// DropCurrentRefTarget removes entries from it.
        /// </summary>
        private readonly SmartCollection<RefTargetVM> _targets = new SmartCollection<RefTargetVM>();
        private bool _columnHasReferenceChecking;
        private Guid? _columnDefaultValue;
        /// <summary>
        /// The selected target is tracked so this view model can subscribe to its events and detach
        /// from the previous one.
        /// </summary>
        private RefTargetVM _currentTarget;

        private RelayCommand _createRefTargetCommand;
        private RelayCommand _dropCurrentRefTargetCommand;
        private RelayCommand _saveCurrentRefTargetCommand;
        private RelayCommand _clearDefaultValueCommand;

        public RefTableColumnPropsVM(RefColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            _column = column;
            CreateCommands();
            PopulateColumnProperties();
        }

        private void CreateCommands()
        {
            _createRefTargetCommand = new RelayCommand(CreateRefTarget);
            // Drop needs a selection; save also needs that target to have pending edits.
            _dropCurrentRefTargetCommand = new RelayCommand(DropCurrentRefTarget, () => CurrentTarget != null);
            _saveCurrentRefTargetCommand = new RelayCommand(SaveCurrentRefTarget, () => CurrentTarget != null && CurrentTarget.HasUnsavedChanges);
            _clearDefaultValueCommand = new RelayCommand(ClearDefaultValue);

            // Listens to its own notifications because a new CurrentTarget changes whether drop
            // and save can run, and HasUnsavedChanges includes the current target's state.
            this.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "CurrentTarget")
                {
                    _dropCurrentRefTargetCommand.RefreshCanExecute();
                    _saveCurrentRefTargetCommand.RefreshCanExecute();
                    RaisePropertyChanged("HasUnsavedChanges");
                }
            };
        }

        /// <summary>
        /// This handler is attached only to the current target. It forwards that target's
        /// HasUnsavedChanges change so the save command and this view model's own flag update.
        /// </summary>
        private void HandleCurrentTargetHasChangesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasUnsavedChanges")
            {
                _saveCurrentRefTargetCommand.RefreshCanExecute();
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }

        #region COMMANDS

        public ICommand CreateRefTargetCommand { get { return _createRefTargetCommand; } }

        public ICommand DropCurrentRefTargetCommand { get { return _dropCurrentRefTargetCommand; } }

        public ICommand SaveCurrentRefTargetCommand { get { return _saveCurrentRefTargetCommand; } }

        public ICommand ClearDefaultValueCommand { get { return _clearDefaultValueCommand; } }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Each read wraps the same backing list in a new read-only view, so additions and removals
        /// in _targets show through it.
        /// </summary>
        public ReadOnlyObservableCollection<RefTargetVM> Targets { get { return new ReadOnlyObservableCollection<RefTargetVM>(_targets); } }

        public RefTargetVM CurrentTarget
        {
            get { return _currentTarget; }
            set
            {
                if (_currentTarget == value) return;

                // Only a target that still exists in the database is offered for saving and
                // refreshed; a deleted one is let go without a prompt.
                if (_currentTarget != null &&
                    ErrorHandler.TryExecuteDbAction(() => _currentTarget.RefTarget.Exists(), _currentTarget.RefTarget.Domain))
                {
                    // HasUnsavedChanges also counts column-level edits, so the prompt can appear
                    // when only the column changed. Answering Yes saves just the target, and the
                    // dialog's default answer is No.
                    if (HasUnsavedChanges &&
                        AllFieldsAreValid &&
                        MessageBox.Show(string.Format("Do you want to save the reference target '{0}'?", _currentTarget.DisplayName), "Confirm saving the reference target", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        SaveCurrentRefTarget();
                    }

                    // This runs whether or not the user saved, so the outgoing target keeps no
                    // pending edits and HasUnsavedChanges only needs to check the current target.
                    _currentTarget.Refresh();
                }

                // Unsubscribing before the swap keeps the previous target's events from reaching
                // this view model's commands.
                if (_currentTarget != null) _currentTarget.PropertyChanged -= HandleCurrentTargetHasChangesChanged;
                _currentTarget = value;
                if (_currentTarget != null) _currentTarget.PropertyChanged += HandleCurrentTargetHasChangesChanged;

                RaisePropertyChanged("CurrentTarget");
            }
        }

        #endregion

        #region COLUMN PROPERTIES

        private void PopulateColumnProperties()
        {
            ErrorHandler.TryExecuteDbAction(
                () =>
                    {
                        _columnHasReferenceChecking = _column.HasReferenceChecking;
                        _columnDefaultValue = _column.DefaultValue;
                    }, _column.Domain);

            PopulateTargets();
        }

        private void PopulateTargets()
        {
            // The old selection is remembered so the same referenced table can be reselected after
            // the list is rebuilt with new RefTargetVM instances.
            var oldCurrentTarget = CurrentTarget;
            _targets.Clear();

            var rawTargets = ErrorHandler.TryExecuteDbAction(() => _column.Targets.ToList(), _column.Domain);
            // On a null result the list stays empty and CurrentTarget is left as it was.
            if (rawTargets == null) return;
            _targets.AddRange(rawTargets.OrderBy(t => t.RefTable.Name).Select(t => new RefTargetVM(t)));

            if (oldCurrentTarget != null)
            {
                // Matching uses the referenced table Id because the instances are new. The
                // assignment goes through the setter, so the old instance may still prompt to
                // save, and it is unsubscribed.
                CurrentTarget = _targets.FirstOrDefault(t => t.RefTarget.RefTable.Id == oldCurrentTarget.RefTarget.RefTable.Id);
            }
            // Falls back to the first target in name order, or to null when the list is empty.
            if (CurrentTarget == null)
            {
                CurrentTarget = _targets.FirstOrDefault();
            }
        }

        public bool HasReferenceChecking
        {
            get { return _columnHasReferenceChecking; }
            set
            {
                if (_columnHasReferenceChecking == value) return;

                _columnHasReferenceChecking = value;
                RaisePropertyChanged("HasReferenceChecking");
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }

        public Guid? DefaultValue
        {
            get { return _columnDefaultValue; }
            set
            {
                if (_columnDefaultValue == value) return;

                _columnDefaultValue = value;
                RaisePropertyChanged("DefaultValue");
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }

        public ColumnType TargetColumnType { get { return ColumnType.Reference; } }

        /// <summary>
        /// Always true, so validation never blocks Save or the save prompt.
        /// </summary>
        public bool AllFieldsAreValid { get { return true; } }

        public bool HasUnsavedChanges
        {
            get
            {
                if (_columnHasReferenceChecking != ErrorHandler.TryExecuteDbAction(() => _column.HasReferenceChecking, _column.Domain))
                {
                    return true;
                }

                if (_columnDefaultValue != ErrorHandler.TryExecuteDbAction(() => _column.DefaultValue, _column.Domain))
                {
                    return true;
                }

                // Only the current target is checked, because the others were refreshed when they
                // stopped being current.
                if (CurrentTarget != null && CurrentTarget.HasUnsavedChanges)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        public void Save()
        {
            if (!AllFieldsAreValid) return;

            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    _column.HasReferenceChecking = _columnHasReferenceChecking;
                    _column.DefaultValue = _columnDefaultValue;
                }, _column.Domain);

            // Writes the current target after the column fields. It does nothing when there is no
            // current target or when that target has no pending edits.
            SaveCurrentRefTarget();
        }

        public void Refresh()
        {
            PopulateColumnProperties();
        }

        #region TARGET_COMMANDS

        private void CreateRefTarget()
        {
            // Opens a modal dialog owned by the shell's dialog window; only a true result reloads
            // the list.
            var form = new NewRefTargetWindow(_column) { Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows };
            if (form.ShowDialog() == true)
            {
                PopulateTargets();

                if (form.NewRefTarget != null)
                {
                    // Selects the new target by its referenced table Id. If the dialog returned
                    // none, the selection restored by PopulateTargets stands.
                    CurrentTarget = _targets.FirstOrDefault(t => t.RefTarget.RefTable.Id == form.NewRefTarget.RefTable.Id);
                }
            }
        }

        private void DropCurrentRefTarget()
        {
            if (CurrentTarget == null) return;
            // The target is kept in a local because CurrentTarget changes below, and the same
            // instance must still be found and removed from the list.
            var target = CurrentTarget;

            if (MessageBox.Show(string.Format("Do you want to drop the reference target '{0}'?", target.DisplayName), "Confirm dropping the reference target", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(() => target.RefTarget.Delete(), target.RefTarget.Domain);

            if (_targets.Contains(target))
            {
                _targets.Remove(target);
            }

            // This goes through the setter. Once the dropped target is deleted it no longer
            // exists, so no save prompt is shown for it.
            CurrentTarget = _targets.FirstOrDefault();
        }

        private void SaveCurrentRefTarget()
        {
            if (CurrentTarget == null || !CurrentTarget.HasUnsavedChanges) return;

            // If the target was removed from the database, the list is reloaded instead, which
            // drops the stale entry.
            if (ErrorHandler.TryExecuteDbAction(() => CurrentTarget.RefTarget.Exists(), CurrentTarget.RefTarget.Domain))
            {
                CurrentTarget.Save();
            }
            else
            {
                PopulateTargets();
            }
        }

        #endregion

        #region COLUMN_COMMANDS

        private void ClearDefaultValue()
        {
            // Set through the property so the DefaultValue and HasUnsavedChanges notifications
            // fire.
            DefaultValue = null;
        }

        #endregion
    }
}
