/*
 * Adds an "Add User In Role..." entry to RoleUserList nodes, whose data context is the role.
 * Execute opens a user selection dialog over the role's domain with a filter. It then adds every
 * selected user to the role inside a single wrapped database call, and refreshes and expands the
 * node.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
	internal class DatabaseExplorerAddUserInRoleAction : DatabaseExplorerNodeActionBase
	{

		#region IDatabaseExplorerNodeAction members

		public override string TargetNodeName
		{
			get
			{
				return "RoleUserList";
			}
		}

		public override string DisplayName
		{
			get
			{
				return "Add User In Role...";
			}
		}

		public override string IconPath
		{
			get
			{
				return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/new_user.png";
			}
		}

		public override double OrderIndex
		{
			get
			{
				return 1.0;
			}
		}

		#endregion

		#region private members

		private Role CurrentRole
		{
			get
			{
				if (Node == null || Node.DataContext == null)
					return null;
				return Node.DataContext as Role;
			}
		}

		#endregion

		#region IDatabaseExplorerNodeAction members
		public override bool HasPermissions
		{
			get
			{
				return CurrentRole != null && CurrentRole.Domain.CurrentUserCanChangeSecurity();
			}
		}

		public override void Execute()
		{
			var currentRole = CurrentRole;
			if (currentRole == null || Node == null)
				return;
			if (!currentRole.Domain.CurrentUserCanChangeSecurity())
				return;
			var owner = IoC.Default.Get<IShell>().OwnerForDialogWindows;
			// The predicate handed to the dialog returns true only for users the role does not yet
			// contain, using a separate database call per user.
			var form = new UserSelectionWindow(currentRole.Domain, user => { return !ErrorHandler.TryExecuteDbAction(() => { return currentRole.ContainsUser(user); }, currentRole.Domain); })
				{
					Owner = owner
				};
			if (form.ShowDialog() == true)
			{
				// All additions run in one wrapped action; if AddUser throws for one user, the
				// loop stops there and later selected users are not added.
				ErrorHandler.TryExecuteDbAction(() =>
					{
						foreach (var user in form.SelectedUsers)
							currentRole.AddUser(user);
					}, currentRole.Domain);
				// Refresh and expand run after the wrapped action whatever its outcome.
				Node.Refresh();
				Node.IsExpanded = true;
			}
		}

		#endregion

	}

}
