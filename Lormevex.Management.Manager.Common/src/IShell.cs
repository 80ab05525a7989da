using System;
using System.Windows;
using System.Windows.Input;

namespace Lormevex.Management.Manager.Common
{
    /// <summary>
    /// The main window as seen by modules; it offers key bindings, a dialog owner and the tabbed
    /// designer area.
    /// </summary>
    public interface IShell
    {
        /// <summary>
        /// Add a key binding that will be triggered during the application processing window
        /// messages
        /// </summary>
        /// <param name="gesture">Shortcut</param>
        /// <param name="command">Command to be triggered</param>
        void AddKeyBinding(KeyGesture gesture, ICommand command);

        /// <summary>
        /// Provides the owner for dialogs.
        /// </summary>
        Window OwnerForDialogWindows { get; }

        /// <summary>
        /// A container where multiple items can be placed and shown as tabs.
        /// </summary>
        IDesignerContainer DesignerContainer { get; }

        /// <summary>
        /// Returns the Version of the shell and it's main module
        /// </summary>
        String Version { get; }
        
    }
}
