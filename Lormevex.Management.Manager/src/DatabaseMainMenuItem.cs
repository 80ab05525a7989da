/*
 * Declares the Database menu, whose Name is the value that the New Connection, exit separator and
 * Exit entries give as ParentMenuName. Its own parent is null.
 */
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    internal class DatabaseMainMenuItem : MainMenuItemBase
    {
        public override string Name
        {
            get { return "Database"; }
        }

        public override string DisplayName
        {
            get { return "_Database"; }
        }

        public override string ParentMenuName
        {
            get { return null; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }
    }
}
