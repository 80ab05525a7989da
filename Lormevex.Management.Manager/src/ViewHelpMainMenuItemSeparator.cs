/*
 * Declares a separator in the Help menu. Its OrderIndex of 1.1, possible because the index is a
 * double, lies between View Help at 1 and the forum entry at 9.
 */
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    internal class ViewHelpMainMenuItemSeparator : MainMenuItemBase
    {
        public override string Name
        {
            get { return "ViewHelpSeparator"; }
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
            get { return 1.1; }
        }

        public override bool IsSeparator
        {
            get { return true; }
        }
    }
}
