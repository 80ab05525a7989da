/*
 * Declares the Help menu, named as parent by the help, forum, bug report, donation and about
 * entries. It has a null parent and OrderIndex 1000.
 */
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    internal class HelpMainMenuItem : MainMenuItemBase
    {
        public override string Name
        {
            get { return "Help"; }
        }

        public override string DisplayName
        {
            get { return "_Help"; }
        }

        public override string ParentMenuName
        {
            get { return null; }
        }

        public override double OrderIndex
        {
            get { return 1000; }
        }
    }
}
