/*
 * Represents one domain user and reads or changes its stored attributes through the owning
 * Domain's DbAccess and GetObjectFullName. The display name and the three permission flags are
 * loaded lazily on first get and cached in nullable fields. Their setters write through stored
 * procedures or an UPDATE and refresh the cache only after the call returns. Refresh empties that
 * cache so the next get reads the database again. The collection properties are never cached: each
 * get runs a new query and builds new objects. Every query is keyed by the trimmed, lower-cased
 * name fixed in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Text;

namespace Lormevex.Core
{
    public sealed class User : IRemovable, IUser, IRefreshable
    {
        private readonly Domain _domain;
        /// <summary>
        /// Normalized user name that every query and procedure call in this class binds as its key;
        /// it cannot change after construction.
        /// </summary>
        private readonly string _userName;
        private string _displayName;
        /// <summary>
        /// For this field and the two flag fields below, null means not read yet; the getter fills
        /// it on first use and Refresh sets it back to null.
        /// </summary>
        private bool? _canLogon;
        private bool? _canChangeSchema;
        private bool? _canChangeSecurity;
        
        internal User(string userName, Domain domain)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            // A name made only of whitespace is rejected, because after trimming it would become
            // an empty key.
            if (userName.Trim().Length == 0)
            {
                throw new ArgumentException("User name cannot be empty.");
            }
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }

            // Culture-sensitive ToLower on the trimmed input, so for example "  Ivan " is stored
            // as "ivan"; callers passing either form refer to the same user.
            _userName = userName.Trim().ToLower(); // некоторые СУБД не делают разницы между регистрами букв
            _domain = domain;
        }

        /// <summary>
        /// Gets the domain.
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
                // The first get reads display_name from meta_user_names and caches it; if the
                // result is null, the ?? leaves the field null and the next get queries again.
                return _displayName ?? (_displayName = DbValue.GetString(ReadProperty("display_name", "meta_user_names")));
            }
            set
            {
                if (value != null)
                {
                    value = value.Trim();
                }
                // The write is skipped only when a non-empty cached value equals the trimmed
                // input: with "Ann" cached, setting " Ann " makes no database call. An unread
                // (null) cache always leads to a write.
                if (!string.IsNullOrEmpty(_displayName) && _displayName == value)
                {
                    return;
                }
                // The write updates the display_name column in meta_users and throws when no row
                // matches. In that case the cached value below is left unchanged.
                WriteProperty("display_name", value, OdbcType.NVarChar);
                _displayName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can logon.
        /// </summary>
        /// <value><c>true</c> if this instance can logon; otherwise, <c>false</c>.</value>
        public bool CanLogon
        {
            get
            {
                // A stored value of 1 reads as true and anything else reads as false; the bool is
                // cached in the nullable field, and .Value returns it.
                return _canLogon ?? (_canLogon = DbValue.GetInteger(ReadProperty("can_login", "meta_users")) == 1).Value;
            }
            set
            {
                // Comparing bool? with bool is false while the cache is null, so the first set
                // after construction or Refresh always calls the procedure, even if the stored
                // value already matches.
                if (_canLogon == value)
                {
                    return;
                }
                _domain.DbAccess.ExecuteNonQuery(
                    cmd =>
                    {
                        // ODBC call escape syntax for a stored procedure. The ? placeholders are
                        // bound by position, so the parameters must be added in the procedure's
                        // argument order: user name first, then the flag as 1 or 0.
                        cmd.CommandText = string.Format(
                            "{{call {0}(?,?)}}",
                            _domain.GetObjectFullName("meta_set_user_login"));
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter("a_user_name", OdbcType.NVarChar, Name));
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter("a_can_login", OdbcType.Int, value ? 1 : 0));
                    });
                // The cache is assigned only after ExecuteNonQuery returns, so a failed call
                // leaves the previous cached state.
                _canLogon = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can change schema.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance can change schema; otherwise, <c>false</c>.
        /// </value>
        public bool CanChangeSchema
        {
            get
            {
                // Same lazy read and "equals 1" rule as CanLogon, applied to the can_change_schema
                // column of meta_users.
                return _canChangeSchema ?? (_canChangeSchema = DbValue.GetInteger(ReadProperty("can_change_schema", "meta_users")) == 1).Value;
            }

            set
            {
                if (_canChangeSchema == value)
                {
                    return;
                }
                // Same pattern as CanLogon: a procedure call with the name and 1 or 0, then the
                // cache update.
                _domain.DbAccess.ExecuteNonQuery(
                    cmd =>
                    {
                        cmd.CommandText = string.Format(
                            "{{call {0}(?,?)}}", 
                            _domain.GetObjectFullName("meta_set_user_change_schema"));
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter("a_user_name", OdbcType.NVarChar, Name));
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter("a_can_change_schema", OdbcType.Int, value ? 1 : 0));
                    });
                _canChangeSchema = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="User"/>
        /// can change security.
        /// </summary>
        /// <value><c>true</c> if can change security; otherwise, <c>false</c>.</value>
        public bool CanChangeSecurity
        {
            get
            {
                // Reads can_change_security from meta_users with the same rule: 1 gives true, any
                // other value false.
                return _canChangeSecurity ?? (_canChangeSecurity = DbValue.GetInteger(ReadProperty("can_change_security", "meta_users")) == 1).Value;
            }

            set
            {
                if (_canChangeSecurity == value)
                {
                    return;
                }
                // A procedure call with the user name and 1 or 0; the cached flag changes only if
                // the call does not throw.
                _domain.DbAccess.ExecuteNonQuery(
                    cmd =>
                    {
                        cmd.CommandText = string.Format(
                            "{{call {0}(?,?)}}", 
                            _domain.GetObjectFullName("meta_set_user_change_security"));
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter("a_user_name", OdbcType.NVarChar, Name));
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter("a_can_change_security", OdbcType.Int, value ? 1 : 0));
                    });
                _canChangeSecurity = value;
            }
        }

        /// <summary>
        /// Gets the units.
        /// </summary>
        /// <value>The units.</value>
        public ICollection<Unit> Units
        {
            get
            {
                // Each get runs a new query and returns a new list, so repeated reads hit the
                // database, and changes to the returned list are not stored.
                var resultList = new List<Unit>();
                _domain.DbAccess.ExecuteReader(cmd =>
                    {
                        // The subquery selects the unit ids linked to this user in
                        // meta_user_units, and the outer query fetches the id and name of those
                        // units from meta_units.
                        cmd.CommandText = string.Format(
                            "select {0},{1} from {2} where {3} in (select {4} from {5} where {6}=?)",
                            "unit_id",
                            "unit_name",
                            _domain.GetObjectFullName("meta_units"),
                            "unit_id",
                            "unit_id",
                            _domain.GetObjectFullName("meta_user_units"),
                            "user_name");
                        
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                            "user_name",
                            OdbcType.NVarChar,
                            Name));
                    },
                    reader =>
                    {
                        // A null unit_id becomes Guid.Empty through GetValueOrDefault, so such a
                        // row still yields a Unit.
                        var unitId = DbValue.GetGuid(reader, "unit_id").GetValueOrDefault();
                        var unitName = DbValue.GetString(reader, "unit_name");
                        resultList.Add(new Unit(unitId, unitName, _domain));
                    });
                return resultList;
            }
        }

        /// <summary>
        /// Gets the roles.
        /// </summary>
        /// <value>The roles.</value>
        public ICollection<Role> Roles
        {
            get
            {
                var resultList = new List<Role>();
                _domain.DbAccess.ExecuteReader(cmd =>
                {
                    // Roles come from the container_role_name column of the user-role link table;
                    // each row gives a Role built from only its name and the domain.
                    cmd.CommandText = string.Format(
                        "select {0} from {1} where {2}=?",
                        "container_role_name",
                        _domain.GetObjectFullName("meta_user_roles"),
                        "user_name");
                    cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                        "user_name",
                        OdbcType.NVarChar,
                        Name));
                },
                reader =>
                {
                    resultList.Add(new Role(DbValue.GetString(reader, "container_role_name"), _domain));
                });
                return resultList;
            }
        }

        /// <summary>
        /// Gets the table permissions.
        /// </summary>
        /// <value>The table permissions.</value>
        public ICollection<TablePermission> TablePermissions
        {
            get
            {
                var resultList = new List<TablePermission>();
                _domain.DbAccess.ExecuteReader(cmd =>
                    {
                        // Rows are filtered on principal_name rather than user_name, and each is
                        // turned into a TablePermission that carries this user's name string, not
                        // the User object.
                        cmd.CommandText = string.Format(
                            "select {0}, {1} from {2} where {3}=?",
                            "table_id",
                            "access_type",
                            _domain.GetObjectFullName("meta_table_acl"),
                            "principal_name");
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                            "principal_name",
                            OdbcType.NVarChar, 
                            Name));
                    },
                    reader =>
                    {
                        var tableId = DbValue.GetGuid(reader, "table_id").GetValueOrDefault();
                        // A null access_type becomes 0 before the cast, and 0 matches no
                        // DataAction member because Select starts at 1.
                        var action = (DataAction)DbValue.GetInteger(reader, "access_type").GetValueOrDefault();
                        resultList.Add(new TablePermission(new Table(tableId, _domain), Name, action));
                    });
                return resultList;
            }
        }

        /// <summary>
        /// Gets the table access rights.
        /// </summary>
        /// <value>The table access rights.</value>
        public ICollection<ITableAccessRight> TableAccessRights
        {
            get
            {
                var accessRights = new List<ITableAccessRight>();

                // Three separate queries run in turn, and their results are joined in the order
                // full access, own rows, unit; the list holds no duplicate filtering across them.
                accessRights.AddRange(TableFullAccessRights.OfType<ITableAccessRight>());
                accessRights.AddRange(TableOwnRowsAccessRights.OfType<ITableAccessRight>());
                accessRights.AddRange(TableUnitAccessRights.OfType<ITableAccessRight>());
                return accessRights;
            }
        }

        /// <summary>
        /// Gets the table own rows access rights.
        /// </summary>
        /// <value>The table own rows access rights.</value>
        public ICollection<TableOwnRowsAccessRight> TableOwnRowsAccessRights
        {
            get
            {
                var resultList = new List<TableOwnRowsAccessRight>();
                _domain.DbAccess.ExecuteReader(cmd =>
                    {
                        // Own-rows rights come from meta_table_acl_own_rows; each row becomes a
                        // TableOwnRowsAccessRight bound to this User instance and a Table built
                        // only from its id.
                        cmd.CommandText = string.Format(
                            "select {0}, {1} from {2} where {3}=?",
                            "table_id",
                            "access_type",
                            _domain.GetObjectFullName("meta_table_acl_own_rows"),
                            "user_name");
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                            "user_name",
                            OdbcType.NVarChar, 
                            Name));
                    },
                    reader =>
                    {
                        var tableId = DbValue.GetGuid(reader, "table_id").GetValueOrDefault();
                        var action = (DataAction)DbValue.GetInteger(reader, "access_type").GetValueOrDefault();
                        resultList.Add(new TableOwnRowsAccessRight(new Table(tableId, _domain), this, action));
                    });
                return resultList;
            }
        }

        /// <summary>
        /// Gets the table full access access rights.
        /// </summary>
        /// <value>The table full access access rights.</value>
        public ICollection<TableFullAccessRight> TableFullAccessRights
        {
            get
            {
                var resultList = new List<TableFullAccessRight>();
                _domain.DbAccess.ExecuteReader(cmd =>
                {
                    // Full-access rights are read the same way from meta_table_acl_full_access.
                    cmd.CommandText = string.Format(
                        "select {0}, {1} from {2} where {3}=?",
                        "table_id",
                        "access_type",
                        _domain.GetObjectFullName("meta_table_acl_full_access"),
                        "user_name");
                    cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                        "user_name",
                        OdbcType.NVarChar, 
                        Name));
                },
                reader =>
                {
                    var tableId = DbValue.GetGuid(reader, "table_id").GetValueOrDefault();
                    var action = (DataAction)DbValue.GetInteger(reader, "access_type").GetValueOrDefault();
                    resultList.Add(new TableFullAccessRight(new Table(tableId, _domain), this, action));
                });
                return resultList;
            }
        }

        /// <summary>
        /// Gets the table unit access rights.
        /// </summary>
        /// <value>The table unit access rights.</value>
        public ICollection<TableUnitAccessRight> TableUnitAccessRights
        {
            get
            {
                var resultList = new List<TableUnitAccessRight>();
                _domain.DbAccess.ExecuteReader(cmd =>
                    {
                        // Unit rights also select unit_id, so one table and action can appear
                        // several times, once for each unit.
                        cmd.CommandText = string.Format(
                            "select {0}, {1}, {2} from {3} where {4}=?",
                            "table_id",
                            "unit_id",
                            "access_type",
                            _domain.GetObjectFullName("meta_table_acl_unit_access"),
                            "user_name");
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                            "user_name",
                            OdbcType.NVarChar, 
                            Name));
                    },
                    reader =>
                    {
                        var tableId = DbValue.GetGuid(reader, "table_id").GetValueOrDefault();
                        // A null unit id becomes Guid.Empty here, like the table id above.
                        var unitId = DbValue.GetGuid(reader, "unit_id").GetValueOrDefault();
                        var action = (DataAction)DbValue.GetInteger(reader, "access_type").GetValueOrDefault();
                        resultList.Add(new TableUnitAccessRight(new Table(tableId, _domain), this, unitId, action));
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
            // Returns the trimmed, lower-cased form, not the string given to the constructor.
            get { return _userName; }
        }

        /// <summary>
        /// Deletes this object.
        /// </summary>
        public void Delete()
        {
            // The stored procedure deletes the user in the database. The domain cache entry is
            // removed only after the procedure returns, so a failing call leaves the cached User
            // in place.
            _domain.DbAccess.ExecuteNonQuery(cmd =>
            {
                cmd.CommandText = string.Format("{{call {0}(?)}}", _domain.GetObjectFullName("meta_delete_user"));
                cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                    "a_user_name", OdbcType.NVarChar, Name));
            });
            _domain.DeleteUserFromCache(this);
        }

        /// <summary>
        /// Exists the specified object.
        /// </summary>
        /// <returns></returns>
        public bool Exists()
        {
            var wasFound = false;
            _domain.DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = string.Format(
                        "select count(*) from {0} where {1}=?",
                        _domain.GetObjectFullName("meta_users"),
                        "user_name");
                    // The parameter name differs from "user_name", but with ? placeholders the
                    // ODBC provider binds by position, so the name has no effect on the query.
                    cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                        "name", OdbcType.NVarChar, Name));
                },
                result =>
                {
                    var count = DbValue.GetInteger(result);
                    // A null count also counts as found; only an explicit 0 makes the method
                    // return false.
                    wasFound = count != 0 || !count.HasValue; 
                });
            return wasFound;
        }

        /// <summary>
        /// Changes the password.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        public void ChangePassword(string newPassword)
        {
            if (newPassword == null)
            {
                throw new ArgumentNullException("newPassword");
            }
            // Whitespace-only passwords are rejected, but the value passed on is not trimmed: " pw
            // " is sent with its spaces.
            if (newPassword.Trim().Length == 0)
            {
                throw new ArgumentException("New password cannot be empty.");
            }

            // The password goes straight to the stored procedure and nothing is cached on this
            // object.
            _domain.DbAccess.ExecuteNonQuery(
                cmd =>
                {
                    cmd.CommandText = string.Format(
                        "{{call {0}(?,?)}}",
                        _domain.GetObjectFullName("meta_set_user_password"));
                    cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                        "a_user_name", OdbcType.NVarChar, Name));
                    cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                        "a_new_password", OdbcType.NVarChar, newPassword));
                });
        }

        /// <summary>
        /// Gets a value indicating whether this instance is current user.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is current user; otherwise, <c>false</c>.
        /// </value>
        public bool IsCurrentUser
        {
            // Plain ordinal string comparison against the domain's current user; it matches only
            // if that name is in the same lower-cased form.
            get { return Name == _domain.CurrentUser.Name; }
        }

        /// <summary>
        /// Runs a single-value SELECT for one column of this user's row. The tableName default is
        /// meta_users, though every caller in this class passes the table explicitly.
        /// </summary>
        private object ReadProperty(string propertyName, string tableName = "meta_users")
        {
            object propertyValue = null;
            _domain.DbAccess.ExecuteScalar(
                cmd =>
                {
                    // The column and table names are formatted into the SQL text, and only the
                    // user name is bound as a parameter. Callers pass fixed literals for both.
                    cmd.CommandText = string.Format(
                        "select {0} from {1} where {2}=?", 
                        propertyName,
                        _domain.GetObjectFullName(tableName),
                        "user_name");

                    cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                        "user_name",
                        OdbcType.NVarChar,
                        Name));
                },
                result =>
                {
                    // The raw scalar is returned as is; converting it to string or integer is left
                    // to the DbValue call in the getter.
                    propertyValue = result;                    
                });
            return propertyValue;
        }

        /// <summary>
        /// Updates one column of this user's meta_users row, with the value converted by
        /// DbValue.GetDbValue and bound as the given ODBC type.
        /// </summary>
        private void WriteProperty(string propertyName, object propertyValue, OdbcType propertyType)
        {
            var recordsAffected = _domain.DbAccess.ExecuteNonQuery(
                cmd =>
                {
                    cmd.CommandText = string.Format(
                        "update {0} set {1}=? where {2}=?",
                        _domain.GetObjectFullName("meta_users"),
                        propertyName,
                        "user_name");
                    cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                        "value",
                        propertyType,
                        DbValue.GetDbValue(propertyValue)));
                    cmd.Parameters.Add(_domain.DbAccess.CreateParameter(
                        "user_name",
                        OdbcType.NVarChar,
                        Name));
                });
            // No affected row means no meta_users row with this name, and this is turned into a
            // DbOperationException instead of passing silently.
            if (recordsAffected < 1)
            {
                throw new DbOperationException();
            }
        }

        public void Refresh()
        {
            // Only the lazily loaded values are reset; the name and the domain stay fixed, and the
            // collection properties always query again anyway.
            _displayName = null;
            _canLogon = null;
            _canChangeSchema = null;
            _canChangeSecurity = null;
        }
    }
}
