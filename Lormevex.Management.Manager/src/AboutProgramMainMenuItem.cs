/*
 * Adds an About entry to the Help menu. Its command opens the about dialog modally, owned by the
 * window the shell supplies for dialogs.
 */
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    internal class AboutProgramMainMenuItem : MainMenuItemBase
    {
        public override string Name
        {
            get { return "About"; }
        }

        public override string DisplayName
        {
            get { return "_About LoBDb.NET Manager"; }
        }

        public override string ParentMenuName
        {
            get { return "Help"; }
        }

        public override double OrderIndex
        {
            get { return 1000; }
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
            // The owner comes from the shell resolved through IoC.Default, so the dialog stays
            // above that window; ShowDialog blocks until the user closes it.
            var window = new AboutWindow {Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows};
            window.ShowDialog();
        }
    }
}
