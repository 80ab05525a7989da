/*
 * Adds a View Help entry to the Help menu and binds F1 in the shell to the same action, which
 * passes the address held in IssueTrackerUrl to Process.Start. It has OrderIndex 1, the lowest
 * among the Help entries.
 */
using System.Diagnostics;
using System.Windows.Input;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    internal class ViewHelpMainMenuItem : MainMenuItemBase
    {
        public const string IssueTrackerUrl = "http://project.example/documentation";

        public override string Name
        {
            get { return "ViewHelp"; }
        }

        public override string DisplayName
        {
            get { return "_View Help"; }
        }

        public override string ParentMenuName
        {
            get { return "Help"; }
        }

        public override string IconPath
        {
            get { return "/Images/help.png"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        /// <summary>
        /// This is display text only; the working key is the F1 gesture registered in Initialize.
        /// </summary>
        public override string InputGestureText
        {
            get { return "F1"; }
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
            // Exceptions from Process.Start pass to the caller, including through the F1 binding.
            Process.Start(IssueTrackerUrl);
        }

        public override void Initialize()
        {
            // A function key can form a KeyGesture with no modifier, unlike letter keys, which
            // need one.
            IoC.Default.Get<IShell>().AddKeyBinding(new KeyGesture(Key.F1),
                new RelayCommand(Execute, () => CanExecute));
        }
    }
}
