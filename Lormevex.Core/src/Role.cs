using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Text;

namespace Lormevex.Core
{
	/// <summary>
	/// Represents a Role in a relational database, encapsulates role name and methods for maintaining
	/// users and roles in a role.
	/// </summary>
	public sealed class Role : IRemovable, IPrincipal, IIdentifiedByName, IRefreshable
	{
		/// <summary>
		/// Immutable after construction; every query below filters on this domain and on _roleName.
		/// </summary>
		private readonly Domain _domain;
		private readonly string _roleName;

		/// <summary>
		/// Lazily loaded cache for DisplayName. Refresh clears it so the next read goes back to the
		/// database.
		/// </summary>
		private string _displayname;
		
		/// <summary>
		/// Role objects are created only by this assembly. Callers reach them through the domain.
		/// </summary>
		internal Role(string roleName, Domain domain)
		{
			if (roleName == null)
				throw new ArgumentNullException("roleName");
			if(roleName.Trim().Length == 0)
				throw new ArgumentException("Role name cannot be empty.");
			if(domain == null)
				throw new ArgumentNullException("domain");

			// Names are stored trimmed and lower-cased, so " Admin " and "admin" refer to the same
			// role. Every method that takes a name applies the same normalisation before querying.
			_roleName = roleName.Trim().ToLower();
			_domain = domain;
		}

		/// <summary>
		/// Gets the domain this role belongs to.
		/// </summary>
		public Domain Domain
		{
			get { return _domain; }
		}

		/// <summary>
		/// Gets or sets the optional display name property.
		/// </summary>
		public string DisplayName
		{
			// The value read is cached after the first get. If the read yields null, nothing is
			// cached and the next get queries again.
			get { return _displayname ?? (_displayname = DbValue.GetString(ReadProperty("display_name"))); }
			set
			{
				// Trimming happens before the comparison, so "x " and "x" count as the same
				// display name.
				if (value != null) value = value.Trim();

				// The write is skipped only when a non-empty cached value equals the new one. A
				// null or empty value, or one that has not been read yet, always goes to the
				// database.
				if (!string.IsNullOrEmpty(_displayname) && _displayname == value)
					return;

				WriteProperty("display_name", value, OdbcType.NVarChar);
				// The cache is updated only after WriteProperty succeeds. A failed write throws
				// and leaves the old cached value in place.
				_displayname = value;
			}
		}

		/// <summary>
		/// Gets a read-only collection for all users that are a part of this role.
		/// </summary>
		public ICollection<User> Users
		{
			// Each get runs a fresh query and returns a new list. Changes to the list are not
			// written back.
			get
			{
				var resultList = new List<User>();

				Domain.DbAccess.ExecuteReader(
					cmd =>
					{
						cmd.CommandText = string.Format(
							"select {0} from {1} where {2}=?",
							DomainConstants.ColumnUserName,
							Domain.GetObjectFullName(DomainConstants.MetaUserRoles),
							DomainConstants.ColumnContainerRoleName);
						cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnRoleName, OdbcType.NVarChar, Name));
					},
					reader =>
					{
						var user = new User(DbValue.GetString(reader, DomainConstants.ColumnUserName), Domain);
						resultList.Add(user);
					});

