/*
 * Edits one enum member of a column. The constructor copies the member's stored value and display
 * name into pending fields, and the Value and DisplayName setters change only those fields. Save
 * writes the pending fields back to the member. Reads and writes of the stored member go through
 * ErrorHandler.TryExecuteDbAction with the member's Domain. HasUnsavedChanges compares pending
 * values against stored ones, and Refresh reloads the pending fields, discarding any edits.
 */
using System;
using System.Linq;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal class EnumMemberVM : ViewModelBase
    {
        /// <summary>
        /// The stored member is never replaced, so every comparison and the final write target the
        /// same object.
        /// </summary>
        private readonly EnumMember _member;

        /// <summary>
        /// These pending values are edited by the UI and differ from the stored member until Save
        /// or Refresh runs.
        /// </summary>
        private int _memberValue;
        private string _memberDisplayName;

        public EnumMemberVM(EnumMember enumMember)
        {
            if (enumMember == null)
            {
                throw new ArgumentNullException("enumMember");
            }

            _member = enumMember;
            PopulateMemberProperties();
        }

        public EnumMember EnumMember { get { return _member; } }

        public string FullDisplayName
        {
            get
            {
                // The text is built from the stored Value and DisplayName, not the pending ones,
                // so it shows the saved state. For example, value 5 with label "Red" gives "5 -
                // Red", and a null or empty label gives just "5".
                var fullName = ErrorHandler.TryExecuteDbAction(
                    () => !String.IsNullOrEmpty(_member.DisplayName)
                        ? String.Format("{0} - {1}", _member.Value, _member.DisplayName)
                        : String.Format("{0}", _member.Value), _member.Domain);

                if (IsDefaultColumnValue)
                {
                    fullName += " (default)";
                }

                return fullName;
            }
        }

        public bool AllFieldsAreValid
        {
            get
            {
                // The pending value is valid when it is unchanged, or when no member of the same
                // column already has it. Example: the column holds 1, 2 and 3 and this member is
                // 2; pending 3 is invalid and pending 4 is valid. The first test is needed because
                // the column's members include this one, so its own stored value would otherwise
                // collide.
                return
                    _memberValue == ErrorHandler.TryExecuteDbAction(() => _member.Value, _member.Domain)
                    || ErrorHandler.TryExecuteDbAction(() => _member.Column.Members.Any(m => m.Value == _memberValue) == false, _member.Domain);
            }
        }

        public bool HasUnsavedChanges
        {
            get
            {
                if (_memberValue != ErrorHandler.TryExecuteDbAction(() => _member.Value, _member.Domain))
                {
                    return true;
                }

                // This uses plain string inequality, so changing a null label to an empty one
                // counts as a change.
                if (_memberDisplayName != ErrorHandler.TryExecuteDbAction(() => _member.DisplayName, _member.Domain))
                {
                    return true;
                }

                return false;
            }
        }

        #region PROPERTIES

        public int Value
        {
            get { return _memberValue; }
            set
            {
                // Skipping equal values keeps the HasUnsavedChanges and FullDisplayName
                // notifications from firing when nothing changed.
                if (_memberValue == value) return;

                _memberValue = value;
                RaisePropertyChanged("Value");
                RaisePropertyChanged("HasUnsavedChanges");
                RaisePropertyChanged("FullDisplayName");
            }
        }

        /// <summary>
        /// Gets or sets a label for this enum constant. The label does not need to be unique within
        /// the scope of the parent column. This value can be null or empty.
        /// </summary>
        public string DisplayName
        {
            get { return _memberDisplayName; }
            set
            {
                if (_memberDisplayName == value) return;

                _memberDisplayName = value;
                RaisePropertyChanged("DisplayName");
                RaisePropertyChanged("HasUnsavedChanges");
                RaisePropertyChanged("FullDisplayName");
            }
        }

        public bool IsDefaultColumnValue
        {
            // A null column default never matches, so no member gets the default suffix in
            // FullDisplayName.
            get { return ErrorHandler.TryExecuteDbAction(() => _member.Column.DefaultValue == _member.Value && _member.Column.DefaultValue.HasValue, _member.Domain); }
        }

        #endregion

        private void PopulateMemberProperties()
        {
            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    _memberValue = _member.Value;
                    _memberDisplayName = _member.DisplayName;
                },
                _member.Domain);

            RaisePropertyChanged("Value");
            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("FullDisplayName");
            RaisePropertyChanged("FontWeight");
        }

        public void Save()
        {
            // An invalid pending value is left in place and nothing is written; HasUnsavedChanges
            // stays true afterwards.
            if (!AllFieldsAreValid) return;

            ErrorHandler.TryExecuteDbAction(
                () =>
                {
                    _member.Value = _memberValue;
                    _member.DisplayName = _memberDisplayName;
                },
                _member.Domain);

            RaisePropertyChanged("Value");
            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("FullDisplayName");
            RaisePropertyChanged("FontWeight");
            RaisePropertyChanged("HasUnsavedChanges");
        }

        /// <summary>
        /// Overwrites any pending edits with the member's stored values.
        /// </summary>
        public void Refresh()
        {
            PopulateMemberProperties();
        }
    }
}
