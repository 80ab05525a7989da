using System;
using System.Collections.Generic;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the UnitUser object.
    /// </summary>
    internal class UnitUserDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        private User CurrentUser
        {
            // DataContext is expected to be the unit and user pair built by the user list node,
            // and the cast throws if it holds anything else.
            get { return (DataContext == null) ? null : ((KeyValuePair<Unit, User>)DataContext).Value; }
        }

        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "UnitUser"; }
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

                // The name is read through ErrorHandler because it may hit the database, and the
                // user's domain is passed to it.
                return ErrorHandler.TryExecuteDbAction(() =>
                {
                    return CurrentUser.Name;
                }, CurrentUser.Domain);
            }
        }

        public override string FullDescription
        {
            get
            {
                if (CurrentUser == null)
                    return String.Empty;

                // FullDescription uses the user's display name, while DisplayName uses the login
                // name.
                return ErrorHandler.TryExecuteDbAction(() =>
                {
                    return CurrentUser.DisplayName;
                }, CurrentUser.Domain);
            }
        }

        /// <summary>
        /// Gets the name of the parent node of this node.
        /// </summary>
        public override string ParentNodeName
        {
            get { return "UnitUserList"; }
        }

        /// <summary>
        /// Gets the URI of the icon of this node.
        /// </summary>
        public override string IconPath
        {
            get { return @"/Images/user.png"; }
        }

        /// <summary>
        /// Gets whether the current user has permissions to manage objects of this type.
        /// </summary>
        public override Boolean HasPermissions
        {
            get { return true; }
        }

        /// <summary>
        /// Refreshes the node.
        /// </summary>
        public override void Refresh()
        {
            // updating the display properties
            RaisePropertyChanged("DisplayName");
            // The tree binds these property names, so they are raised again to re-read the
            // possibly changed user data.
            RaisePropertyChanged("Description");
            RaisePropertyChanged("ToolTip");

            // There is no child collection here; the base refresh handles the rest.
            base.Refresh();
        }
    }
}
