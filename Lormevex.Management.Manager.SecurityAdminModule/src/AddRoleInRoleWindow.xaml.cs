/*
 * Lets the user pick an existing role of the parent role's domain and nest it inside that parent
 * role. The constructor fills a combo box with role names sorted by name. It leaves out the
 * parent, roles the parent already contains, and roles whose child tree already holds the parent.
 * SelectedRole looks the chosen name up again; it enables the add button and feeds AddRole, which
 * adds the role and sets DialogResult for the caller.
 */
using System;
using System.Linq;
using System.Windows;

using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{

	/// <summary>
	/// Interaction logic for AddRoleInRoleWindow.xaml
	/// </summary>
	internal partial class AddRoleInRoleWindow : Window
	{

		#region private fields

		/// <summary>
		/// Never null once constructed; its domain is used for every lookup and wrapped database
		/// call.
		/// </summary>
		private readonly Role _parentRole = null;

		#endregion

		#region constructors

		public AddRoleInRoleWindow(Role parentRole)
		{
			if (parentRole == null)
				throw new ArgumentNullException("parentRole");
			_parentRole = parentRole;
			InitializeComponent();
			PopulateRoleList();
		}

		#endregion

		#region private methods

		private void PopulateRoleList()
		{
			cbRoleList.Items.Clear();
			var roles = ErrorHandler.TryExecuteDbAction(() => _parentRole.Domain.Roles.ToList(), _parentRole.Domain);
			if (roles == null)
				return;
			foreach (var role in from r in roles
						orderby r.Name
						select r)
			{
				var containsRole = ErrorHandler.TryExecuteDbAction(() => _parentRole.ContainsRole(role), _parentRole.Domain);
				// Roles that already reach the parent through their children are excluded, so
				// nesting cannot form a loop: if B already holds A, B is not offered for A.
				if (role.Name != _parentRole.Name
					&& !containsRole
					&& !RoleIsAmongChildren(role, _parentRole))
					cbRoleList.Items.Add(role.Name);
			}
			if (cbRoleList.Items.Count > 0)
				cbRoleList.SelectedIndex = 0;
		}

		/// <summary>
		/// Depth-first search by name through currentRole's child roles, returning true on the
		/// first match; a null child list counts as no match.
		/// </summary>
		private bool RoleIsAmongChildren(Role currentRole, Role targetRole)
		{
			var roles = ErrorHandler.TryExecuteDbAction(() => currentRole.ChildRoles.ToList(), currentRole.Domain);
			if (roles == null)
				return false;
			foreach (var role in roles)
			{
				if (role.Name == targetRole.Name)
					return true;
				if (RoleIsAmongChildren(role, targetRole))
					return true;
			}
			return false;
		}

		private Role SelectedRole
		{
			get
			{
				// An index outside the item range, such as -1 when the list is empty, yields null
				// and keeps the add button disabled.
				if (cbRoleList.SelectedIndex < 0 || cbRoleList.SelectedIndex >= cbRoleList.Items.Count)
					return null;
				return ErrorHandler.TryExecuteDbAction(() => _parentRole.Domain.GetRole((string)cbRoleList.SelectedItem), _parentRole.Domain);
			}
		}

		#endregion

		#region events

		private void SelectedRoleChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			btAddRole.IsEnabled = SelectedRole != null;
		}

		private void AddRole(object sender, RoutedEventArgs e)
		{
			var selectedRole = SelectedRole;
			if (selectedRole == null)
				return;
			if (!_parentRole.Domain.CurrentUserCanChangeSecurity())
				return;
			ErrorHandler.TryExecuteDbAction(() =>
				{
					if (_parentRole.ContainsRole(selectedRole))
						return;
					_parentRole.AddRole(selectedRole);
				}, _parentRole.Domain);
			// Set even when the role was already contained and nothing was added.
			DialogResult = true;
		}

		#endregion

	}

}
