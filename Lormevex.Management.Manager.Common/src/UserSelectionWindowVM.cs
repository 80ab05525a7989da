/*
 * Presents a domain's users as selectable rows, filtered by name prefixes, and reports how many of
 * them are selected. The constructor builds both commands and then loads the users.
 * _initialUserList is the full name-sorted list, and _userList is the visible subset that
 * ApplyFilters and ClearFilters rebuild from it. The filter setters and the PropertyChanged
 * handler keep the Apply and Clear commands' enabled state in step with the filter text and the
 * filtered flag.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Lormevex.Core;

namespace Lormevex.Management.Manager.Common
{
    internal class UserSelectionWindowVM : ViewModelBase
    {
        public ICommand ApplyFiltersCommand
        {
            get { return _applyFiltersCommand; }
        }

        public ICommand ClearFiltersCommand
        {
            get { return _clearFiltersCommand; }
        }

        private readonly Domain _domain;
        /// <summary>
        /// When null, every user can be selected; otherwise the predicate sets CanBeSelected for
        /// each user once, at load time.
        /// </summary>
        private readonly Predicate<User> _userSelector;
        private readonly List<SelectedUserVM> _initialUserList = new List<SelectedUserVM>();
        private readonly SmartCollection<SelectedUserVM> _userList = new SmartCollection<SelectedUserVM>();
        private string _userNameFilter = string.Empty;
        private string _userDisplayNameFilter = string.Empty;
        private bool _userListIsFiltered;
        private RelayCommand _applyFiltersCommand;
        private RelayCommand _clearFiltersCommand;

        public UserSelectionWindowVM(Domain domain, Predicate<User> userSelector = null)
        {
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }
            _domain = domain;
            _userSelector = userSelector;
            CreateCommands();
            PopulateUserList();
        }

        private void CreateCommands()
        {
            _applyFiltersCommand = new RelayCommand(
                ApplyFilters,
                () => { return this.SomeFiltersAreSet; });

            _clearFiltersCommand = new RelayCommand(
                ClearFilters,
                () => { return this.UserListIsFiltered; });

            // Each command's enabled predicate reads a property, so CanExecute is refreshed when
            // that property changes; the two filter-name events cover changes to
            // SomeFiltersAreSet.
            PropertyChanged += delegate(object o, PropertyChangedEventArgs e)
                                   {
                                       if (e.PropertyName == "UserNameFilter")
                                       {
                                           _applyFiltersCommand.RefreshCanExecute();
                                       }
                                       if (e.PropertyName == "UserDisplayNameFilter")
                                       {
                                           _applyFiltersCommand.RefreshCanExecute();
                                       }
                                       if (e.PropertyName == "UserListIsFiltered")
                                       {
                                           _clearFiltersCommand.RefreshCanExecute();
                                       }
                                   };
        }

        private void PopulateUserList()
        {
            // Resets the visible list and the filtered flag before reloading, so a reload never
            // starts in a filtered state.
            ClearFilters();

            _userList.Clear();
            _initialUserList.Clear();
            ErrorHandler.TryExecuteDbAction(() =>
            {
                foreach (User user in _domain.Users.OrderBy(u => u.Name))
                {
                    // The same SelectedUserVM instance goes into both lists, so a selection made
                    // in the filtered view is also seen in the full list.
                    var selectedUser = new SelectedUserVM(this, user);
                    selectedUser.CanBeSelected = _userSelector == null || _userSelector(user);
                    _initialUserList.Add(selectedUser);
                    _userList.Add(selectedUser);
                }
            }, _domain);
        }

        public ReadOnlyObservableCollection<SelectedUserVM> Users
        {
            get
            {
                // A new read-only wrapper is built on every get, but it tracks changes to
                // _userList, so bound views still update.
                return new ReadOnlyObservableCollection<SelectedUserVM>(_userList);
            }
        }

        public IEnumerable<SelectedUserVM> InitialUserList
        {
            get
            {
                return _initialUserList;
            }
        }

        public bool SomeUsersAreSelected
        {
            // Only visible rows count here; selected users hidden by a filter are ignored.
            get { return _userList.Any(u => u.IsSelected); }
        }

        internal void RefreshSomeUsersAreSelected()
        {
            this.RaisePropertyChanged("SomeUsersAreSelected");
        }

        public string UserNameFilter
        {
            get
            {
                return _userNameFilter;
            }
            set
            {
                if (_userNameFilter == value)
                {
                    return;
                }
                _userNameFilter = value;
                RaisePropertyChanged("UserNameFilter");
                RaisePropertyChanged("SomeFiltersAreSet");
                // Emptying the last non-empty filter brings the full list back without running
                // Apply.
                if (!this.SomeFiltersAreSet)
                {
                    ClearFilters();
                }
            }
        }

        public string UserDisplayNameFilter
        {
            get
            {
                return _userDisplayNameFilter;
            }
            set
            {
                if (_userDisplayNameFilter == value)
                {
                    return;
                }
                _userDisplayNameFilter = value;
                RaisePropertyChanged("UserDisplayNameFilter");
                RaisePropertyChanged("SomeFiltersAreSet");
                if (!this.SomeFiltersAreSet)
                {
                    ClearFilters();
                }
            }
        }

        public bool SomeFiltersAreSet
        {
            get
            {
                return
                    !string.IsNullOrEmpty(UserNameFilter) ||
                    !string.IsNullOrEmpty(UserDisplayNameFilter);
            }
        }

        public bool UserListIsFiltered
        {
            get
            {
                return _userListIsFiltered;
            }
            set
            {
                if (_userListIsFiltered == value)
                {
                    return;
                }
                _userListIsFiltered = value;
                RaisePropertyChanged("UserListIsFiltered");
            }
        }

        private void ApplyFilters()
        {
            if (!SomeFiltersAreSet)
            {
                return;
            }
            _userList.Clear();
            foreach (SelectedUserVM user in _initialUserList)
            {
                // The filters are joined by OR and match as case-sensitive prefixes: with
                // UserNameFilter "ad" and UserDisplayNameFilter "Jo", both "admin" and a user
                // displayed as "John" are shown. A user with a null DisplayName can only match by
                // name.
                bool include =
                    (!string.IsNullOrEmpty(UserNameFilter) && user.UserName.StartsWith(UserNameFilter)) ||
                    (!string.IsNullOrEmpty(UserDisplayNameFilter) && user.DisplayName != null && user.DisplayName.StartsWith(UserDisplayNameFilter));

                if (include)
                {
                    _userList.Add(user);
                }
            }
            // Set even when no user matched, so Clear stays enabled and the empty list can be
            // reset.
            this.UserListIsFiltered = true;
        }

        private void ClearFilters()
        {
            _userList.Clear();
            _userList.AddRange(_initialUserList);
            this.UserListIsFiltered = false;
        }
        public bool? AllUsersAreSelected
        {
            get
            {
                // Only selectable users are checked. If none can be selected, All over an empty
                // sequence is true, so the result is true. A mix of selected and unselected users
                // gives null, the indeterminate state.
                if (_initialUserList.Where(u => u.CanBeSelected).All(u => u.IsSelected))
                {
                    return true;
                }
                if (_initialUserList.Where(u => u.CanBeSelected).All(u => !u.IsSelected))
                {
                    return false;
                }
                return null;
            }
            set
            {
                // A null value is ignored. True or false is applied to every user in the full
                // list, including users hidden by a filter and users whose CanBeSelected is false.
                if (value.HasValue)
                {
                    foreach (var user in _initialUserList)
                    {
                        user.IsSelected = value.Value;
                    }
                }
            }
        }

        /// <summary>
        /// The getter is computed from the users' selection, so a change to any user's IsSelected
        /// has to be announced through this call.
        /// </summary>
        internal void RefreshAllUsersAreSelected()
        {
            this.RaisePropertyChanged("AllUsersAreSelected");
        }
    }
}
