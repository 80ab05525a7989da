/*
 * Adds a donation entry to the Help menu. When chosen, it passes a fixed donation page address to
 * Process.Start.
 */
using System.Diagnostics;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    internal class MakeDonationMainMenuItem : MainMenuItemBase
    {
        public const string DonationPageUrl = "https://www.paypal.com/?hosted_button_id=YOUR_BUTTON_ID&cmd=_s-xclick";

        public override string Name
        {
            get { return "MakeDonation"; }
        }

        public override string DisplayName
        {
            get { return "Make a _Donation"; }
        }

        public override string ParentMenuName
        {
            get { return "Help"; }
        }

        public override string IconPath
        {
            get { return "/Images/donate.png"; }
        }

        /// <summary>
        /// OrderIndex 11 follows the forum entry at 9 and the bug report entry at 10, which share
        /// the same Help parent.
        /// </summary>
        public override double OrderIndex
        {
            get { return 11; }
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
            // Any exception from Process.Start, such as when nothing can open the address, passes
            // to the caller.
            Process.Start(DonationPageUrl);
        }
    }
}
