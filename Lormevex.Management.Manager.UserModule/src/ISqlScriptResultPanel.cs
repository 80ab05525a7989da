/*
 * Contract for a result panel that exposes a header string and a WPF element.
 */
using System.Windows;

namespace Lormevex.Management.Manager.UserModule
{
  internal interface ISqlScriptResultPanel
  {
    string Header { get; }
    FrameworkElement UI { get; }
  }
}
