/*
 * Adds a "Remove All Role Users" entry to RoleUserList nodes, whose data context is the role.
 * Execute checks the security permission and asks for confirmation naming the role. It then
 * removes each of the role's users inside one wrapped database call and refreshes this node.
 */
using System.Linq;
using System.Windows;

using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
	internal class DatabaseExplorerRemoveAllRoleUsersActions : DatabaseExplorerNodeActionBase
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
				return "Remove All Role Users";
			}
		}

		public override double OrderIndex
		{
			get
			{
				return 2.0;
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
			if (CurrentRole == null || Node == null)
				return;
			if (!CurrentRole.Domain.CurrentUserCanChangeSecurity())
				return;
			// The prompt defaults to No; only an explicit Yes continues.
			if (MessageBox.Show(
				string.Format("Do you want to remove all users from the role '{0}'?", ErrorHandler.TryExecuteDbAction(() => { return CurrentRole.Name; }, CurrentRole.Domain)),
				"Confirm removing all users from the role",
				MessageBoxButton.YesNo,
				MessageBoxImage.Question,
				MessageBoxResult.No)
				!= MessageBoxResult.Yes)
				return;
			ErrorHandler.TryExecuteDbAction(() =>
				{
					// The role itself is kept; only its user memberships are removed.
					foreach (var user in CurrentRole.Users)
						CurrentRole.RemoveUser(user);
				}, CurrentRole.Domain);
			// This node, the role's user list, is refreshed rather than its parent, and the
			// refresh runs whatever the wrapped call's outcome.
			Node.Refresh();
		}

		#endregion

	}

}
