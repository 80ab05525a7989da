using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the User object.
    /// </summary>
    internal class UserDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// The category of the user property pages.
        /// </summary>
        public readonly Guid UserCategoryId = new Guid("c5d03843-cffd-47ca-a2d8-3949122ac2e3");

        private User CurrentUser
        {
            get { return (DataContext as User); }
        }

        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "User"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            get
            {
                if (CurrentUser == null)
                    return String.Empty;

                return ErrorHandler.TryExecuteDbAction(() => CurrentUser.Name, CurrentUser.Domain);
            }
        }

        public override string FullDescription
        {
            get
            {
                if (CurrentUser == null)
                    return String.Empty;

                return ErrorHandler.TryExecuteDbAction(() => CurrentUser.DisplayName, CurrentUser.Domain);
            }
        }

        /// <summary>
        /// Gets the name of the parent node of this node.
        /// </summary>
        public override string ParentNodeName
        {
            get { return "UserList"; }
        }

        /// <summary>
        /// Gets the URI of the icon of this node.
        /// </summary>
        public override string IconPath
        {
            get { return "/Images/user.png"; }
        }

        public override Boolean HasPermissions
        {
            get { return CurrentUser != null && CurrentUser.Domain.CurrentUserCanChangeSecurity(); }
        }

        public override Guid? ObjectCategoryId
        {
            get { return UserCategoryId; }
        }

        /// <summary>
        /// Refreshes the node.
        /// </summary>
        public override void Refresh()
        {
            if (CurrentUser != null)
                CurrentUser.Refresh();

            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("ToolTip");

            base.Refresh();
        }
    }
}
