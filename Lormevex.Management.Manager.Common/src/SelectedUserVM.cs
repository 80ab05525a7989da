namespace Lormevex.Management.Manager.Common
{
    using Lormevex.Core;
    using System;

    /// <summary>
    /// Represents a user which can be selected via <see cref="UserSelectionWindow"/>.
    /// </summary>
    internal class SelectedUserVM : ViewModelBase
    {
        #region Private fields

        /// <summary>
        /// The parent is told after every real selection change so it can recompute its aggregate
        /// selection state.
        /// </summary>
        private readonly UserSelectionWindowVM _parentVM;
        private readonly User _user;
        private bool _isSelected;
        /// <summary>
        /// Starts true, so a user is selectable until something turns it off.
        /// </summary>
        private bool _canBeSelected = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Initalizes a new instance of the <see cref="SelectedUserVM"/> class.
        /// </summary>
        /// <param name="parentVM">A parent <see cref="UserSelectionWindowVM"/>.</param>
        /// <param name="user">A user that this <see cref="SelectedUserVM"/> wraps.</param>
        public SelectedUserVM(UserSelectionWindowVM parentVM, User user)
        {
            if (parentVM == null)
                throw new ArgumentNullException("parentVM");
            if (user == null)
                throw new ArgumentNullException("user");

            _parentVM = parentVM;
            _user = user;
        }

        #endregion
        
        #region Public properties

        public User User
        {
            get { return _user; }
        }

        /// <summary>
        /// Gets the User's name from the current domain.
        /// </summary>
        public string UserName
        {
            get
            {
                // Any handled database error shows a dialog and yields null here, so bindings get
                // an empty name rather than an exception.
                return ErrorHandler.TryExecuteDbAction(() => _user.Name, _user.Domain);
            }
        }

        /// <summary>
        /// Gets the User's display name from the current domain.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return ErrorHandler.TryExecuteDbAction(() => _user.DisplayName, _user.Domain);
            }
        }
        
        /// <summary>
        /// Gets or sets whether this user has been selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // A user that cannot be selected keeps its current IsSelected value, even if it
                // was true before selection was disabled.
                if (!CanBeSelected) // user can not be selected
                    return;
                // Skipping unchanged values avoids redundant change notifications and needless
                // parent refreshes.
                if (_isSelected == value) // value has not been changed
                    return;

                _isSelected = value;

                // The property is raised before the parent refresh, so the parent reads the new
                // value.
                RaisePropertyChanged("IsSelected");

                // tells the parent VM that the property value was changed
                _parentVM.RefreshSomeUsersAreSelected();
                _parentVM.RefreshAllUsersAreSelected();
            }
        }

        /// <summary>
        /// Gets or sets whether this user can be selected.
        /// </summary>
        public bool CanBeSelected
        {
            get { return _canBeSelected; }
            set
            {
                if (_canBeSelected == value)
                    return;

                // Changing this does not clear IsSelected; a selected user stays selected when it
                // becomes unselectable.
                _canBeSelected = value;

                RaisePropertyChanged("CanBeSelected");
            }
        }

        #endregion
    }
}
