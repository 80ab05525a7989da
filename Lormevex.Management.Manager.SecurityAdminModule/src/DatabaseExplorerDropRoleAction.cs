/*
 * Adds a "Drop Role" entry, also bound to the Delete key, to Role nodes whose data context is the
 * role. Execute confirms the security permission and checks that the role still exists. It then
 * asks for confirmation with the role's name, deletes the role and refreshes the parent list node
 * so the entry disappears.
 */
using System.Windows;
using System.Windows.Input;

using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
	internal class DatabaseExplorerDropRoleAction : DatabaseExplorerNodeActionBase
	{
		#region IDatabaseExplorerNodeAction members

		public override string TargetNodeName
		{
			get
			{
				return "Role";
			}
		}

		public override string DisplayName
		{
			get
			{
				return "Drop Role";
			}
		}

		public override string IconPath
		{
			get
			{
				return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/drop_role.png";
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

		/// <summary>
		/// Only needs a role; HasPermissions adds the domain's security permission on top.
		/// </summary>
		public override bool CanExecute
		{
			get
			{
				return CurrentRole != null;
			}
		}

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
			// A role that no longer exists gets no prompt; refreshing the parent removes the stale
			// node instead.
			if (!ErrorHandler.TryExecuteDbAction(() => { return CurrentRole.Exists(); }, CurrentRole.Domain))
			{
				if (Node.ParentNode != null)
					Node.ParentNode.Refresh();
				return;
			}
			if (MessageBox.Show(
				string.Format("Dou want to drop the role '{0}'?", ErrorHandler.TryExecuteDbAction(() => { return CurrentRole.Name; }, CurrentRole.Domain)),
				"Confirm dropping the role",
				MessageBoxButton.YesNo,
				MessageBoxImage.Question,
				MessageBoxResult.No)
				!= MessageBoxResult.Yes)
				return;
			// Deleting goes through the error handler, and the parent is refreshed afterwards
			// rather than this node, whose role is gone.
			ErrorHandler.TryExecuteDbAction(() => { CurrentRole.Delete(); }, CurrentRole.Domain);
			if (Node.ParentNode != null)
				Node.ParentNode.Refresh();
		}

		public override bool IsTriggeredByKeys(Key key)
		{
			return key == Key.Delete;
		}

		#endregion
	}

}
