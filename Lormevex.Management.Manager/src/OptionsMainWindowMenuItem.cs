/*
 * Adds an Options entry to the Tools menu. It opens the options dialog modally, owned by the
 * shell's dialog owner window.
 */
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    internal class OptionsMainWindowMenuItem : MainMenuItemBase
    {
        #region IMainMenuItem implementation

        public override string Name
        {
            get { return "Options"; }
        }

        public override string DisplayName
        {
            get { return "_Options..."; }
        }

        public override string ParentMenuName
        {
            get { return "Tools"; }
        }

        public override double OrderIndex
        {
            // With OrderIndex 1000 and a Tools parent, it uses the same value that About and Exit
            // use under their own menus.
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

        #endregion

        #region MainMenuItemBase implementation

        public override void Execute()
        {
            // ShowDialog blocks until the dialog closes. The result is not read here; saving
            // happens inside the dialog's Save handler before the dialog closes.
            var window = new OptionsWindow {Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows};
            window.ShowDialog();
        }

        #endregion
    }
}
