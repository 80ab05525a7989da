/*
 * A view model for one data action's access level among a principal's table permissions. It turns
 * that level into an icon URI, a long label and a short label for binding. All three are computed
 * on each read from DataAction and AccessLevel, so setting AccessLevel is enough to refresh them.
 * A null level means no permission and has its own icon and wording.
 */
using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class PrincipalTablePermissionVM : ViewModelBase
    {
        /// <summary>
        /// Fixed at construction; of the derived properties, only DisplayName reads it.
        /// </summary>
        public DataAction DataAction { get; private set; }

        /// <summary>
        /// Null stands for no permission on this action.
        /// </summary>
        private AccessLevel? _accessLevel;

        /// <summary>
        /// Settable so the owning set can update the shown level in place after a grant or revoke,
        /// instead of swapping in a new instance the bindings would have to pick up; the icon and
        /// labels that derive from it are raised as changed too.
        /// </summary>
        public AccessLevel? AccessLevel
        {
            get { return _accessLevel; }
            set
            {
                // The value is stored before the notifications go out, so handlers that read
                // IconPath or either label see the new level.
                _accessLevel = value;
                RaisePropertyChanged("AccessLevel");
                RaisePropertyChanged("IconPath");
                RaisePropertyChanged("DisplayName");
                RaisePropertyChanged("ShortDisplayName");
            }
        }

        public PrincipalTablePermissionVM(DataAction dataAction, AccessLevel? accessLevel)
        {
            DataAction = dataAction;
            // This goes through the setter, so the change notifications fire during construction
            // as well.
            AccessLevel = accessLevel;
        }

        public string IconPath
        {
            get
            {
                // These are pack URIs into this assembly's Images folder. A level outside the six
                // cases falls through to an empty string, so no image path is given.
                if (AccessLevel == null) return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/empty_permission.png";

                switch (AccessLevel)
                {
                    case Core.AccessLevel.All:
                        return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/full_permission.png";

                    case Core.AccessLevel.ChildAndParentUnits:
                        return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/up_down_permission.png";

                    case Core.AccessLevel.ChildUnits:
                        return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/down_unit_permission.png";

                    case Core.AccessLevel.Own:
                        return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/user.png";

                    case Core.AccessLevel.ParentUnits:
                        return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/up_unit_permission.png";

                    case Core.AccessLevel.Unit:
                        return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/unit_permission.png";
                }

                return string.Empty;
            }
        }

        public string DisplayName
        {
            get
            {
                // Any DataAction other than the four listed leaves the word empty, so the label
                // then reads "No  permission" with a doubled space.
                string action = string.Empty;
                switch (DataAction)
                {
                    case DataAction.Select:
                        action = "Select";
                        break;
                    case DataAction.Insert:
                        action = "Insert";
                        break;
                    case DataAction.Update:
                        action = "Update";
                        break;
                    case DataAction.Delete:
                        action = "Delete";
                        break;
                }

                // The action word is lower-cased only here, so DataAction.Insert with a null level
                // gives "No insert permission".
                if (AccessLevel == null) return string.Format("No {0} permission", action.ToLower());

                // With a level set, the word keeps its capital: Update with ChildUnits gives
                // "Update child unit rows permission", and Select with Unit gives "Select own unit
                // rows permission".
                switch (AccessLevel)
                {
                    case Core.AccessLevel.All:
                        return string.Format("{0} all rows permission", action);

                    case Core.AccessLevel.ChildAndParentUnits:
                        return string.Format("{0} own, child and parent unit rows permission", action);

                    case Core.AccessLevel.ChildUnits:
                        return string.Format("{0} child unit rows permission", action);

                    case Core.AccessLevel.Own:
                        return string.Format("{0} own rows permission", action);

                    case Core.AccessLevel.ParentUnits:
                        return string.Format("{0} parent unit rows permission", action);

                    case Core.AccessLevel.Unit:
                        return string.Format("{0} own unit rows permission", action);
                }

                return string.Empty;
            }
        }

        public string ShortDisplayName
        {
            get
            {
                // Covers the same levels as DisplayName but without the action word. A level
                // outside the six cases gives an empty string.
                if (AccessLevel == null) return "No permission";

                switch (AccessLevel)
                {
                    case Core.AccessLevel.All:
                        return "All rows";

                    case Core.AccessLevel.ChildAndParentUnits:
                        return "Child and parent units";

                    case Core.AccessLevel.ChildUnits:
                        return "Child units";

                    case Core.AccessLevel.Own:
                        return "Own rows";

                    case Core.AccessLevel.ParentUnits:
                        return "Parent units";

                    case Core.AccessLevel.Unit:
                        return "Unit rows";
                }

                return string.Empty;
            }
        }
    }
}
