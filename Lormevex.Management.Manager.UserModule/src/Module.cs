/*
 * Ninject module that registers itself as a shell module, the two explorer actions, the query
 * designer options page and one shared IQueryDesignerOptions instance, and reports its name,
 * display name and version.
 */
using Lormevex.Management.Manager.Common;
using Ninject.Modules;
using System;

namespace Lormevex.Management.Manager.UserModule
{
    public class Module : NinjectModule, IShellModule
    {
        public override void Load()
        {
            Kernel.Bind<IShellModule>().ToConstant(this);

            Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerQueryTableAction>();
            Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerQueryDbAction>();

            Kernel.Bind<IOptionsPage>().To<QueryDesignerOptionsPage>();
            // Singleton scope, so every resolution returns the same options object.
            Kernel.Bind<IQueryDesignerOptions>().To<QueryDesignerOptions>().InSingletonScope();
        }

        #region IShellModule Members

        public string ModuleName
        {
            get { return "UserAdminModule"; }
        }

        public string DisplayName
        {
            get { return "LoBDb.NET User Module"; }
        }

        public string Version
        {
            // Read from the executing assembly's version on each get.
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        #endregion
    }
}