				return resultList;
			}
		}

		/// <summary>
		/// Gets a read-only collection of roles that are members of this role.
		/// </summary>
		public ICollection<Role> ChildRoles
		{
			// Lists the member roles: rows whose container is this role. Each get runs a new
			// query.
			get
			{
				var resultList = new List<Role>();

				Domain.DbAccess.ExecuteReader(
					cmd =>
					{
						cmd.CommandText = string.Format(
							"select {0} from {1} where {2}=?",
							DomainConstants.ColumnRoleName,
							Domain.GetObjectFullName(DomainConstants.MetaRoleRoles),
							DomainConstants.ColumnContainerRoleName);
						cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnContainerRoleName, OdbcType.NVarChar, Name));
					},
					reader =>
					{
						var roleName = DbValue.GetString(reader, DomainConstants.ColumnRoleName);
						resultList.Add(new Role(roleName, Domain));
					});

				return resultList;
			}
		}

		/// <summary>
		/// Gets a read-only collection of roles that own this role.
		/// </summary>
		public ICollection<Role> ParentRoles
		{
			// The reverse of ChildRoles: the same table, filtered on the member column, returning
			// the containers.
			get
			{
				var resultList = new List<Role>();

				Domain.DbAccess.ExecuteReader(
					cmd =>
					{
						cmd.CommandText = string.Format(
							"select {0} from {1} where {2}=?",
							DomainConstants.ColumnContainerRoleName,
							Domain.GetObjectFullName(DomainConstants.MetaRoleRoles),
							DomainConstants.ColumnRoleName);
						cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnRoleName, OdbcType.NVarChar, Name));
					},
					reader =>
					{
						var roleName = DbValue.GetString(reader, DomainConstants.ColumnContainerRoleName);
						resultList.Add(new Role(roleName, Domain));
					});

				return resultList;
			}
		}

		/// <summary>
		/// Gets a read-only collection of principals (both users and roles) that are the members of this role.
		/// </summary>
		public ICollection<IPrincipal> Principals
		{
			// Child roles come first, then users. This runs two separate queries, so the result is
			// not a single consistent snapshot.
			get
			{
				var resultList = ChildRoles.Cast<IPrincipal>().ToList();
				resultList.AddRange(Users.Cast<IPrincipal>());
				return resultList;
			}
		}

		/// <summary>
		/// Gets a read-only collection of table permissions that are related to this role.
		/// </summary>
		public ICollection<TablePermission> TablePermissions
		{
			// One entry is returned for each row of the access list where this role is the
			// principal.
			get
			{
				var resultList = new List<TablePermission>();

				Domain.DbAccess.ExecuteReader(
					cmd =>
					{
						cmd.CommandText = string.Format(
							"select {0}, {1} from {2} where {3}=?",
							DomainConstants.ColumnTableId,
							DomainConstants.ColumnAccessType,
							Domain.GetObjectFullName(DomainConstants.MetaTableAcl),
							DomainConstants.ColumnPrincipalName);
						cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnPrincipalName, OdbcType.NVarChar, Name));
					},
					reader =>
					{
						// A null table id or access type becomes Guid.Empty or 0 rather than being
						// skipped.
						var tableId = DbValue.GetGuid(reader, DomainConstants.ColumnTableId).GetValueOrDefault();
						var dataActionId = DbValue.GetInteger(reader, DomainConstants.ColumnAccessType).GetValueOrDefault();
						// The integer is cast to DataAction without a range check, so an unknown
						// value passes through as is.
						var dataAction = (DataAction)dataActionId;

						resultList.Add(new TablePermission(new Table(tableId, Domain), Name, dataAction));
					});
				return resultList;
			}
		}

		/// <summary>
		/// Gets the principal name.
		/// </summary>
		public string Name
		{
			get { return _roleName; }
		}

		/// <summary>
		/// Deletes meta-entry for this role.
		/// </summary>
		public void Delete()
		{
			// The stored procedure does the delete; this method only supplies the role name.
			Domain.DbAccess.ExecuteNonQuery(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"{{call {0}(?)}}",
						Domain.GetObjectFullName(DomainConstants.MetaDeleteRole));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter("a_role_name", OdbcType.NVarChar, Name));
				});
			// The cache is updated only after the call returns. If the procedure throws, the role
			// stays cached.
			Domain.DeleteRoleFromCache(this);
		}

		/// <summary>
		/// Checks that meta-entry for this role exists.
		/// </summary>
		public bool Exists()
		{
			var wasFound = false;

			Domain.DbAccess.ExecuteScalar(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"select count(*) from {0} where {1}=?",
						Domain.GetObjectFullName(DomainConstants.MetaRoles),
						DomainConstants.ColumnRoleName);
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter(DomainConstants.ColumnName, OdbcType.NVarChar, Name));
				},
				result =>
				{
					var intResult = DbValue.GetInteger(result);
					wasFound = intResult != default(int) || intResult == null;
				});

			return wasFound;
		}

		/// <summary>
		/// Adds an existing user to a role.
		/// </summary>
		/// <param name="user">An existing user.</param>
		public void AddUser(IUser user)
		{
			if (user == null)
				throw new ArgumentNullException("user");

			AddUser(user.Name);
		}

		/// <summary>
		/// Adds an existing user to a role.
		/// </summary>
		/// <param name="userName">An existing user name.</param>
		public void AddUser(string userName)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Trim().Length == 0)
				throw new ArgumentException("User name cannot be empty.");

			// Lower-cased to match the stored form of names; see the constructor.
			userName = userName.Trim().ToLower();

			// The procedure takes the user first and the role second. The parameters are
			// positional, so their order must match the "?" placeholders.
			Domain.DbAccess.ExecuteNonQuery(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"{{call {0}(?,?)}}",
						Domain.GetObjectFullName(DomainConstants.MetaAddUserInRole));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter("a_user_name", OdbcType.NVarChar, userName));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter("a_role_name", OdbcType.NVarChar, Name));
				});
		}
		
		/// <summary>
		/// Checks that a user is a member of this role.
		/// </summary>
		/// <param name="user">User to check.</param>
		/// <returns>True if user is found; false, otherwise.</returns>
		public bool ContainsUser(IUser user)
		{
			if (user == null)
				throw new ArgumentNullException("user");

			return ContainsUser(user.Name);
		}

		/// <summary>
		/// Checks that a user is a member of this role.
		/// </summary>
		/// <param name="userName">Name of user to check.</param>
		/// <returns>True if user is found; false, otherwise.</returns>
		public bool ContainsUser(string userName)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Trim().Length == 0)
				throw new ArgumentException("User name cannot be empty.");

			userName = userName.Trim().ToLower();

			// Stays false if the query returns no row.
			var userWasFound = false;

			Domain.DbAccess.ExecuteScalar(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"select 1 from {0} where {1}=? and {2}=?",
						Domain.GetObjectFullName(DomainConstants.MetaUserRoles),
						DomainConstants.ColumnContainerRoleName,
						DomainConstants.ColumnUserName);
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter(DomainConstants.ColumnRoleName, OdbcType.NVarChar, Name));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter(DomainConstants.ColumnUserName, OdbcType.NVarChar, userName));
				},
				result =>
				{
					var intResult = DbValue.GetInteger(result);
					// The result is true only when the query returns 1. A missing row gives null,
					// which yields false.
					userWasFound = intResult == 1 && intResult != null;
				});

			return userWasFound;
		}
		
		/// <summary>
		/// Removes an existing user from a role.
		/// </summary>
		/// <param name="user">A user to remove.</param>
		public void RemoveUser(IUser user)
		{
			if (user == null)
				throw new ArgumentNullException("user");

			RemoveUser(user.Name);
		}

		/// <summary>
		/// Removes an existing user from a role.
		/// </summary>
		/// <param name="userName">Name of an existing user to remove.</param>
		public void RemoveUser(string userName)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Trim().Length == 0)
				throw new ArgumentException("User name cannot be empty.");

			userName = userName.Trim().ToLower();

			// The positional order is user, then role. It must match the procedure signature.
			Domain.DbAccess.ExecuteNonQuery(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"{{call {0}(?,?)}}",
						Domain.GetObjectFullName(DomainConstants.MetaDeleteUserFromRole));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter("a_user_name", OdbcType.NVarChar, userName));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter("a_role_name", OdbcType.NVarChar, Name));
				});
		}

		/// <summary>
		/// Adds an existing role in the current role.
		/// </summary>
		/// <param name="roleToAdd">An existing role to add.</param>
		public void AddRole(Role roleToAdd)
		{
			if (roleToAdd == null)
				throw new ArgumentNullException("roleToAdd");

			AddRole(roleToAdd.Name);
		}

		/// <summary>
		/// Adds an existing role in the current role.
		/// </summary>
		/// <param name="roleToAddName">The name of role to add.</param>
		public void AddRole(string roleToAddName)
		{
			if (roleToAddName == null)
				throw new ArgumentNullException("roleToAddName");
			if (roleToAddName.Trim().Length == 0)
				throw new ArgumentException("Role name cannot be empty.");
			
			roleToAddName = roleToAddName.Trim().ToLower();

			// The member role comes first and the container (this role) second.
			Domain.DbAccess.ExecuteNonQuery(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"{{call {0}(?,?)}}", Domain.GetObjectFullName(DomainConstants.MetaAddRoleInRole));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter("a_role_name", OdbcType.NVarChar, roleToAddName));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter("a_container_role_name", OdbcType.NVarChar, Name));
				});
		}

		/// <summary>
		/// Checks that a role is a member of this role.
		/// </summary>
		/// <param name="role">Role to check.</param>
		/// <returns>True if role is found; false, otherwise.</returns>
		public bool ContainsRole(Role role)
		{
			if (role == null)
				throw new ArgumentNullException("role");

			return ContainsRole(role.Name);
		}

		/// <summary>
		/// Checks that a role is a member of this role.
		/// </summary>
		/// <param name="roleName">Name of role to check.</param>
		/// <returns>True if role is found; false, otherwise.</returns>
		public bool ContainsRole(string roleName)
		{
			if (roleName == null)
				throw new ArgumentNullException("roleName");
			if (roleName.Trim().Length == 0)
				throw new ArgumentException("Role name cannot be empty.");

			roleName = roleName.Trim().ToLower();

			// Stays false when no matching membership row exists.
			var roleWasFound = false;

			Domain.DbAccess.ExecuteScalar(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"select 1 from {0} where {1}=? and {2}=?",
						Domain.GetObjectFullName(DomainConstants.MetaRoleRoles),
						DomainConstants.ColumnContainerRoleName,
						DomainConstants.ColumnRoleName);
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter(DomainConstants.ColumnContainerRoleName, OdbcType.NVarChar, Name));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter(DomainConstants.ColumnRoleName, OdbcType.NVarChar, roleName));
				},
				result =>
				{
					var intResult = DbValue.GetInteger(result);
					roleWasFound = intResult == 1 && intResult != null;
				});

			return roleWasFound;
		}

		/// <summary>
		/// Removes an existing role from the current role.
		/// </summary>
		/// <param name="roleToDelete">A role to remove.</param>
		public void RemoveRole(Role roleToDelete)
		{
			if (roleToDelete == null)
				throw new ArgumentNullException("roleToDelete");

			RemoveRole(roleToDelete.Name);
		}

		/// <summary>
		/// Removes an existing role from the current role.
		/// </summary>
		/// <param name="roleToDeleteName">Name of role to remove.</param>
		public void RemoveRole(string roleToDeleteName)
		{
			if (roleToDeleteName == null)
				throw new ArgumentNullException("roleToDeleteName");
			if(roleToDeleteName.Trim().Length == 0)
				throw new ArgumentException("Role name cannot be empty.");

			roleToDeleteName = roleToDeleteName.Trim().ToLower();

			// The same order as in AddRole: the member role, then the container.
			Domain.DbAccess.ExecuteNonQuery(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"{{call {0}(?,?)}}",
						Domain.GetObjectFullName(DomainConstants.MetaDeleteRoleFromRole));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter("a_role_name", OdbcType.NVarChar, roleToDeleteName));
					cmd.Parameters.Add(
						Domain.DbAccess.CreateParameter("a_container_role_name", OdbcType.NVarChar, Name));
				});
		}

		/// <summary>
		/// propertyName is placed directly into the SQL text, not passed as a parameter. Callers
		/// pass only column-name constants.
		/// </summary>
		private object ReadProperty(string propertyName)
		{
			object propertyValue = null;

			_domain.DbAccess.ExecuteScalar(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"select {0} from {1} where {2}=?",
						propertyName,
						Domain.GetObjectFullName(DomainConstants.MetaRoles),
						DomainConstants.ColumnRoleName);
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnRoleName, OdbcType.NVarChar, Name));
				},
				result =>
				{
					propertyValue = result;
				});

			return propertyValue;
		}

		/// <summary>
		/// Throws DbOperationException when no row is updated, for example when the role row no
		/// longer exists.
		/// </summary>
		private void WriteProperty(string propertyName, object propertyValue, OdbcType propertyType)
		{
			var rowsUpdated = _domain.DbAccess.ExecuteNonQuery(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"update {0} set {1}=? where {2}=?",
						Domain.GetObjectFullName(DomainConstants.MetaRoles),
						propertyName,
						DomainConstants.ColumnRoleName);
					// The value goes through DbValue.GetDbValue before being bound, so it is
					// stored in database form.
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter("value", propertyType, DbValue.GetDbValue(propertyValue)));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnRoleName, OdbcType.NVarChar, Name));
				});

			if (rowsUpdated < 1)
				throw new DbOperationException();
		}

		#region IRefreshable Members

		/// <summary>
		/// Only the display name is cached, so only it needs clearing. The collections are always
		/// re-queried.
		/// </summary>
		public void Refresh()
		{
			_displayname = null;
		}

		#endregion
	}
}
