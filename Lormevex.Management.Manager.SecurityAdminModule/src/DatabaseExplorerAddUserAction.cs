/*
 * Adds a "Create User..." entry to UserList nodes, whose data context is the domain. Execute
 * checks the domain and the security permission and opens NewUserWindow owned by the shell's
 * dialog owner. On a true dialog result it refreshes and expands the node so the new user appears.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
	internal class DatabaseExplorerAddUserAction : DatabaseExplorerNodeActionBase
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
				return "Create User...";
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

		/// <summary>
		/// Null unless the node's data context is a Domain; the permission and Execute checks below
		/// all depend on it.
		/// </summary>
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
			var owner = IoC.Default.Get<IShell>().OwnerForDialogWindows;
			var form = new NewUserWindow(CurrentDomain)
			{
				Owner = owner
			};
			// A false or null dialog result leaves the tree untouched.
			if (form.ShowDialog() == true)
			{
				Node.Refresh();
				Node.IsExpanded = true;
			}
		}

		#endregion

	}

}
