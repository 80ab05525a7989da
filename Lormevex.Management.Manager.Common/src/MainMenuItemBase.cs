using System;

namespace Lormevex.Management.Manager.Common
{
    /// <summary>
    /// Base implementation of a main menu item.
    /// </summary>
    public abstract class MainMenuItemBase : IMainMenuItem
    {
        /// <summary>
        /// Gets whether the item is a separator.
        /// </summary>
        public virtual bool IsSeparator
        {
            // Items are ordinary entries unless a derived class overrides this.
            get { return false; }
        }

        /// <summary>
        /// Gets the item's icon path.
        /// </summary>
        public virtual string IconPath
        {
            // The string defaults are empty rather than null, so derived items that skip these
            // overrides never return null.
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the text to display for the input gesture.
        /// </summary>
        public virtual string InputGestureText
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the name of the item.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the display name for the item.
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Gets the parent menu name.
        /// </summary>
        public abstract string ParentMenuName { get; }

        /// <summary>
        /// Gets the order index used for sorting children within their parent.
        /// </summary>
        public abstract double OrderIndex { get; }

        /// <summary>
        /// Initializes the item.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Gets whether the item has a command tied to it.
        /// </summary>
        public virtual bool HasCommand
        {
            // HasCommand and CanExecute both default to false, so an item that overrides Execute
            // must also override both to report a runnable command.
            get { return false; }
        }

        /// <summary>
        /// Gets whether the item can execute its command.
        /// </summary>
        public virtual bool CanExecute
        {
            // Unlike ToolbarButtonBase, which defaults CanExecute to true, menu items start out
            // not executable.
            get { return false; }
        }

        /// <summary>
        /// Occurs when the item's command's <see cref="System.Windows.Input.ICommand.CanExecuteChanged" /> event is raised.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the item's command.
        /// </summary>
        public virtual void Execute()
        {
        }
    }
}
