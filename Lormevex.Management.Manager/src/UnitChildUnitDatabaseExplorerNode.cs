using System;
using System.Collections.Generic;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for a child unit; its DataContext is the pair
    /// (parent unit, child unit).
    /// </summary>
    internal class UnitChildUnitDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        private Unit CurrentChildUnit
        {
            get { return (DataContext == null) ? null : ((KeyValuePair<Unit, Unit>)DataContext).Value; }
        }

        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "UnitChildUnit"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            get
            {
                if (CurrentChildUnit == null)
                    return String.Empty;

                return ErrorHandler.TryExecuteDbAction(() => CurrentChildUnit.Name, CurrentChildUnit.Domain);
            }
        }

        public override string FullDescription
        {
            get
            {
                if (CurrentChildUnit == null)
                    return String.Empty;

                return ErrorHandler.TryExecuteDbAction(() => CurrentChildUnit.DisplayName, CurrentChildUnit.Domain);
            }
        }

        /// <summary>
        /// Gets the name of the parent node of this node.
        /// </summary>
        public override string ParentNodeName
        {
            get { return "UnitChildUnitList"; }
        }

        /// <summary>
        /// Gets the URI of the icon of this node.
        /// </summary>
        public override string IconPath
        {
            get { return "/Images/unit.png"; }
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
            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("ToolTip");

            base.Refresh();
        }
    }
}
