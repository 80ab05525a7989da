using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the child units of a unit.
    /// </summary>
    internal class UnitChildUnitListDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "UnitChildUnitList"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            get { return "Child Units"; }
        }

        /// <summary>
        /// Gets the name of the parent node of this node.
        /// </summary>
        public override string ParentNodeName
        {
            get { return "Unit"; }
        }

        /// <summary>
        /// Gets the URI of the icon of this node.
        /// </summary>
        public override string IconPath
        {
            get { return "/Images/folder.png"; }
        }

        private Unit CurrentUnit
        {
            get { return (DataContext as Unit); }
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
            if (CurrentUnit == null)
                return;

            ChildrenInternal.Clear();

            var childUnits = ErrorHandler.TryExecuteDbAction(() =>
            {
                return CurrentUnit.ChildUnits.ToList();
            }, CurrentUnit.Domain);

            if (childUnits != null)
            {
                foreach (var childUnit in childUnits.OrderBy(u => u.Name))
                {
                    // The child node gets the pair (parent unit, child unit), so its actions know
                    // which parent the child is removed from.
                    foreach (var childNode in GetChildNodeCandidates(new KeyValuePair<Unit, Unit>(CurrentUnit, childUnit)))
                        ChildrenInternal.Add(childNode);
                }
            }

            base.Refresh();
        }
    }
}
