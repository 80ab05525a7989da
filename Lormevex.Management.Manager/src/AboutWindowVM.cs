/*
 * Supplies the about dialog with three things: the version of the executing assembly, the version
 * of the assembly that defines Domain, and the shell modules loaded into IoC.Default, sorted by
 * display name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;
using Ninject.Modules;

namespace Lormevex.Management.Manager
{
    internal class AboutWindowVM : ViewModelBase
    {
        private readonly List<IShellModule> _modules = new List<IShellModule>();

        public AboutWindowVM()
        {
            // The module list is a snapshot taken once, at construction. Modules loaded later
            // appear only when a new dialog builds a new view model.
            _modules.AddRange(
                IoC.Default.GetModules().Where(m => m is IShellModule).Cast<IShellModule>().OrderBy(m => m.DisplayName));
        }

        #region Public: Properties

        public string ShellVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string WrapperVersion
        {
            get
            {
                // If no assembly is returned, the version shows as an empty string instead of
                // failing.
                var assembly = Assembly.GetAssembly(typeof (Domain));
                return assembly != null ? assembly.GetName().Version.ToString() : string.Empty;
            }
        }

        public IEnumerable<IShellModule> Modules
        {
            get { return _modules; }
        }

        #endregion
    }
}
