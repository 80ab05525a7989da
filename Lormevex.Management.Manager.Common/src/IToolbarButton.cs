using System;
using System.Windows;

namespace Lormevex.Management.Manager.Common
{
    /// <summary>
    /// A toolbar entry contributed by a module; the buttons are arranged by OrderIndex and enabled
    /// through CanExecute and CanExecuteChanged.
    /// </summary>
    public interface IToolbarButton
    {
        /// <summary>
        /// Text shown when the user hovers the mouse over the button
        /// </summary>
        string Tooltip { get; }

        /// <summary>
        /// Order at which the button will be placed on the toolbar
        /// </summary>
        double OrderIndex { get; }

        /// <summary>
        /// Content of the button
        /// </summary>
        FrameworkElement Content { get;  }

        /// <summary>
        /// Tells the button we're initialized
        /// </summary>
        void Initialize();

        /// <summary>
        /// Tells if the button can be pressed
        /// </summary>
        bool CanExecute { get; }

        /// <summary>
        /// To be called when the button is pressed
        /// </summary>
        void Execute();

        /// <summary>
        /// Triggered when CanExecute changed.
        /// </summary>
        event EventHandler CanExecuteChanged;
    }
}
