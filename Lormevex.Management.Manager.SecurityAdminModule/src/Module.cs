/*
 * Registers the security-administration pieces of the manager shell with Ninject. These are
 * explorer node types for roles, role users and child roles; node actions for users, roles, role
 * membership, units, unit membership and permission design; and property pages for tables, users,
 * roles and units. Load only records bindings, and the kernel creates the bound types later when
 * something resolves the interface. The module also registers itself as an IShellModule, reporting
 * a fixed name, a display name and the version of its own assembly.
 */
using System;
using System.Reflection;
using Lormevex.Management.Manager.Common;
using Ninject.Modules;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    public class Module : NinjectModule, IShellModule
    {
        /// <summary>
        /// Ninject calls Load when the module is loaded into a kernel. Repeated Bind calls on one
        /// interface add bindings rather than replace them, so resolving all IDatabaseExplorerNode
        /// or IDatabaseExplorerNodeAction instances yields every type listed here.
        /// </summary>
        public override void Load()
        {
            // Database Explorer Nodes
            Bind<IDatabaseExplorerNode>().To<RoleListDatabaseExplorerNode>();
            // The node types link into a tree through the Name and ParentNodeName strings they
            // return: RoleList sits under Domain, Role under RoleList, RoleUserList and
            // RoleChildRoleList under Role, and RoleUser under RoleUserList.
            Bind<IDatabaseExplorerNode>().To<RoleDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<RoleUserListDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<RoleUserDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<RoleChildRoleListDatabaseExplorerNode>();
            Bind<IDatabaseExplorerNode>().To<RoleChildRoleDatabaseExplorerNode>();

			// Database Explorer Node Actions                                              
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerAddUserAction>();
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropAllUsersAction>();
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropUserAction>();
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerSetUserPasswordAction>();

			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropAllRolesAction>();
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerAddRoleAction>();
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropRoleAction>();
			
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerAddUserInRoleAction>();
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRemoveAllRoleUsersActions>();
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRemoveUserFromRoleAction>();
			
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerAddRoleInRoleAction>();
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRemoveAllRoleChildRolesAction>();
			Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRemoveRoleChildRoleAction>();

            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerAddUnitAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropAllUnitsAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDropUnitAction>();

            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerAddUserInUnitAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRemoveAllUnitUsersAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRemoveUserFromUnitAction>();

            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerAddUnitInUnitAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRemoveChildUnitAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerRemoveAllChildUnitsAction>();

            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDesignRolePermissionsAction>();
            Bind<IDatabaseExplorerNodeAction>().To<DatabaseExplorerDesignUserPermissionsAction>();

            // Property Window Pages
            Bind<IPropertyWindowPage>().To<TableSecurityPropertyPage>();
			Bind<IPropertyWindowPage>().To<UserGeneralPropertyPage>();
			Bind<IPropertyWindowPage>().To<RoleGeneralPropertyPage>();
            Bind<IPropertyWindowPage>().To<UnitGeneralPropertyPage>();

            // Binding the module instance as a constant means this binding returns this same
            // object rather than constructing a new one.
            Bind<IShellModule>().ToConstant(this);
        }

        #region IShellModule Members

        /// <summary>
        /// ModuleName is a fixed identifier, separate from the human-readable DisplayName below.
        /// </summary>
        public string ModuleName
        {
            get { return "SecurityAdminModule"; }
        }

        public string DisplayName
        {
            get { return "LoBDb.NET Security Configuration Module"; }
        }

        public string Version
        {
            // Read from the metadata of the assembly containing this code and formatted by
            // Version.ToString as dot-separated components, such as 1.2.0.0.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        #endregion
    }
}
