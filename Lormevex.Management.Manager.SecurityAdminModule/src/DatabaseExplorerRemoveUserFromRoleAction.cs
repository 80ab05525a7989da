/*
 * Adds a "Remove User From Role" entry, also bound to the Delete key, to RoleUser nodes whose data
 * context pairs a role with one of its users. Execute checks permission, then verifies through
 * three database calls that the user exists, the role exists and the role still contains the user.
 * If any check fails, the parent node is refreshed to drop the stale entry. Otherwise it confirms
 * with both names, removes the user from the role and refreshes the parent.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
	internal class DatabaseExplorerRemoveUserFromRoleAction : DatabaseExplorerNodeActionBase
	{

		#region IDatabaseExplorerNodeAction members

		public override string TargetNodeName
		{
			get
			{
				return "RoleUser";
			}
		}

		public override string DisplayName
		{
			get
			{
				return "Remove User From Role";
			}
		}

		public override string IconPath
		{
			get
			{
				return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/drop_user.png";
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

		/// <summary>
		/// The data context must be a KeyValuePair&lt;Role, User&gt;, with Key the role and Value
		/// the user. The null test comes first because unboxing null into the pair throws, and any
		/// other context type throws InvalidCastException.
		/// </summary>
		private User CurrentUser
		{
			get
			{
				if (Node == null || Node.DataContext == null)
					return null;
				return ((System.Collections.Generic.KeyValuePair<Role, User>)Node.DataContext).Value;
			}
		}

		private Role CurrentRole
		{
			get
			{
				if (Node == null || Node.DataContext == null)
					return null;
				return ((System.Collections.Generic.KeyValuePair<Role, User>)Node.DataContext).Key;
			}
		}

		#endregion

		#region IDatabaseExplorerNodeAction members

		/// <summary>
		/// Both halves of the pair must be set; a pair with a null role or user disables the
		/// action.
		/// </summary>
		public override bool CanExecute
		{
			get
			{
				return CurrentUser != null
					&& CurrentRole != null;
			}
		}

		public override bool HasPermissions
		{
			get
			{
				// Permission is read from the user's domain; the role is not consulted here.
				return CurrentUser != null && CurrentUser.Domain.CurrentUserCanChangeSecurity();
			}
		}

		public override void Execute()
		{
			if (CurrentUser == null || Node == null || CurrentRole == null)
				return;
			if (!CurrentUser.Domain.CurrentUserCanChangeSecurity())
				return;
			// The conditions short-circuit in order, so the role is queried only when the user
			// exists, and membership only when both exist.
			if (!ErrorHandler.TryExecuteDbAction(() => { return CurrentUser.Exists(); }, CurrentUser.Domain)
					|| !ErrorHandler.TryExecuteDbAction(() => { return CurrentRole.Exists(); }, CurrentRole.Domain)
					|| !ErrorHandler.TryExecuteDbAction(() => { return CurrentRole.ContainsUser(CurrentUser); }, CurrentRole.Domain))
			{
				if (Node.ParentNode != null)
					Node.ParentNode.Refresh();
				return;
			}
			if (MessageBox.Show(
				string.Format("Do you want to remove the user '{0}' from the role '{1}'?", ErrorHandler.TryExecuteDbAction(() => { return CurrentUser.Name; }, CurrentUser.Domain), ErrorHandler.TryExecuteDbAction(() => { return CurrentRole.Name; }, CurrentUser.Domain)),
				"Confirm removing the user",
				MessageBoxButton.YesNo,
				MessageBoxImage.Question,
				MessageBoxResult.No)
				!= MessageBoxResult.Yes)
				return;
			// Only the membership is removed; the user and the role both remain.
			ErrorHandler.TryExecuteDbAction(() => { CurrentRole.RemoveUser(CurrentUser); }, CurrentRole.Domain);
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
