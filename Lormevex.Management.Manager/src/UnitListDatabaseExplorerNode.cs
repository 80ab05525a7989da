using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using System;
using System.Linq;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents a database explorer node for the UnitList object.
    /// </summary>
    internal class UnitListDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// Gets the name of this node.
        /// </summary>
        public override String Name
        {
            get { return "UnitList"; }
        }

        /// <summary>
        /// Gets the display name of this node.
        /// </summary>
        public override String DisplayName
        {
            get { return "Units"; }
        }

        /// <summary>
        /// Gets the name of the parent node of this node.
        /// </summary>
        public override string ParentNodeName
        {
            get { return "Domain"; }
        }

        /// <summary>
        /// Gets the URI of the icon of this node.
        /// </summary>
        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/folder.png"; }
        }

        /// <summary>
        /// Gets whether the current user has permissions to manage objects of this type.
        /// </summary>
        public override Boolean HasPermissions
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the domain object.
        /// </summary>
        private Domain CurrentDomain
        {
            // The null test is redundant with "as", so a DataContext that is not a Domain also
            // yields null.
            get { return (DataContext == null) ? null : DataContext as Domain; }
        }

        /// <summary>
        /// Refreshes the node.
        /// </summary>
        public override void Refresh()
        {
            // Without a domain the existing children are kept as they are, not cleared.
            if (CurrentDomain == null)
                return;

            // clearing of collection
            ChildrenInternal.Clear();

            // loading of child nodes
            var units = ErrorHandler.TryExecuteDbAction(() =>
            {
                // ToList materialises the units inside the guarded call, so a database failure is
                // handled by ErrorHandler instead of surfacing during the loop.
                return CurrentDomain.Units.ToList();
            }, CurrentDomain);

            // A null result means the load failed, and the node is then left with no children.
            if (units != null)
            {
                // Units are shown alphabetically by name, and each unit may produce several
                // candidate child nodes.
                foreach (var unit in units.OrderBy(t => t.Name))
                {
                    var childNodes = GetChildNodeCandidates(unit);

                    foreach (var childNode in childNodes)
                        ChildrenInternal.Add(childNode);
                }
            }

            // The base refresh runs after the children are rebuilt, so it sees the new collection.
            base.Refresh();
        }

        public UnitListDatabaseExplorerNode()
        {
            
        }
    }
}
