using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;

namespace Lormevex.Core
{
    /// <summary>
    /// Provides information about the current domain user and its permissions.
    /// </summary>
    public sealed class CurrentUser : IUser
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentUser"/> class.
        /// </summary>
        /// <param name="domain">Database domain object of the current user.</param>
        /// <exception cref="ArgumentNullException"><paramref name="domain"/> is <see langword="null"/>.</exception>
        internal CurrentUser(Domain domain)
        {
            // The domain supplies every database call and object name, so the user cannot work
            // without it.
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }

            _domain = domain;
        }

        /// <summary>
        /// Gets the domain of this user.
        /// </summary>
        /// <value>The domain.</value>
        public Domain Domain
        {
            get { return _domain; }
        }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName
        {
            get
            {
                // Read once from the current-user view and cached until Refresh clears it; a null
                // column value is cached as null and so is read again on the next access.
                return _displayName ?? (_displayName = DbValue.GetString(ReadProperty("display_name")));
            }
            set
            {
                // Trimming first lets " Ann " and "Ann" count as the same name in the comparison
                // below.
                if (value != null)
                {
                    value = value.Trim();
                }

                // A write is skipped only when a non-empty cached name equals the new value; while
                // the cache is null or empty, the value is always written, even when it has not
                // changed.
                if (!String.IsNullOrEmpty(_displayName) && _displayName == value)
                {
                    return;
                }

                // The write happens before the cache is updated, so if it throws, the cached name
                // keeps its old value.
                WriteProperty("display_name", value, OdbcType.NVarChar);

                _displayName = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this user can change the domain schema.
        /// </summary>
        /// <value><see langword="true" /> if can change schema; otherwise, <see langword="false" />.</value>
        public Boolean CanChangeSchema
        {
            get
            {
                // Only a stored value of exactly 1 counts as true; 0, 2 or null all give false,
                // and the result is cached until Refresh.
                return _canChangeSchema ?? (_canChangeSchema = DbValue.GetInteger(ReadProperty("can_change_schema")) == 1).Value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this user can change the domain security.
        /// </summary>
        /// <value><see langword="true" /> if can change security; otherwise, <see langword="false" />.</value>
        public Boolean CanChangeSecurity
        {
            get
            {
                // Same rule as schema rights: only the integer 1 grants the right, and the result
                // is cached until Refresh.
                return _canChangeSecurity ?? (_canChangeSecurity = DbValue.GetInteger(ReadProperty("can_change_security")) == 1).Value;
            }
        }

        /// <summary>
        /// Gets all row access rights this user is member of, either directly, along with its units, or as a role is a container of.
        /// </summary>
        /// <value>The table access rights.</value>
        public ICollection<TablePermission> TablePermissions
        {
            get
            {
                var resultList = new List<TablePermission>();

                // Read once so that every row built by the reader shares a single name lookup.
                var currentUserName = Name;

                Domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        // Unlike the user views below, this list is filtered by principal name
                        // rather than by the current-user scope of the view.
                        cmd.CommandText = String.Format("select {0}, {1} from {2} where {3}=?", "table_id", "access_type", Domain.GetObjectFullName("meta_table_acl"), "principal_name");
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter("principal_name", OdbcType.NVarChar, Name));
                    },
                    reader =>
                    {
                        // A null table id becomes Guid.Empty and a null access type becomes the
                        // DataAction with value 0, so no row is ever skipped.
                        var tableId = DbValue.GetGuid(reader, "table_id").GetValueOrDefault();
                        var dataAction = (DataAction)DbValue.GetInteger(reader, "access_type").GetValueOrDefault();

                        resultList.Add(new TablePermission(new Table(tableId, Domain), currentUserName, dataAction));
                    });

                return resultList;
            }
        }


        /// <summary>
        /// Gets all row access rights this user is member of, either directly, along with its units, or as a role is a container of.
        /// </summary>
        /// <value>The table access rights.</value>
        public ICollection<ITableAccessRight> TableAccessRights
        {
            get
            {
                var resultList = new List<ITableAccessRight>();

                // The list is ordered full, unit, then own-row rights, and running it issues three
                // separate queries.
                resultList.AddRange(TableFullAccessRights.OfType<ITableAccessRight>());
                resultList.AddRange(TableUnitAccessRights.OfType<ITableAccessRight>());
                resultList.AddRange(TableOwnRowsAccessRights.OfType<ITableAccessRight>());

                return resultList;
            }
        }

        /// <summary>
        /// Gets all full-access-row access rights this user is member of, either directly, along with its units, or as a role is a container of.
        /// </summary>
        /// <value>The table access rights.</value>
        public ICollection<TableFullAccessRight> TableFullAccessRights
        {
            get
            {
                var resultList = new List<TableFullAccessRight>();

                var currentUserName = Name;

                Domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        // No user filter is given; the view is expected to return only the rights
                        // of the connected user.
                        cmd.CommandText = String.Format("select {0}, {1} from {2}", "table_id", "access_type", Domain.GetObjectFullName("meta_user_acl_full_access"));
                    },
                    reader =>
                    {
                        var tableId = DbValue.GetGuid(reader, "table_id").GetValueOrDefault();
                        var dataAction = (DataAction)DbValue.GetInteger(reader, "access_type").GetValueOrDefault();

                        resultList.Add(new TableFullAccessRight(new Table(tableId, Domain), new User(currentUserName, Domain), dataAction));
                    });

                return resultList;
            }
        }

        /// <summary>
        /// Gets all own-rows-row access rights this user is member of, either directly, along with its units, or as a role is a container of.
        /// </summary>
        /// <value>The table access rights.</value>
        public ICollection<TableOwnRowsAccessRight> TableOwnRowsAccessRights
        {
            get
            {
                var resultList = new List<TableOwnRowsAccessRight>();

                var currentUserName = Name;

                Domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        // Like the full-access view, this view holds no user filter and is relied
                        // on to be scoped to the connected user.
                        cmd.CommandText = String.Format("select {0}, {1} from {2}", "table_id", "access_type", Domain.GetObjectFullName("meta_user_acl_own_rows"));
                    },
                    reader =>
                    {
                        var tableId = DbValue.GetGuid(reader, "table_id").GetValueOrDefault();
                        var dataAction = (DataAction)DbValue.GetInteger(reader, "access_type").GetValueOrDefault();

                        resultList.Add(new TableOwnRowsAccessRight(new Table(tableId, Domain), new User(currentUserName, Domain), dataAction));
                    });

                return resultList;
            }
        }

        /// <summary>
        /// Gets all unit-row access rights this user is member of, either directly, along with its units, or as a role is a container of.
        /// </summary>
        /// <value>The table access rights.</value>
        public ICollection<TableUnitAccessRight> TableUnitAccessRights
        {
            get
            {
                var resultList = new List<TableUnitAccessRight>();

                var currentUserName = Name;

                Domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        // Each row ties a table and access type to one unit, so the same table may
                        // appear once for every unit.
                        cmd.CommandText = String.Format("select {0}, {1}, {2} from {3}", "table_id", "unit_id", "access_type", Domain.GetObjectFullName("meta_user_acl_unit_access"));
                    },
                    reader =>
                    {
                        var tableId = DbValue.GetGuid(reader, "table_id").GetValueOrDefault();
                        var unitId = DbValue.GetGuid(reader, "unit_id").GetValueOrDefault();
                        var dataAction = (DataAction)DbValue.GetInteger(reader, "access_type").GetValueOrDefault();

                        resultList.Add(new TableUnitAccessRight(new Table(tableId, Domain), new User(currentUserName, Domain), unitId, dataAction));
                    });

                return resultList;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                // An empty name is treated as uncached, so the procedure runs again until it
                // returns something non-empty.
                if (!String.IsNullOrEmpty(_name))
                {
                    return _name;
                }

                var userNameParam = Domain.DbAccess.CreateParameter("result", OdbcType.NVarChar, null);
                // The output buffer holds 64 characters, so a longer name from the procedure is
                // cut to that length.
                userNameParam.Size = 64;
                userNameParam.Direction = ParameterDirection.Output;

                Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = String.Format("{{call {0}(?)}}", Domain.GetObjectFullName("meta_get_current_user"));
                    cmd.Parameters.Add(userNameParam);
                });

                // The name is lowered so that comparisons with the lowered row owner in CanDo
                // match; a null result would throw here.
                return _name = DbValue.GetString(userNameParam.Value).ToLower();
            }
        }

        /// <summary>
        /// Changes the password of the user.
        /// </summary>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <exception cref="ArgumentNullException"><paramref name="oldPassword"/> or <paramref name="newPassword"/> are <see langword="null"/>.</exception>
        public void ChangePassword(string oldPassword, string newPassword)
        {
            if (oldPassword == null)
            {
                throw new ArgumentNullException("oldPassword");
            }

            if (newPassword == null)
            {
                throw new ArgumentNullException("newPassword");
            }

            // Both passwords go as bound parameters, so quotes in them need no escaping.
            Domain.DbAccess.ExecuteNonQuery(cmd =>
            {
                cmd.CommandText = String.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_curr_user_password"));
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_old_password", OdbcType.NVarChar, oldPassword));
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_new_password", OdbcType.NVarChar, newPassword));
            });
        }

        #region Helper methods

        private object ReadProperty(string propertyName)
        {
            object propertyValue = null;

            _domain.DbAccess.ExecuteScalar(cmd =>
            {
                // The column name is put straight into the SQL text, so only fixed internal names
                // may be passed.
                cmd.CommandText = String.Format("select {0} from {1} where {2}=?", propertyName, Domain.GetObjectFullName("meta_current_user"), "user_name");
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("user_name", OdbcType.NVarChar, Name));
            },
            result =>
            {
                propertyValue = result;
            });

            return propertyValue;
        }

        private void WriteProperty(string propertyName, object propertyValue, OdbcType propertyType)
        {
            var count = _domain.DbAccess.ExecuteNonQuery(
                cmd =>
                {
                    // The update carries no where clause and relies on the view to expose only the
                    // current user's row.
                    cmd.CommandText = String.Format("update {0} set {1}=?", Domain.GetObjectFullName("meta_current_user"), propertyName);
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("value", propertyType, DbValue.GetDbValue(propertyValue)));
                });

            // Zero affected rows means the view gave no row for this user, which is reported as a
            // failure rather than ignored silently.
            if (count < 1)
            {
                throw new DbOperationException();
            }
        }

        #endregion

        #region Permissions
        /// <summary>
        /// Checks whether the current user has been granted with data actions rights to a whole table, indirectly, via the user's roles and units.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="dataAction">The data action.</param>
        /// <returns><see langword="true" /> if access is allowed; otherwise, <see langword="false" />.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="table" /> is <see langword="null"/>.</exception>
        public Boolean CanDo(Table table, DataAction dataAction)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            // Delegates to the id overload, which checks full, then unit, then own-row access.
            return CanDo(table.Id, dataAction);
        }

        /// <summary>
        /// Checks whether the current user has been granted with data actions rights to a whole table, indirectly, via the user's roles and units.
        /// </summary>
        /// <param name="tableId">The table identifier.</param>
        /// <param name="dataAction">The data action.</param>
        /// <returns><see langword="true" /> if access is allowed; otherwise, <see langword="false" />.</returns>
        public Boolean CanDo(Guid tableId, DataAction dataAction)
        {
            // The three views are tried in turn and the first match returns, so at most three
            // queries are issued.
            var entryWasFound = false;

            Domain.DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = String.Format("select 1 from {0} where {1}=? and {2}=?", Domain.GetObjectFullName("meta_user_acl_full_access"), "table_id", "access_type");
                    // The Guid is sent as its 16 bytes from ToByteArray, which must match how the
                    // table id column is stored.
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, tableId.ToByteArray()));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("access_type", OdbcType.Int, (int)dataAction));
                },
                result =>
                {
                    entryWasFound = DbValue.GetInteger(result) == 1;
                });

            if (entryWasFound)
            {
                return entryWasFound;
            }

            // Any unit-scoped entry counts here, whatever unit it names, because no row owner is
            // known.
            Domain.DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = String.Format("select 1 from {0} where {1}=? and {2}=?", Domain.GetObjectFullName("meta_user_acl_unit_access"), "table_id", "access_type");
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, tableId.ToByteArray()));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("access_type", OdbcType.Int, (int)dataAction));
                },
                result =>
                {
                    entryWasFound = (DbValue.GetInteger(result) == 1);
                });

            if (entryWasFound)
            {
                return entryWasFound;
            }

            // Any own-row entry counts too, so true means the user may act on at least some rows.
            Domain.DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = String.Format("select 1 from {0} where {1}=? and {2}=?", Domain.GetObjectFullName("meta_user_acl_own_rows"), "table_id", "access_type");
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, tableId.ToByteArray()));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("access_type", OdbcType.Int, (int)dataAction));
                },
                result =>
                {
                    entryWasFound = (DbValue.GetInteger(result) == 1);
                });

            return entryWasFound;
        }

        /// <summary>
        /// Checks whether the current user has been granted with data action rights to specific table's rows, indirectly, via the user's roles and units.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="dataAction">The data action.</param>
        /// <param name="rowOwner">The row owner.</param>
        /// <returns><see langword="true" /> if access is allowed; otherwise, <see langword="false" />.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="table"/> is <see langword="null" />.</exception>
        public Boolean CanDo(Table table, DataAction dataAction, string rowOwner)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            return CanDo(table.Id, dataAction, rowOwner);
        }

        /// <summary>
        /// Checks whether the current user has been granted with data action rights to specific table's rows, indirectly, via the user's roles and units.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="dataAction">The data action.</param>
        /// <param name="rowOwner">The row owner.</param>
        /// <returns><see langword="true" /> if access is allowed; otherwise, <see langword="false" />.</returns>/// 
        /// <exception cref="ArgumentNullException"><paramref name="table"/> is <see langword="null"/> or <paramref name="rowOwner"/> is <see langword="null"/>.</exception>
        public Boolean CanDo(Table table, DataAction dataAction, IUser rowOwner)
        {
            // A null row owner throws NullReferenceException here instead of the documented
            // ArgumentNullException.
            return CanDo(table, dataAction, rowOwner.Name);
        }

        /// <summary>
        /// Checks whether the current user has been granted with data action rights to specific table's rows, indirectly, via the user's roles and units.
        /// </summary>
        /// <param name="tableId">The table identifier.</param>
        /// <param name="dataAction">The data action.</param>
        /// <param name="rowOwner">The row owner.</param>
        /// <returns><see langword="true" /> if access is allowed; otherwise, <see langword="false" />.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="rowOwner"/> is <see langword="null"/>.</exception>
        public Boolean CanDo(Guid tableId, DataAction dataAction, IUser rowOwner)
        {
            return CanDo(tableId, dataAction, rowOwner.Name);
        }

        /// <summary>
        /// Checks whether the current user has been granted with data action rights to specific table's rows, indirectly, via the user's roles and units.
        /// </summary>
        /// <param name="tableId">The table identifier.</param>
        /// <param name="dataAction">The data action.</param>
        /// <param name="rowOwner">Name of the row owner.</param>
        /// <returns><see langword="true" /> if access is allowed; otherwise, <see langword="false" />.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="rowOwner"/> is <see langword="null"/>.</exception>
        public Boolean CanDo(Guid tableId, DataAction dataAction, string rowOwner)
        {
            if (rowOwner == null)
            {
                throw new ArgumentNullException("rowOwner");
            }

            // A name of only whitespace is rejected the same way as an empty one.
            if (rowOwner.Trim().Length == 0)
            {
                throw new ArgumentException("Row owner cannot be empty.");
            }

            // Lowered to match the lowered form of Name used in the own-row comparison.
            rowOwner = rowOwner.Trim().ToLower();

            var owner = Domain.GetUser(rowOwner);

            // An owner the domain does not know cannot own rows, so access is refused without
            // querying.
            if (owner == null)
            {
                return false;
            }

            var entryWasFound = false;

            Domain.DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = String.Format("select 1 from {0} where {1}=? and {2}=?", Domain.GetObjectFullName("meta_user_acl_full_access"), "table_id", "access_type");
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, tableId.ToByteArray()));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("access_type", OdbcType.Int, (int)dataAction));
                },
                result =>
                {
                    entryWasFound = DbValue.GetInteger(result) == 1;
                });

            if (entryWasFound)
            {
                return entryWasFound;
            }

            // Own-row rights apply only when the row belongs to the signed-in user.
            if (rowOwner == Domain.CurrentUser.Name)
            {
                Domain.DbAccess.ExecuteScalar(
                    cmd =>
                    {
                        cmd.CommandText = String.Format("select 1 from {0} where {1}=? and {2}=?", Domain.GetObjectFullName("meta_user_acl_own_rows"), "table_id", "access_type");
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, tableId.ToByteArray()));
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter("access_type", OdbcType.Int, (int)dataAction));
                    },
                    result =>
                    {
                        entryWasFound = DbValue.GetInteger(result) == 1;
                    });

                if (entryWasFound)
                {
                    return entryWasFound;
                }
            }
            
            // The owner's units are loaded once up front, so the reader below does not query per
            // row.
            var ownerUnits = owner.Units.ToList();

            Domain.DbAccess.ExecuteReader(
                cmd =>
                {
                    cmd.CommandText = String.Format("select {0} from {1} where {2}=? and {3}=?", "unit_id", Domain.GetObjectFullName("meta_user_acl_unit_access"), "table_id", "access_type");
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, tableId.ToByteArray()));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("access_type", OdbcType.Int, (int)dataAction));
                },
                reader =>
                {
                    var unitId = DbValue.GetGuid(reader["unit_id"]).GetValueOrDefault();

                    // Access is granted when any unit-scoped entry names a unit the row owner
                    // belongs to; later rows are still read after a match.
                    if (ownerUnits.Any(u => u.Id == unitId))
                    {
                        entryWasFound = true;
                    }
                });

            return entryWasFound;
        }
        #endregion

        /// <summary>
        /// Gets all user's units, either directly, or from container roles the user is a member of.
        /// </summary>
        /// <value>The units.</value>
        public ICollection<Unit> Units
        {
            get
            {
                var resultList = new List<Unit>();

                Domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        // The subquery selects the user's unit ids, so a unit is listed once even
                        // when the user is linked to it many times.
                        cmd.CommandText = String.Format
                        (
                            @"select {0},{1} from {2} where {3} in (select {4} from {5} where {6}=?)",
                            "unit_id", "unit_name", Domain.GetObjectFullName("meta_units"), "unit_id", "unit_id", Domain.GetObjectFullName("meta_user_units"), "user_name"
                        );

                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter("user_name", OdbcType.NVarChar, Name));
                    },
                    reader =>
                    {
                        var unitId = DbValue.GetGuid(reader, "unit_id").GetValueOrDefault();
                        var unitName = DbValue.GetString(reader, "unit_name");

                        resultList.Add(new Unit(unitId, unitName, Domain));
                    });

                return resultList;
            }
        }

        /// <summary>
        /// Gets all user's roles as an implemented user's member.
        /// </summary>
        /// <value>The roles.</value>
        public ICollection<Role> Roles
        {
            get
            {
                var resultList = new List<Role>();

                var currentUserName = Name;

                Domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        cmd.CommandText = String.Format("select {0} from {1} where {2}=?", "container_role_name", Domain.GetObjectFullName("meta_user_roles"), "user_name");
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter("user_name", OdbcType.NVarChar, currentUserName));
                    },
                    reader =>
                    {
                        // Only the directly recorded container role names are returned; each role
                        // is built from its name alone.
                        resultList.Add(new Role(DbValue.GetString(reader, "container_role_name"), Domain));
                    });

                return resultList;
            }
        }

        /// <summary>
        /// Refreshes the object.
        /// </summary>
        public void Refresh()
        {
            // Clearing the cache makes the next read of each property query the database again;
            // computed lists are never cached, so they need no clearing here.
            _name = null;
            _displayName = null;
            _canChangeSchema = null;
            _canChangeSecurity = null;
        }

        private readonly Domain _domain;
        private string _name;
        private string _displayName;
        private Boolean? _canChangeSchema;
        private Boolean? _canChangeSecurity;
    }
}
