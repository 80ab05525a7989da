/*
 * Edits an enumeration column: its HasValueChecking flag and its members, one of which is selected
 * at a time as CurrentMember. PopulateMembers rebuilds the member list from the column, sorted by
 * value, and tries to keep the earlier selection by matching its value. The commands create, drop,
 * save, set the default or unset it; each works on the column through
 * ErrorHandler.TryExecuteDbAction and often rebuilds the list afterwards. The CurrentMember setter
 * is the hub: it may offer to save the outgoing member, moves the change subscription to the
 * incoming one, and prompts the commands to recheck whether they can run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    /// <summary>
    /// Provides the data interface for the <see cref="EnumTableColumnPropsUI"/>.
    /// </summary>
    internal class EnumTableColumnPropsVM : ViewModelBase, ITableColumnSpecificProps
    {
        private readonly EnumColumn _column;
        private bool _columnHasValueChecking;
        /// <summary>
        /// Backing list for Members. AddRange lets PopulateMembers add the whole sorted batch in
        /// one call.
        /// </summary>
        private readonly SmartCollection<EnumMemberVM> _members = new SmartCollection<EnumMemberVM>();
        /// <summary>
        /// The selected member. While it is selected, its PropertyChanged event is handled by
        /// HandleCurrentMemberHasChangesChanged.
        /// </summary>
        private EnumMemberVM _currentMember;
        private RelayCommand _createMemberCommand,
            _saveCurrentMemberCommand,
            _dropCurrentMemberCommand,
            _setCurrentMemberAsDefaultCommand,
            _unsetDefaultCommand;

        public EnumTableColumnPropsVM(EnumColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            _column = column;
            // The commands must exist before PopulateColumnProperties runs. Selecting a member
            // raises CurrentMember, and the handler added in CreateCommands then calls
            // RefreshCanExecute on these commands.
            CreateCommands();
            PopulateColumnProperties();
        }

        private void CreateCommands()
        {
            _createMemberCommand = new RelayCommand(CreateMember);
            // Dropping and setting the default need only a selection. Saving also needs the member
            // to have unsaved, valid changes. Creating a member and unsetting the default can
            // always run.
            _dropCurrentMemberCommand = new RelayCommand(DropCurrentMember, () => CurrentMember != null);
            _saveCurrentMemberCommand = new RelayCommand(SaveCurrentMember, () => CurrentMember != null && CurrentMember.HasUnsavedChanges && CurrentMember.AllFieldsAreValid);
            _setCurrentMemberAsDefaultCommand = new RelayCommand(SetCurrentMemberAsDefaultValue, () => CurrentMember != null);
            _unsetDefaultCommand = new RelayCommand(UnsetDefault);

            // The command predicates read CurrentMember, so they are rechecked whenever it
            // changes. HasUnsavedChanges is raised as well, because it includes the current
            // member's changes.
            this.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "CurrentMember")
                {
                    _saveCurrentMemberCommand.RefreshCanExecute();
                    _dropCurrentMemberCommand.RefreshCanExecute();
                    _setCurrentMemberAsDefaultCommand.RefreshCanExecute();
                    RaisePropertyChanged("HasUnsavedChanges");
                }
            };
        }

        private void HandleCurrentMemberHasChangesChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Forwards the selected member's change state, since both the save command's
            // availability and this view model's HasUnsavedChanges depend on it.
            if (e.PropertyName == "HasUnsavedChanges")
            {
                _saveCurrentMemberCommand.RefreshCanExecute();
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }

        #region Commands

        public ICommand CreateMemberCommand { get { return _createMemberCommand; } }

        public ICommand SaveCurrentMemberCommand { get { return _saveCurrentMemberCommand; } }

        public ICommand DropCurrentMemberCommand { get { return _dropCurrentMemberCommand; } }

        public ICommand SetCurrentMemberAsDefaultCommand { get { return _setCurrentMemberAsDefaultCommand; } }

        public ICommand UnsetDefaultCommand { get { return _unsetDefaultCommand; } }

        #endregion

        #region Databinding properties

        public EnumMemberVM CurrentMember 
        {
            get { return _currentMember; } 
            set
            {
                if (_currentMember == value)
                    return;

                // Check to see if the current member has unsaved changes and exists or not.
                // For example, the new member created during window creation that has not been saved
                // is not null but does not exist.
                if (_currentMember != null && ErrorHandler.TryExecuteDbAction(() => _currentMember.EnumMember.Exists(), _currentMember.EnumMember.Domain))
                {
                    // This HasUnsavedChanges belongs to this view model, so a changed
                    // HasValueChecking alone also brings up the prompt. SaveCurrentMember then
                    // saves only the member, and only if the member itself has changes. The
                    // prompt's default button is No.
                    if (HasUnsavedChanges && AllFieldsAreValid)
                    {
                        // Ask to save the current changes.
                        if (MessageBox.Show(string.Format("Do you want to save the enumeration member '{0}'?", CurrentMember.FullDisplayName), "Confirm saving the member",
                            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            SaveCurrentMember();
                        }
                    }
                    // Refresh is called on the outgoing member whether or not the user chose to
                    // save.
                    _currentMember.Refresh();
                }

                // Unsubscribe before replacing the member, so that edits to a deselected member no
                // longer refresh the save command or raise HasUnsavedChanges here.
                if (_currentMember != null)
                    _currentMember.PropertyChanged -= HandleCurrentMemberHasChangesChanged;

                _currentMember = value;

                if (_currentMember != null)
                    _currentMember.PropertyChanged += HandleCurrentMemberHasChangesChanged;

                RaisePropertyChanged("CurrentMember");
            }
        }

        public ReadOnlyObservableCollection<EnumMemberVM> Members
        {
            // Each read wraps the same _members list in a new read-only view. Callers see later
            // changes but cannot add or remove members.
            get { return new ReadOnlyObservableCollection<EnumMemberVM>(_members); }
        }
        
        #endregion

        #region Column population and management
        
        private void PopulateColumnProperties()
        {
            ErrorHandler.TryExecuteDbAction(() =>
            {
                _columnHasValueChecking = _column.HasValueChecking;
            }, _column.Domain);

            // The members are rebuilt on every refresh, and that rebuild reselects a member
            // through the CurrentMember setter.
            PopulateMembers();

            RaisePropertyChanged("HasValueChecking");
        }

        private void PopulateMembers()
        {
            // Kept so the selection can be restored by value, because the rebuilt list holds new
            // EnumMemberVM objects.
            EnumMemberVM oldCurrentMember = this.CurrentMember;

            _members.Clear();

            List<EnumMember> shownMembers = ErrorHandler.TryExecuteDbAction(() =>
                _column.Members.ToList(),
                _column.Domain);

            // If the read returned null, the list stays empty and CurrentMember still refers to
            // the old object.
            if (shownMembers == null)
                return;

            // Members are sorted by Value, so stored values 5, 1, 3 appear as 1, 3, 5.
            _members.AddRange(
                from m in shownMembers.OrderBy(m => m.Value)
                select new EnumMemberVM(m));

            // This assignment goes through the setter, so the outgoing object may still bring up
            // the save prompt. If no rebuilt member has the old value, it sets null and the next
            // step picks the first member.
            if (oldCurrentMember != null)
                this.CurrentMember = _members.FirstOrDefault(m => m.Value == oldCurrentMember.Value);

            // Handles both a first load and a selection that no longer exists. CurrentMember stays
            // null only when the column has no members.
            if (this.CurrentMember == null)
                this.CurrentMember = _members.FirstOrDefault();
        }
        
        #endregion

        #region ITableColumnSpecificProps Members

        public ColumnType TargetColumnType
        {
            get { return ColumnType.Enumeration; }
        }

         public bool AllFieldsAreValid
        {
            get
            {
                // No selection counts as valid; otherwise validity depends on the selected member
                // alone.
                return CurrentMember == null || CurrentMember.AllFieldsAreValid;
            }
        }       

        public bool HasUnsavedChanges
        {
            get
            {
                // HasValueChecking
                if (_columnHasValueChecking != ErrorHandler.TryExecuteDbAction(() => _column.HasValueChecking, _column.Domain))
                    return true;

                // Current member
                if (CurrentMember != null && CurrentMember.HasUnsavedChanges)
                    return true;

                return false;
            }
        }

        public bool HasValueChecking
        {
            get
            {
                return _columnHasValueChecking;
            }
            set
            {
                if (_columnHasValueChecking == value) return;
                _columnHasValueChecking= value;
                RaisePropertyChanged("HasValueChecking");
                RaisePropertyChanged("HasUnsavedChanges");
            }
        }

        public void Save()
        {
            if (!AllFieldsAreValid)
                return;

            ErrorHandler.TryExecuteDbAction(() =>
            {
                // The flag is written first. The member save that follows checks the member's own
                // changes and whether it still exists.
                _column.HasValueChecking = _columnHasValueChecking;
            }, _column.Domain);

            SaveCurrentMember();
        }

        public void Refresh()
        {
            PopulateColumnProperties();
        }

        #endregion

        private void CreateMember()
        {
            // Find a suitable value for the member
            ErrorHandler.TryExecuteDbAction(() =>
            {
                // The new value is one above the largest existing value, or 0 when there are no
                // members. For example, values 0, 4 and 7 give 8.
                EnumMemberVM newMember = new EnumMemberVM(_column.AddMember(
                    _column.Members.Count > 0 ? _column.Members.Max(m => m.Value) + 1 : 0));
                // The new member goes at the end of the list, out of value order, until the next
                // PopulateMembers. Selecting it may bring up the save prompt for the previous
                // member.
                _members.Add(newMember);
                CurrentMember = newMember;
            }, 
            _column.Domain);
        }

        private void DropCurrentMember()
        {
            if (CurrentMember == null)
                return;

            EnumMemberVM memberToDrop = this.CurrentMember;

            // The default button is No. Any answer other than Yes leaves the member in place.
            if (MessageBox.Show(string.Format("Do you want to drop the enumeration member '{0}'?", memberToDrop.FullDisplayName),
                "Confirm dropping the member", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }

            ErrorHandler.TryExecuteDbAction(() =>
            {
                memberToDrop.EnumMember.Delete();
            },
            memberToDrop.EnumMember.Domain);

            // The member is removed from the list after the delete call. The selection then moves
            // to the first remaining member, or to null.
            if (_members.Contains(memberToDrop))
                _members.Remove(memberToDrop);

            this.CurrentMember = _members.FirstOrDefault();
        }

        private void SaveCurrentMember()
        {
            if (CurrentMember == null || !CurrentMember.HasUnsavedChanges)
                return;

            // A member the column no longer holds is not saved. Instead, the list is rebuilt from
            // what the column does hold.
            if (!ErrorHandler.TryExecuteDbAction(() => CurrentMember.EnumMember.Exists(), CurrentMember.EnumMember.Domain))
            {
                PopulateMembers();
                return;
            }

            CurrentMember.Save();
        }

        private void SetCurrentMemberAsDefaultValue()
        {
            if (CurrentMember == null)
                return;

            ErrorHandler.TryExecuteDbAction(() => _column.DefaultValue = CurrentMember.Value, _column.Domain);

            // The list is rebuilt after the default changes, so every member view model is created
            // again from the column.
            PopulateMembers();
        }

        private void UnsetDefault()
        {
            ErrorHandler.TryExecuteDbAction(() => _column.DefaultValue = null, _column.Domain);

            // Rebuilds the list after the default is cleared, for the same reason as
            // SetCurrentMemberAsDefaultValue.
            PopulateMembers();
        }
    }
}
