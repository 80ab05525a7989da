/*
 * Adds an Exit entry to the Database menu that ends the whole application through
 * Application.Current.Shutdown.
 */
using System.Windows;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    internal class ExitMainMenuItem : MainMenuItemBase
    {
        public override string Name
        {
            get { return "Exit"; }
        }

        public override string DisplayName
        {
            get { return "E_xit"; }
        }

        public override string ParentMenuName
        {
            get { return "Database"; }
        }

        public override double OrderIndex
        {
            get { return 1000; }
        }

        /// <summary>
        /// This is display text only. Unlike the New Connection and View Help entries, this class
        /// registers no key binding in Initialize.
        /// </summary>
        public override string InputGestureText
        {
            get { return "Alt+F4"; }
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
            Application.Current.Shutdown();
        }
    }
}
