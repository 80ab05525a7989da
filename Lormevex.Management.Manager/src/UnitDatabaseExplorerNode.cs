/*
 * Presents a Unit as a node in a database explorer tree. The node takes its Unit from DataContext
 * and gives a fixed name, parent node name, icon and category id. Text shown for the unit is read
 * through ErrorHandler.TryExecuteDbAction with the unit's Domain. Refresh raises change notices,
 * reloads the unit and rebuilds the children from GetChildNodeCandidates before the base refresh
 * runs.
 */
namespace Lormevex.Management.Manager
{
    using Lormevex.Management.Manager.Common;
    using Lormevex.Core;
    using System;

    internal class UnitDatabaseExplorerNode:DatabaseExplorerNodeBase
    {
        public readonly Guid UnitCategoryId = new Guid("0bc49f1b-0c07-4a5e-8b90-394e0c6cc039");

        /// <summary>
        /// Null whenever DataContext is not a Unit, so each member that uses the unit checks it
        /// first.
        /// </summary>
        private Unit CurrentUnit
        {
            get
            {
                return DataContext as Unit;
            }
        }

        public override string Name
        {
            get
            {
                return "Unit";
            }
        }

        public override string DisplayName
        {
            get
            {
                if (CurrentUnit == null)
                    return string.Empty;

                return Common.ErrorHandler.TryExecuteDbAction<string>(delegate { return CurrentUnit.Name; }, CurrentUnit.Domain);
            }
        }

        public override string FullDescription
        {
            get
            {
                if (CurrentUnit == null)
                    return string.Empty;

                // Uses the unit's DisplayName, while the node's DisplayName uses the unit's Name.
                return Common.ErrorHandler.TryExecuteDbAction<string>(delegate { return CurrentUnit.DisplayName; }, CurrentUnit.Domain);
            }
        }

        public override string ParentNodeName
        {
            get
            {
                return "UnitList";
            }
        }

        public override string IconPath
        {
            get
            {
                return "/Images/unit.png";
            }
        }

        public override bool HasPermissions
        {
            get
            {
                return true;
            }
        }

        public override Guid? ObjectCategoryId
        {
            get
            {
                return UnitCategoryId;
            }
        }

        public override void Refresh()
        {
            if (CurrentUnit == null)
                return;

            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("ToolTip");

            // Children are cleared first, so the list holds only candidates found after the unit
            // reloads.
            ChildrenInternal.Clear();

            if (CurrentUnit != null)
                CurrentUnit.Refresh();

            foreach (IDatabaseExplorerNode node in GetChildNodeCandidates(CurrentUnit))
                ChildrenInternal.Add(node);

            // The base refresh runs last, after the children are rebuilt.
            base.Refresh();
        }
    }
}
