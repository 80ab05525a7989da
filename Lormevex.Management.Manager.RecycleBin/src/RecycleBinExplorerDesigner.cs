/*
 * Hosts the recycle bin explorer for one table as a document in the shell's designer container.
 * The constructor builds the RecycleBinExplorerDesignerUI at once, so DesignerUI only returns it
 * and Initialize has nothing left to do. The attached domain is the table's own domain.
 */
using System;
using System.Data.Odbc;
using System.Windows;
using Lormevex.Management.Manager.Common;
using Lormevex.Core;

namespace Lormevex.Management.Manager.RecycleBin
{
    /// <summary>
    /// Recycle bin explorer for the given table.
    /// </summary>
    class RecycleBinExplorerDesigner : DocumentDesignerBase
    {
        // ** members

        private readonly RecycleBinExplorerDesignerUI _designerUI;
        private readonly Table _table;
        /// <summary>
        /// A fixed id shared by every instance of this kind of designer; DesignerId returns it.
        /// </summary>
        public readonly Guid DesignerIdValue = new Guid("fa42586a-429e-4205-82f6-771cc42482c8");


        /// <summary>
        /// Default constructor.
        /// </summary>
        public RecycleBinExplorerDesigner(Table table)
        {
            if (table == null) throw new ArgumentNullException("table");

            _table = table;
            _designerUI = new RecycleBinExplorerDesignerUI(table);
        }


        // ** IDesigner interface

        public override Guid DesignerId { get { return DesignerIdValue; } }


        public override Domain AttachedDomain
        {
            get { return _table.Domain; }
        }


        public override string DisplayName
        {
            get { return "Recycle Bin Explorer"; }
        }


        public override int DocumentHashCode
        {
            // Based on this designer object, not on the table it shows.
            get { return GetHashCode(); }
        }


        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.RecycleBin;component/Images/recyclebin.png"; }
        }


        public override System.Windows.FrameworkElement DesignerUI
        {
            get { return _designerUI; }
        }


        public override void Initialize()
        {
        }
    }
}
