namespace Lormevex.Management.Manager.Common
{
    using System.Windows;

    /// <summary>
    /// A window shown modally over the given owner.
    /// </summary>
    public interface IDialogWindow
    {
        /// <summary>
        /// Shows the window and returns true when the user confirmed it.
        /// </summary>
        bool ShowDialogWindow(Window owner);
    }
}
