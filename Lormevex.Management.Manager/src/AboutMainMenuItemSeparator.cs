/*
 * Declares a separator entry under the Help menu with empty display text. Its OrderIndex of 999
 * sits just below the 1000 of the About entry, which also names Help as its parent.
 */
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    internal class AboutMainMenuItemSeparator : MainMenuItemBase
    {
        public override string Name
        {
            get { return "AboutSeparator"; }
        }

        public override string DisplayName
        {
            get { return string.Empty; }
        }

        public override string ParentMenuName
        {
            get { return "Help"; }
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
