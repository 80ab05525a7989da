/*
 * Adds a Report a Bug entry to the Help menu that hands the issue tracker address to
 * Process.Start.
 */
using System.Diagnostics;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    internal class ReportBugMainMenuItem : MainMenuItemBase
    {
        public const string IssueTrackerUrl = "http://project.example/workitem/list/basic";

        public override string Name
        {
            // Other entries refer to a menu by its Name, not its display text, so this value is
            // the key, not the label.
            get { return "SendBug"; }
        }

        public override string DisplayName
        {
            get { return "Report a _Bug"; }
        }

        public override string ParentMenuName
        {
            get { return "Help"; }
        }

        public override string IconPath
        {
            get { return "/Images/bug.png"; }
        }

        public override double OrderIndex
        {
            // OrderIndex 10 sits between the forum entry at 9 and the donation entry at 11.
            get { return 10; }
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
            // Exceptions from Process.Start are not caught here.
            Process.Start(IssueTrackerUrl);
        }
    }
}
