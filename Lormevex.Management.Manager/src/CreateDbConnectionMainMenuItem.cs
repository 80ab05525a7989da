/*
 * Adds a New Connection entry with OrderIndex 1 to the Database menu and binds Ctrl+N in the shell
 * to the same action. That action asks DatabaseExplorerVM.Default to register a new domain.
 */
using System.Windows.Input;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    internal class CreateDbConnectionMainMenuItem : MainMenuItemBase
    {
        public override string Name
        {
            get { return "CreateDbConnection"; }
        }

        public override string DisplayName
        {
            get { return "_New Connection..."; }
        }

        public override string ParentMenuName
        {
            get { return "Database"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        /// <summary>
        /// This text is only shown beside the entry. The working shortcut is the KeyGesture
        /// registered in Initialize, so the two must be changed together.
        /// </summary>
        public override string InputGestureText
        {
            get { return "Ctrl+N"; }
        }

        public override bool HasCommand
        {
            get { return true; }
        }

        public override string IconPath
        {
            get { return "/Images/db_add.png"; }
        }

        public override bool CanExecute
        {
            get { return true; }
        }

        public override void Initialize()
        {
            // The RelayCommand calls back into Execute and reads CanExecute each time it is
            // queried, so the key binding and the menu entry share one action.
            IoC.Default.Get<IShell>().AddKeyBinding(new KeyGesture(Key.N, ModifierKeys.Control),
                new RelayCommand(Execute, () => CanExecute));
        }

        public override void Execute()
        {
            DatabaseExplorerVM.Default.RegisterNewDomain();
        }
    }
}
