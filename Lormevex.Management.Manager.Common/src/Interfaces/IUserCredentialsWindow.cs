/*
 * Declares a dialog window that holds a settable Lormevex.Core domain configuration.
 */
using Lormevex.Core;

namespace Lormevex.Management.Manager.Common.Interfaces
{
    public interface IUserCredentialsWindow : IDialogWindow
    {
        DomainConfiguration DomainConfig { get; set; }
    }
}
