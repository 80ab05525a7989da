/*
 * Explorer node for one user shown inside a role's user folder. Its data is the KeyValuePair of
 * role and user built by the role user list node. It shows the user's Name as its label and the
 * user's DisplayName as its description, and it reports permissions only when the user's domain
 * allows security changes.
 */
using System.Collections.Generic;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class RoleUserDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// DataContext is unboxed to KeyValuePair&lt;Role, User&gt;, so any other non-null value
        /// throws InvalidCastException; only Value, the user, is read here, while Key holds the
        /// role.
        /// </summary>
        private User CurrentUser
        {
            get 
            { 
                return DataContext != null ? 
                    ((KeyValuePair<Role, User>)DataContext).Value : null; 
            }
        }

        public override string Name
        {
            get { return "RoleUser"; }
        }

        public override string DisplayName
        {
            get 
            {
                return CurrentUser != null ?
                    ErrorHandler.TryExecuteDbAction(() => CurrentUser.Name, CurrentUser.Domain) : string.Empty;
            }
        }

        public override string FullDescription
        {
            get
            {
                return CurrentUser != null ?
                    ErrorHandler.TryExecuteDbAction(() => CurrentUser.DisplayName, CurrentUser.Domain) : string.Empty;
            }
        }

        public override string ParentNodeName
        {
            get { return "RoleUserList"; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/user.png"; }
        }

        public override bool HasPermissions
        {
            get { return CurrentUser != null && CurrentUser.Domain.CurrentUserCanChangeSecurity(); }
        }

        /// <summary>
        /// Refresh only re-raises the label, description and tooltip notifications; this node
        /// builds no children.
        /// </summary>
        public override void Refresh()
        {
            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("ToolTip");

            base.Refresh();
        }
    }   
}
