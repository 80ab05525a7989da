/*
 * Adds a "Set User Password..." entry to User nodes, ordered after the drop entry. Execute
 * requires the security permission and refuses the user whose name matches the domain's
 * CurrentUser. It refreshes the parent and stops if the user no longer exists; otherwise it opens
 * SetUserPasswordWindow for that user.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
	internal class DatabaseExplorerSetUserPasswordAction : DatabaseExplorerNodeActionBase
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
				return "Set User Password...";
			}
		}

		public override double OrderIndex
		{
			get
			{
				return 3.0;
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

		public override bool HasPermissions
		{
			get
			{
				return CurrentUser != null && CurrentUser.Domain.CurrentUserCanChangeSecurity();
			}
		}

		public override bool CanExecute
		{
			get
			{
				// Disabled for the user named like the domain's CurrentUser, matching the check
				// repeated in Execute.
				return CurrentUser != null
					&& CurrentUser.Name != CurrentUser.Domain.CurrentUser.Name;
			}
		}

		public override void Execute()
		{
			if (CurrentUser == null || Node == null)
				return;
			if (!CurrentUser.Domain.CurrentUserCanChangeSecurity())
				return;
			if (CurrentUser.Name == CurrentUser.Domain.CurrentUser.Name)
				return;
			// A user that no longer exists gets no dialog; the parent refresh removes its stale
			// node.
			if (!ErrorHandler.TryExecuteDbAction(() => { return CurrentUser.Exists(); }, CurrentUser.Domain))
			{
				if (Node.ParentNode != null)
					Node.ParentNode.Refresh();
				return;
			}
			var form = new SetUserPasswordWindow(CurrentUser)
			{
				Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows
			};
			// The dialog result is ignored and no node is refreshed afterwards.
			form.ShowDialog();
		}

		#endregion

	}

}
