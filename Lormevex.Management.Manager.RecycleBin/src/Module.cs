/*
 * Registers the recycle bin feature with the Ninject container and describes it to the shell
 * through its name, display name and version.
 */
using System;
using System.Reflection;
using Ninject.Modules;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.RecycleBin
{

    /// <summary>
    /// Ninject module that registers the three recycle bin actions as IDatabaseExplorerNodeAction
    /// bindings and itself as the shell module.
    /// </summary>
    public class Module : NinjectModule, IShellModule
    {
        public override void Load()
        {
            // All three bindings to the same interface are kept, so resolving every
            // IDatabaseExplorerNodeAction yields one instance of each action.
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerOpenRecycleBinAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerOpenRecycleBinForTableAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerClearRecycleBinAction>();
            // Binding the existing instance rather than the type hands the shell this same module
            // object instead of a new one.
            Bind<IShellModule>().ToConstant(this);
        }


        public string ModuleName
        {
            get { return "RecyleBinModule"; }
        }


        public string DisplayName
        {
            get { return "LoBDb.NET Recycle Bin Module"; }
        }


        public string Version
        {
            // Read from the assembly this module is compiled into, on each access.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }
    }
}
