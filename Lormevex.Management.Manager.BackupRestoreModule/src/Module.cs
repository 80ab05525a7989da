/*
 * Ninject module that registers the backup, restore and drop-all explorer actions and binds itself
 * as the constant IShellModule, exposing its name, display name and version.
 */
using System.Reflection;
using Lormevex.Management.Manager.Common;
using Ninject.Modules;

namespace Lormevex.Management.Manager.BackupRestoreModule
{
	public class Module : NinjectModule, IShellModule
	{
		#region Implementation of IShellModule

		public override void Load()
		{
			// The actions are bound to the same interface, so resolving all
			// IDatabaseExplorerNodeAction bindings yields all three.
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerBackupAction>();
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRestoreAction>();
			Kernel.Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropAllAction>();
			Kernel.Bind<IShellModule>().ToConstant(this);
		}

		public string ModuleName { get { return "BackupRestoreModule"; } }

		public string DisplayName { get { return "LoBDb.NET Backup & Restore Module"; } }

		/// <summary>
		/// Reads the version of the executing assembly, so it follows this module's assembly
		/// version.
		/// </summary>
		public string Version { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }

		#endregion
	}
}
