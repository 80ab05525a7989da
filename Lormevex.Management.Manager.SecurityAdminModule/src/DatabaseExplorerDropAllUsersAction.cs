/*
 * Adds a "Drop All Users" entry to UserList nodes, placed after Create User by its higher
 * OrderIndex. Execute checks the domain and security permission and asks for confirmation. It then
 * deletes every user of the domain in one wrapped database call and refreshes the node.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
	internal class DatabaseExplorerDropAllUsersAction : DatabaseExplorerNodeActionBase
	{

		#region IDatabaseExplorerNodeAction members

		public override string TargetNodeName
		{
			get
			{
				return "UserList";
			}
		}

		public override string DisplayName
		{
			get
			{
				return "Drop All Users";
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

		private Domain CurrentDomain
		{
			get
			{
				if (Node == null || Node.DataContext == null)
					return null;
				return Node.DataContext as Domain;
			}
		}

		#endregion

		#region IDatabaseExplorerNodeAction members

		public override bool HasPermissions
		{
			get
			{
				return CurrentDomain != null && CurrentDomain.CurrentUserCanChangeSecurity();
			}
		}

		public override void Execute()
		{
			if (CurrentDomain == null || Node == null)
				return;
			if (!CurrentDomain.CurrentUserCanChangeSecurity())
				return;
			// The dialog defaults to No, so only an explicit Yes proceeds; any other answer
			// returns without deleting.
			if (System.Windows.MessageBox.Show(
				"Do you want to drop all users inside the current domain?",
				"Confirm dropping all users",
				System.Windows.MessageBoxButton.YesNo,
				System.Windows.MessageBoxImage.Question,
				System.Windows.MessageBoxResult.No)
				!= System.Windows.MessageBoxResult.Yes)
				return;
			ErrorHandler.TryExecuteDbAction(() => { CurrentDomain.DeleteAllUsers(); }, CurrentDomain);
			// Refresh follows the delete whether or not the wrapped call succeeded.
			Node.Refresh();
		}

		#endregion

	}

}
