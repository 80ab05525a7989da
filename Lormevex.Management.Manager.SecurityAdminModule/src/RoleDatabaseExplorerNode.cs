/*
 * Explorer node for a single role, whose data is the Role itself as supplied by the role list
 * node. The tree label is the role's Name and the description is the role's DisplayName, both read
 * through the error handler. Refresh notifies bindings, reloads the role and rebuilds its
 * children, such as the user and child-role folders that name Role as their parent.
 */
using System;
using System.Linq;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class RoleDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// Fixed id returned as ObjectCategoryId for every role node.
        /// </summary>
        public readonly Guid RoleCategoryId = new Guid("B65A075A-2DAC-4BB3-B58C-CEFBE0C2BE9C");

        private Role CurrentRole
        {
            get
            {
                return DataContext != null ? (DataContext as Role) : null;
            }
        }

        public override string Name
        {
            get { return "Role"; }
        }

        public override string DisplayName
        {
            get
            {
                // Empty when DataContext is not a Role, since the as-cast yields null.
                return CurrentRole != null
                           ? ErrorHandler.TryExecuteDbAction(() => CurrentRole.Name, CurrentRole.Domain)
                           : string.Empty;
            }
        }
               
        public override string FullDescription
        {
            get
            {
                return CurrentRole != null
                           ? ErrorHandler.TryExecuteDbAction(() => CurrentRole.DisplayName, CurrentRole.Domain)
                           : string.Empty;
            }
        }

        public override string ParentNodeName
        {
            get { return "RoleList"; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/role.png"; }
        }

        public override bool HasPermissions
        {
            get { return CurrentRole != null && CurrentRole.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override Guid? ObjectCategoryId
        {
            get { return RoleCategoryId; }
        }

        public override void Refresh()
        {
            // These notifications make bindings to the label, description and tooltip read their
            // values again.
            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("ToolTip");

            // Children are cleared first so repeated refreshes do not add duplicate folder nodes;
            // CurrentRole.Refresh reloads the role before candidates are built from it.
            ChildrenInternal.Clear();

            if (CurrentRole != null)
                CurrentRole.Refresh();

            GetChildNodeCandidates(CurrentRole).ToList().ForEach(exNode => ChildrenInternal.Add(exNode));

            base.Refresh();
        }
    }
}
