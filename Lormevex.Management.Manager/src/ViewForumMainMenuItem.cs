/*
 * Adds a forum entry to the Help menu that hands the forum address to Process.Start.
 */
using System.Diagnostics;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    internal class ViewForumMainMenuItem : MainMenuItemBase
    {
        public const string ForumUrl = "http://project.example/discussions";

        public override string Name
        {
            get { return "ViewForum"; }
        }

        public override string DisplayName
        {
            get { return "LoBDb.NET _Forum"; }
        }

        public override string ParentMenuName
        {
            get { return "Help"; }
        }

        public override string IconPath
        {
            get { return "/Images/forum.png"; }
        }

        public override double OrderIndex
        {
            // OrderIndex 9 lies between the help separator at 1.1 and the bug report entry at 10.
            get { return 9; }
        }

        public override bool HasCommand
        {
            get { return true; }
        }

        public override bool CanExecute
        {
            get { return true; }
        }

        public override void Execute()
        {
            // Exceptions from Process.Start, such as when nothing can open the address, are not
            // caught here.
            Process.Start(ForumUrl);
        }
    }
}
