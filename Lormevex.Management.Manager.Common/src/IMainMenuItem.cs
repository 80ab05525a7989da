using System;

namespace Lormevex.Management.Manager.Common
{
    /// <summary>
    /// A menu entry that modules contribute to the main window; entries are placed under their
    /// parent by name.
    /// </summary>
    public interface IMainMenuItem
    {
        /// <summary>
        /// Indicates wether the menu item is a separator
        /// </summary>
        bool IsSeparator { get; }

        /// <summary>
        /// The name of this menu item
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Text shown to the user, kept apart from Name, which identifies the item to others.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Name of the parent menu, null for the root elements
        /// </summary>
        string ParentMenuName { get; }

        /// <summary>
        /// Indicates the item/menu position at it's parent
        /// </summary>
        double OrderIndex { get; }

        /// <summary>
        /// The icon used for this menu item
        /// </summary>
        string IconPath { get; }

        /// <summary>
        /// Shortcut key for executing the menu item
        /// </summary>
        string InputGestureText { get; }

        /// <summary>
        /// Indicates wether there's a command connected to this menu item
        /// </summary>
        bool HasCommand { get; }
        
        /// <summary>
        /// Indicates wether the command (if exists) is allowed to be triggered
        /// </summary>
        bool CanExecute { get; }

        /// <summary>
        /// Indicates to subscribers that the CanExecute state was changed
        /// </summary>
        event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command (if exists)
        /// </summary>
        void Execute();

        /// <summary>
        /// Gives change for implementations to perform initialization
        /// </summary>
        void Initialize();
    }
}
