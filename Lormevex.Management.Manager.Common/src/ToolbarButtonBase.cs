using System;
using System.Windows;

namespace Lormevex.Management.Manager.Common
{
    /// <summary>
    /// A toolbar button implementation.
    /// </summary>
    public abstract class ToolbarButtonBase : IToolbarButton
    {
        /// <summary>
        /// Gets the tooltip of the button.
        /// </summary>
        public abstract string Tooltip { get; }

        /// <summary>
        /// Gets the order index used for sorting in the toolbar.
        /// </summary>
        public abstract double OrderIndex { get; }

        /// <summary>
        /// Gets the content to display in the toolbar.
        /// </summary>
        public abstract FrameworkElement Content { get; }

        /// <summary>
        /// Gets whether the item can execute.
        /// </summary>
        public virtual bool CanExecute
        {
            // Buttons default to executable; override this together with RaiseCanExecuteChanged
            // when the answer can change.
            get { return true; }
        }

        /// <summary>
        /// Occurs when the item's command's <see cref="System.Windows.Input.ICommand.CanExecuteChanged" /> event is raised.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raises the <see cref="CanExecuteChanged" /> event.
        /// </summary>
        protected void RaiseCanExecuteChanged()
        {
            // A field-like event can only be invoked inside its declaring class, so derived
            // buttons call this method to signal that CanExecute changed. With no subscribers
            // nothing is raised.
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Executes the menu item.
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Initializes the item.
        /// </summary>
        public virtual void Initialize()
        {
        }
    }
}
