/*
 * Ninject module that wires the schema administration features into the shell. Load registers
 * thirteen explorer node actions and three property pages, each as another binding of the same
 * interface, so a consumer asking for all implementations receives every one. It also registers
 * this instance as the IShellModule. The IShellModule members identify the module by a fixed name
 * and display name, and read the version from the assembly.
 */
using System;
using Lormevex.Management.Manager.Common;
using Ninject.Modules;
using System.Reflection;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	public class Module : NinjectModule, IShellModule
	{
		public override void Load()
		{
			// Bindings to the same interface accumulate rather than replace each other, so
			// removing one line unregisters only that action.
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerAddTableAction>();
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropTableAction>();
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDesignTableAction>();
            Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRenameTableAction>();
            Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRenameTableColumnAction>();

			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropTableColumnAction>();
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropTableIndexAction>();
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerAddTableIndexAction>();
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerAddTableColumnAction>();

			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropAllTablesAction>();
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropAllTableColumnsAction>();
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropAllTableIndexesAction>();
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDeleteAllDataAction>();

			Kernel.Bind<IPropertyWindowPage>().To<TableGeneralPropertyPage>();
			Kernel.Bind<IPropertyWindowPage>().To<TableColumnGeneralPropertyPage>();
			Kernel.Bind<IPropertyWindowPage>().To<DomainRecycleBinPropertyPage>();

			// ToConstant hands out this same Module instance instead of letting the kernel
			// construct a new one.
			Kernel.Bind<IShellModule>().ToConstant(this);
		}

		#region IShellModule Members

		public string ModuleName
		{
			get { return "SchemaAdminModule"; }
		}

		public string DisplayName
		{
			get { return "LoBDb.NET Schema Administrator Module"; }
		}

		public string Version
		{
			// Reads the version of the assembly containing this code, so the reported value
			// follows the assembly's metadata rather than a literal.
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}

		#endregion
	}
}
