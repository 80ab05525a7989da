/*
 * Registers the shell's services in a Ninject kernel: explorer node types, node actions, options,
 * options and property pages, toolbar buttons, main menu items and the credentials window. Several
 * interfaces get many bindings, so they have to be resolved as whole sets through GetAll or
 * collection injection; a plain Get on one of them fails as ambiguous. The user options resolve to
 * the constant UserOptions.Default, and the domain list and explorer options are singletons, so
 * DatabaseExplorerVM's repeated IoC.Default.Get calls all reach one shared instance.
 */
using Ninject.Modules;
using Lormevex.Management.Manager.Common.Interfaces;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager {
    /// <summary>
    /// Define our btstrapper module for registering the shell related service instances.
    /// </summary>
    public class ShellModule : NinjectModule {
        /// <summary>
        /// Ninject runs this when the module is loaded into a kernel; each Bind adds a binding
        /// beside any earlier ones for the same interface rather than replacing them.
        /// </summary>
        public override void Load() {
            // Register our database explorer nodes.
            Bind<IDatabaseExplorerNode>().To<TableListDatabaseExplorerNode>();
            // Explorer node types are bound in list and item pairs; with no scope given, Ninject's
            // default transient scope creates new node objects on every resolution.
            Bind<IDatabaseExplorerNode>().To<TableDatabaseExplorerNode>();

            Bind<IDatabaseExplorerNode>().To<UserListDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<UserDatabaseExplorerNode>();

            Bind<IDatabaseExplorerNode>().To<TableColumnListDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<TableColumnDatabaseExplorerNode>();

            Bind<IDatabaseExplorerNode>().To<TableIndexListDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<TableIndexDatabaseExplorerNode>();

            Bind<IDatabaseExplorerNode>().To<UnitListDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<UnitDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<UnitUserListDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<UnitChildUnitListDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<UnitUserDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<UnitChildUnitDatabaseExplorerNode>();

            // Register explorer node actions.
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRefreshAction>();
            // These actions have no scope either, so every resolution of the action set builds
            // fresh instances.
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerConnectAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDisconnectAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerReinstallMetadataAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerEditConnectionAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerChangeCurrentUserPasswordAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerConnectAsAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDisplayPropertiesAction>();

            // Register our user options service
            Bind<IUserOptions>().ToConstant(UserOptions.Default);

            // Register our domain list options.
            Bind<IDomainListOptions>().To<DomainListOptions>().InSingletonScope();

            // Register our database explorer options.
            Bind<IDatabaseExplorerOptions>().To<DatabaseExplorerOptions>().InSingletonScope();

            // Register our options pages.
            Bind<IOptionsPage>().To<DatabaseExplorerOptionsPage>();

            // Register our property window pages.
            Bind<IPropertyWindowPage>().To<DomainGeneralPropertiesPage>();

            // Register our toolbar buttons.
            Bind<IToolbarButton>().To<SaveCurrentDocumentDesignerButton>();
            // The two toolbar buttons are reached together by resolving the IToolbarButton set.
            Bind<IToolbarButton>().To<SaveAllDocumentDesignersButton>();

            // Register our main menu items.
            Bind<IMainMenuItem>().To<DatabaseMainMenuItem>();
            // Separators are bound as IMainMenuItem too, so they arrive in the same set as the
            // real menu items.
            Bind<IMainMenuItem>().To<ExitMainMenuItem>();
            Bind<IMainMenuItem>().To<HelpMainMenuItem>();
            Bind<IMainMenuItem>().To<ExitMainMenuItemSeparator>();
            Bind<IMainMenuItem>().To<AboutProgramMainMenuItem>();
            Bind<IMainMenuItem>().To<ReportBugMainMenuItem>();
            Bind<IMainMenuItem>().To<AboutMainMenuItemSeparator>();
            Bind<IMainMenuItem>().To<ViewForumMainMenuItem>();
            Bind<IMainMenuItem>().To<ViewHelpMainMenuItem>();
            Bind<IMainMenuItem>().To<ViewHelpMainMenuItemSeparator>();
            Bind<IMainMenuItem>().To<CreateDbConnectionMainMenuItem>();
            Bind<IMainMenuItem>().To<MakeDonationMainMenuItem>();
            Bind<IMainMenuItem>().To<ToolsMainWindowMenuItem>();
            Bind<IMainMenuItem>().To<OptionsMainWindowMenuItem>();

            // Register our window services
            Bind<IUserCredentialsWindow>().To<UserCredentialsWindow>();
        }
    }
}
