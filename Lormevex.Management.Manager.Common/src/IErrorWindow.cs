/*
 * Declares a dialog window that also carries a settable error message.
 */
namespace Lormevex.Management.Manager.Common
{
    public interface IErrorWindow : IDialogWindow
    {
        string ErrorMessage { get; set; }
    }
}
