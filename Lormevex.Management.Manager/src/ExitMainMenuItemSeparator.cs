/*
 * Declares a separator in the Database menu with empty display text and OrderIndex 999, between
 * New Connection at 1 and Exit at 1000.
 */
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    internal class ExitMainMenuItemSeparator : MainMenuItemBase
    {
        public override string Name
        {
            get { return "ExitSeparator"; }
        }

        public override string DisplayName
        {
            get { return string.Empty; }
        }

        public override string ParentMenuName
        {
            get { return "Database"; }
        }

        public override double OrderIndex
        {
            get { return 999; }
        }

        public override bool IsSeparator
        {
            get { return true; }
        }
    }
}
