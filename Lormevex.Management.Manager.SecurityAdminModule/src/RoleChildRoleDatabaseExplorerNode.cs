/*
 * Represents one child role under a RoleChildRoleList node in the explorer tree. Its data context
 * pairs a role with one of its child roles, and the child (Value) supplies the name, description
 * and permission. Refresh raises property-change notifications before the base refresh so bound
 * text is read again.
 */
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
	internal class RoleChildRoleDatabaseExplorerNode : DatabaseExplorerNodeBase
	{
		#region private members

		private Role CurrentChildRole
		{
			get
			{
				// A non-null context must be a KeyValuePair<Role, Role>, or the unboxing cast
				// throws InvalidCastException.
				if (DataContext != null)
					return ((System.Collections.Generic.KeyValuePair<Role, Role>)DataContext).Value;
				return null;
			}
		}

		#endregion

		#region IDatabaseExplorerNode members

		public override string Name
		{
			get
			{
				return "RoleChildRole";
			}
		}

		public override string DisplayName
		{
			get
			{
				// Empty string when there is no child role; otherwise the name is read through the
				// error handler against the child's domain.
				if (CurrentChildRole == null)
					return string.Empty;
				return ErrorHandler.TryExecuteDbAction(() => { return CurrentChildRole.Name; }, CurrentChildRole.Domain);
			}
		}

		public override string FullDescription
		{
			get
			{
				if (CurrentChildRole == null)
					return string.Empty;
				return ErrorHandler.TryExecuteDbAction(() => { return CurrentChildRole.DisplayName; }, CurrentChildRole.Domain);
			}
		}

		public override string ParentNodeName
		{
			get
			{
				return "RoleChildRoleList";
			}
		}

		public override string IconPath
		{
			get
			{
				return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/role.png";
			}
		}

		public override bool HasPermissions
		{
			get
			{
				// Permission follows the child role's domain.
				return CurrentChildRole != null && CurrentChildRole.Domain.CurrentUserCanChangeSecurity();
			}
		}

		public override void Refresh()
		{
			RaisePropertyChanged("DisplayName");
			RaisePropertyChanged("Description");
			RaisePropertyChanged("ToolTip");
			base.Refresh();
		}

		#endregion

	}

}
