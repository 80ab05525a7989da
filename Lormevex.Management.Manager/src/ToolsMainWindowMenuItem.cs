/*
 * Declares the Tools menu with a null parent and OrderIndex 500, between Database at 1 and Help at
 * 1000. The Options entry names it as its parent.
 */
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    internal class ToolsMainWindowMenuItem : MainMenuItemBase
    {
        #region IMainMenuItem implementation

        public override string Name
        {
            get { return "Tools"; }
        }

        public override string DisplayName
        {
            get { return "_Tools"; }
        }

        public override string ParentMenuName
        {
            get { return null; }
        }

        public override double OrderIndex
        {
            get { return 500; }
        }

        #endregion
    }
}
