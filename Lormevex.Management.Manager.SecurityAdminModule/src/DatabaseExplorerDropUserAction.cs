/*
 * Adds a "Drop User" entry, also bound to the Delete key, to User nodes whose data context is the
 * user. Execute requires the security permission and refuses the user whose name matches the
 * domain's CurrentUser. It then checks that the user still exists, asks for confirmation and
 * deletes the user. The parent list is refreshed after a deletion or when the user is already
 * gone.
 */
using System.Windows;
using System.Windows.Input;

using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
	internal class DatabaseExplorerDropUserAction : DatabaseExplorerNodeActionBase
	{

		#region IDatabaseExplorerNodeAction members

		public override string TargetNodeName
		{
			get
			{
				return "User";
			}
		}

		public override string DisplayName
		{
			get
			{
				return "Drop User";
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

		private User CurrentUser
		{
			get
			{
				if (Node == null || Node.DataContext == null)
					return null;
				return Node.DataContext as User;
			}
		}

		#endregion

		#region IDatabaseExplorerNodeAction members

		public override bool CanExecute
		{
			get
			{
				// Compared by name, so a user node named like the domain's CurrentUser is never
				// droppable here.
				return CurrentUser != null
					&& CurrentUser.Name != CurrentUser.Domain.CurrentUser.Name;
			}
		}

		public override bool HasPermissions
		{
			get
			{
				return CurrentUser != null && CurrentUser.Domain.CurrentUserCanChangeSecurity();
			}
		}

		public override void Execute()
		{
			if (CurrentUser == null || Node == null)
				return;
			if (!CurrentUser.Domain.CurrentUserCanChangeSecurity())
				return;
			// Repeats the CanExecute name check so a direct call to Execute cannot drop that user
			// either.
			if (CurrentUser.Name == CurrentUser.Domain.CurrentUser.Name)
				return;
			// If the user no longer exists, the parent is refreshed and no prompt is shown.
			if (!ErrorHandler.TryExecuteDbAction(() => { return CurrentUser.Exists(); }, CurrentUser.Domain))
			{
				if (Node.ParentNode != null)
					Node.ParentNode.Refresh();
				return;
			}
			if (MessageBox.Show(
				string.Format("Do you want to drop the user '{0}'?", ErrorHandler.TryExecuteDbAction(() => { return CurrentUser.Name; }, CurrentUser.Domain)),
				"Confirm dropping the user",
				MessageBoxButton.YesNo,
				MessageBoxImage.Question,
				MessageBoxResult.No)
				!= MessageBoxResult.Yes)
				return;
			ErrorHandler.TryExecuteDbAction(() => { CurrentUser.Delete(); }, CurrentUser.Domain);
			// The parent is refreshed rather than this node, whose user has just been deleted.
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
