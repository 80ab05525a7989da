/*
 * Gives a single object-model entry point over a metadata-driven database: tables, units, roles,
 * users and options are read and changed by running SQL against meta_* tables and by calling
 * meta_* procedures through DbAccess. Instances come only from Build, which wires the
 * configuration, opens DbAccess, adjusts DBMS features and creates the current user, and Logon
 * derives a second domain with other credentials the same way. Lookups by id or by lowercased name
 * try per-domain dictionaries first, go to the database on a miss and store what they find. The
 * collection getters clear and refill those dictionaries, and Refresh drops them along with the
 * lazily read database name and recycle-bin flag.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;

namespace Lormevex.Core
{
    /// <summary>
    /// Holds no connection state of its own beyond DbAccess; every read or write goes through it,
    /// so all members share one connection string chosen when Build ran.
    /// </summary>
    public sealed class Domain : IRefreshable
    {
        /// <summary>
        /// Set once by Build; Name, DbProviderName and DbSchemaName read straight from it, and
        /// Logon copies it rather than changing it.
        /// </summary>
        private DomainConfiguration _configuration;
        /// <summary>
        /// Null until Dbms is first read, then kept for the life of the domain; Refresh does not
        /// reset it.
        /// </summary>
        private DbmsInfo _dbmsInfo;
        /// <summary>
        /// Lazily filled by DbName; null or empty means "ask the database again".
        /// </summary>
        private string _dbName;
        /// <summary>
        /// Null means the option has not been read yet; HasRecycleBin fills it on first read and
        /// the setter keeps it in step after a write.
        /// </summary>
        private bool? _hasRecycleBin;
        /// <summary>
        /// Tables are cached twice, by id and by name, and SaveTableToCache, DeleteTableFromCache
        /// and ClearTableCache always touch both maps together so a table found one way is also
        /// found the other way.
        /// </summary>
        private readonly Dictionary<Guid, Table> _tablesById = new Dictionary<Guid, Table>();
        private readonly Dictionary<string, Table> _tablesByName = new Dictionary<string, Table>();
        /// <summary>
        /// Same id/name pairing as the table maps, maintained by the unit cache helpers.
        /// </summary>
        private readonly Dictionary<Guid, Unit> _unitsById = new Dictionary<Guid, Unit>();
        private readonly Dictionary<string, Unit> _unitsByName = new Dictionary<string, Unit>();
        /// <summary>
        /// Roles and users have no id, so each has a single map keyed by lowercased name.
        /// </summary>
        private readonly Dictionary<string, Role> _rolesByName = new Dictionary<string, Role>();
        private readonly Dictionary<string, User> _userByName = new Dictionary<string, User>();

        /// <summary>
        /// Private so that Build is the only way to get an instance, which guarantees
        /// configuration, DbAccess, Dbms features and CurrentUser are set up before use.
        /// </summary>
        private Domain()
        {
        }

        public string Name
        {
            get { return _configuration.DomainName; }
        }

        public string DbProviderName
        {
            get { return _configuration.DbProviderName; }
        }

        public DomainConfiguration Configuration
        {
            get { return _configuration; }
        }

        public DbAccess DbAccess { get; private set; }

        public DbmsInfo Dbms
        {
            // Created on first access and passed this domain, so Build can call AdjustDbmsFeatures
            // on it right after DbAccess is assigned.
            get { return _dbmsInfo ?? (_dbmsInfo = new DbmsInfo(this)); }
        }

        public string DbSchemaName
        {
            get { return _configuration.DbSchemaName; }
        }

        public string DbName
        {
            get
            {
                // IsNullOrEmpty rather than a null check, so an empty name from the database is
                // not cached and the procedure runs again on the next read.
                if (string.IsNullOrEmpty(_dbName))
                {
                    DbParameter resultValue = null;

                    // The procedure returns the name through an output parameter, not a result
                    // set, hence ExecuteNonQuery plus a parameter captured by the lambda and read
                    // after the call returns.
                    DbAccess.ExecuteNonQuery(
                        cmd =>
                        {
                            // Doubled braces in the format string produce the ODBC escape "{call
                            // schema.meta_get_current_db_name(?)}".
                            cmd.CommandText = string.Format("{{call {0}(?)}}",
                                GetObjectFullName("meta_get_current_db_name"));

                            resultValue = DbAccess.CreateParameter("result", OdbcType.NVarChar, null);
                            // An output NVarChar needs an explicit Size for the driver to allocate
                            // a buffer; 64 characters is the room given for the returned name.
                            resultValue.Direction = System.Data.ParameterDirection.Output;
                            resultValue.Size = 64;
                            cmd.Parameters.Add(resultValue);
                        }
                        );
                    _dbName = (string)resultValue.Value;
                }

                return _dbName;
            }
        }

        public bool HasRecycleBin
        {
            get
            {
                // Only the first read queries meta_options; later reads return the cached value
                // until Refresh clears it.
                if (!_hasRecycleBin.HasValue)
                {
                    DbAccess.ExecuteScalar(
                        cmd =>
                        {
                            cmd.CommandText = string.Format("select {0} from {1} where {2}=?",
                                "int_value",
                                GetObjectFullName("meta_options"),
                                "option_name");

                            // The option name is bound as a parameter rather than written into the
                            // SQL text, matching the single "?" placeholder.
                            cmd.Parameters.Add(DbAccess.CreateParameter("option_name", OdbcType.NVarChar,
                                "RECYCLE_BIN"));
                        },
                        result =>
                        {
                            // The int_value column is turned into a bool by DbValue.GetBoolean;
                            // the flag stays cached from here on.
                            _hasRecycleBin = DbValue.GetBoolean(result);
                        }
                        );
                }

                // Throws InvalidOperationException if the scalar callback did not set the flag,
                // because Value is read on an empty nullable.
                return _hasRecycleBin.Value;
            }

            set
            {
                // Comparison of a bool? with a bool is false while the flag is still unread, so
                // the first set always writes to the database; after that, setting the current
                // value again is skipped.
                if (_hasRecycleBin == value)
                {
                    return;
                }

                DbAccess.ExecuteNonQuery(
                    cmd =>
                    {
                        cmd.CommandText = string.Format("{{call {0}(?)}}",
                            GetObjectFullName("meta_set_recycle_bin"));

                        // The procedure takes the flag as an integer, 1 for enabled and 0 for
                        // disabled.
                        cmd.Parameters.Add(DbAccess.CreateParameter("a_recycle_bin_enabled", OdbcType.Int,
                            value ? 1 : 0));
                    }
                    );
                // Updated only after the call returns, so a failed call leaves the cached value as
                // it was.
                _hasRecycleBin = value;
            }
        }

        /// <summary>
        /// Each read runs a full query and returns fresh Table objects; it first empties both table
        /// maps, so instances handed out earlier by GetTable are no longer the cached ones.
        /// </summary>
        public ICollection<Table> Tables
        {
            get
            {
                // Clearing before the read means the cache afterwards holds exactly the rows just
                // read, with no stale entries for tables deleted elsewhere.
                ClearTableCache();

                List<Table> resultList = new List<Table>();

                DbAccess.ExecuteReader(
                    cmd =>
                    {
                        cmd.CommandText = string.Format("select {0}, {1}, {2}, {3} from {4}",
                            "table_id",
                            "table_name",
                            "display_name",
                            "description",
                            GetObjectFullName("meta_tables"));
                    },
                    reader =>
                    {
                        // A null table_id becomes Guid.Empty through GetValueOrDefault instead of
                        // failing the read.
                        Guid id = DbValue.GetGuid(reader, "table_id").GetValueOrDefault();
                        string name = DbValue.GetString(reader, "table_name");
                        string displayName = DbValue.GetString(reader, "display_name");
                        string description = DbValue.GetString(reader, "description");
                        Table table = new Table(id, this, name, displayName, description);
                        resultList.Add(table);
                        // SaveTableToCache keeps the first entry for a key, so if two rows share a
                        // name only the first is reachable by name.
                        SaveTableToCache(table);
                    }
                    );
                return resultList;
            }
        }

        /// <summary>
        /// Same pattern as Tables: clear the unit maps, read every row of meta_units, cache and
        /// return new Unit objects.
        /// </summary>
        public ICollection<Unit> Units
        {
            get
            {
                // Clearing first drops units removed by other sessions since the last read.
                ClearUnitCache();

                List<Unit> resultList = new List<Unit>();

                DbAccess.ExecuteReader(
                    cmd =>
                    {
                        cmd.CommandText = string.Format("select {0}, {1} from {2}",
                            "unit_id", "unit_name",
                            GetObjectFullName("meta_units"));
                    },
                    reader =>
                    {
                        // A null unit_id becomes Guid.Empty, like table_id in Tables.
                        Guid id = DbValue.GetGuid(reader, "unit_id").GetValueOrDefault();
                        string name = DbValue.GetString(reader, "unit_name");
                        Unit unit = new Unit(id, name, this);
                        resultList.Add(unit);
                        SaveUnitToCache(unit);
                    }
                    );
                return resultList;
            }
        }

        /// <summary>
        /// Rebuilds the role map from meta_roles on every read; roles carry only a name.
        /// </summary>
        public ICollection<Role> Roles
        {
            get
            {
                ClearRoleCache();

                List<Role> resultList = new List<Role>();

                DbAccess.ExecuteReader(
                    cmd =>
                    {
                        cmd.CommandText = string.Format("select {0} from {1}",
                            "role_name", GetObjectFullName("meta_roles"));
                    },
                    reader =>
                    {
                        string name = DbValue.GetString(reader, "role_name");
                        Role role = new Role(name, this);
                        resultList.Add(role);
                        SaveRoleToCache(role);
                    }
                    );
                return resultList;
            }
        }

        /// <summary>
        /// Rebuilds the user map from meta_user_names on every read, with the same clear-then-fill
        /// order as the other collections.
        /// </summary>
        public ICollection<User> Users
        {
            get
            {
                ClearUserCache();

                List<User> resultList = new List<User>();

                DbAccess.ExecuteReader(
                    cmd =>
                    {
                        cmd.CommandText = string.Format("select {0} from {1}",
                            "user_name", GetObjectFullName("meta_user_names"));
                    },
                    reader =>
                    {
                        string name = DbValue.GetString(reader, "user_name");
                        User user = new User(name, this);
                        resultList.Add(user);
                        SaveUserToCache(user);
                    });
                return resultList;
            }
        }

        /// <summary>
        /// Assigned once in Build after DBMS features are adjusted; DeleteAllUsers relies on its
        /// Name to skip the logged-on user.
        /// </summary>
        public CurrentUser CurrentUser { get; private set; }

        /// <summary>
        /// Users first, then roles, in one list; both getters requery and reset their caches, so
        /// reading this property costs two queries.
        /// </summary>
        public ICollection<IPrincipal> Principals
        {
            get
            {
                List<IPrincipal> result = Users.Cast<IPrincipal>().ToList();
                result.AddRange(Roles.Cast<IPrincipal>());
                return result;
            }
        }

        /// <summary>
        /// The only factory: sets configuration and DbAccess, adjusts DBMS features, then creates
        /// CurrentUser, in that order.
        /// </summary>
        public static Domain Build(DomainConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // Private fields can be set in an object initializer here because the code is inside
            // the class; both must be set before Dbms is touched below, since DbmsInfo is built
            // with this domain.
            Domain domain = new Domain
            {
                _configuration = configuration,
                DbAccess = new DbAccess(configuration.DbConnectionString)
            };

            // Forces creation of DbmsInfo and lets it adjust itself before any caller gets the
            // domain.
            domain.Dbms.AdjustDbmsFeatures();

            // Created last so it sees a domain with a working connection and adjusted features.
            domain.CurrentUser = new CurrentUser(domain);
            return domain;
        }

        /// <summary>
        /// Returns the cached table if there is one; otherwise looks it up by id and caches it.
        /// When no row matches, the reader callback never assigns resultTable and null is returned.
        /// </summary>
        public Table GetTable(Guid tableId)
        {
            Table resultTable = GetTableFromCache(tableId);
            if (resultTable != null)
            {
                return resultTable;
            }

            DbAccess.ExecuteReader(
                cmd =>
                {
                    cmd.CommandText = string.Format("select {0}, {1}, {2} from {3} where {4}=?",
                        "table_name",
                        "display_name",
                        "description",
                        GetObjectFullName("meta_tables"), "table_id");

                    // The Guid is bound as its 16-byte array from ToByteArray, so the table_id
                    // column is compared as binary.
                    cmd.Parameters.Add(DbAccess.CreateParameter("table_id", OdbcType.Binary, tableId.ToByteArray()));
                },
                reader =>
                {
                    string name = DbValue.GetString(reader, "table_name");
                    string displayName = DbValue.GetString(reader, "display_name");
                    string description = DbValue.GetString(reader, "description");
                    // The id passed in is reused as is, and only the other columns come from the
                    // row.
                    resultTable = new Table(tableId, this, name, displayName, description);
                    SaveTableToCache(resultTable);
                }
                );

            return resultTable;
        }

        /// <summary>
        /// Blank or whitespace names are rejected; otherwise the name is trimmed and lowercased
        /// before the cache and the query see it, so "  Orders " looks up "orders".
        /// </summary>
        public Table GetTable(string tableName)
        {
            if (tableName == null)
            {
                throw new ArgumentNullException("tableName");
            }
            if (tableName.Trim().Length == 0)
            {
                throw new ArgumentException("Table name cannot be empty.");
            }

            // The lowercased name is also what the new Table object gets, not the spelling stored
            // in the row.
            tableName = tableName.Trim().ToLower();

            Table resultTable = GetTableFromCache(tableName);
            if (resultTable != null)
            {
                return resultTable;
            }

            DbAccess.ExecuteReader(
                cmd =>
                {
                    cmd.CommandText = string.Format("select {0}, {1}, {2} from {3} where {4}=?",
                        "table_id",
                        "display_name",
                        "description",
                        GetObjectFullName("meta_tables"), "table_name");

                    cmd.Parameters.Add(DbAccess.CreateParameter("table_name", OdbcType.NVarChar, tableName));
                },
                reader =>
                {
                    // Guards the callback body in case it is handed a null reader; with no
                    // matching row nothing is assigned and the method returns null.
                    if (reader != null)
                    {
                        Guid id = DbValue.GetGuid(reader, "table_id").GetValueOrDefault();
                        string displayName = DbValue.GetString(reader, "display_name");
                        string description = DbValue.GetString(reader, "description");
                        resultTable = new Table(id, this, tableName, displayName, description);
                        SaveTableToCache(resultTable);
                    }
                }
                );
            return resultTable;
        }

        /// <summary>
        /// Creates the table through meta_add_table and returns a Table for it. The name is
        /// validated and normalized first, and each system column id in parameters is sent as a
        /// binary Guid.
        /// </summary>
        public Table AddTable(Guid tableId, string tableName, TableParameters parameters)
        {
            if (tableName == null)
            {
                throw new ArgumentNullException("tableName");
            }
            if (tableName.Trim().Length == 0)
            {
                throw new ArgumentException("Table name cannot be empty.");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Trimmed and lowercased before DbRule.TestIdentifier, so the identifier check sees
            // the form that is stored.
            tableName = tableName.Trim().ToLower();

            DbRule.TestIdentifier(tableName);

            DbAccess.ExecuteNonQuery(
                cmd =>
                {
                    // Twelve placeholders, filled by the twelve parameters below; ODBC binds "?"
                    // by position, so the order of the Add calls must match the procedure's
                    // argument order.
                    cmd.CommandText = string.Format("{{call {0}(?,?,?,?,?,?,?,?,?,?,?,?)}}",
                        GetObjectFullName("meta_add_table"));

                    cmd.Parameters.Add(DbAccess.CreateParameter("a_table_id", OdbcType.Binary,
                        tableId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_table_name", OdbcType.NVarChar, tableName));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_id_column_id", OdbcType.Binary,
                        parameters.IdColumnId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_owner_column_id", OdbcType.Binary,
                        parameters.OwnerColumnId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_created_by_column_id", OdbcType.Binary,
                        parameters.CreatedByColumnId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_created_on_column_id", OdbcType.Binary,
                        parameters.CreatedOnColumnId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_updated_by_column_id", OdbcType.Binary,
                        parameters.UpdatedByColumnId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_updated_on_column_id", OdbcType.Binary,
                        parameters.UpdatedOnColumnId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_deleted_by_column_id", OdbcType.Binary,
                        parameters.DeletedByColumnId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_deleted_on_column_id", OdbcType.Binary,
                        parameters.DeletedOnColumnId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_is_active_column_id", OdbcType.Binary,
                        parameters.IsActiveColumnId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_row_version_column_id", OdbcType.Binary,
                        parameters.RowVersionColumnId.ToByteArray()));
                }
                );

            // Built from id and domain only; the name is not passed, so Table must obtain it
            // itself.
            Table table = new Table(tableId, this);

            // Indexes are added only when requested, and only after the procedure call has
            // succeeded.
            if (parameters.DefaultIndexes)
            {
                table.AddIndex(parameters.IdColumnIndexId, true, table.SystemColumns.Id);
                // The is_active index takes its own index id from the parameters.
                table.AddIndex(parameters.IsActiveColumnIndexId, table.SystemColumns.IsActive);
            }

            // Cached by id and by name once the table object exists.
            SaveTableToCache(table);
            return table;
        }

        /// <summary>
        /// Uses a default TableParameters, so its DefaultIndexes and column ids decide the result.
        /// </summary>
        public Table AddTable(Guid tableId, string tableName)
        {
            return AddTable(tableId, tableName, new TableParameters());
        }

        /// <summary>
        /// A new random Guid becomes the table id.
        /// </summary>
        public Table AddTable(string tableName, TableParameters parameters)
        {
            return AddTable(Guid.NewGuid(), tableName, parameters);
        }

        public Table AddTable(string tableName)
        {
            return AddTable(Guid.NewGuid(), tableName);
        }

        /// <summary>
        /// Deletes by id, which goes through GetTable, so a table no longer found in the database
        /// is silently ignored.
        /// </summary>
        public void DeleteTable(Table table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            DeleteTable(table.Id);
        }

        /// <summary>
        /// A missing table is a no-op, not an error; the delete itself is left to Table.Delete.
        /// </summary>
        public void DeleteTable(Guid tableId)
        {
            Table table = GetTable(tableId);
            if (table == null)
            {
                return;
            }

            table.Delete();
        }

        /// <summary>
        /// Same checks and normalization as GetTable(string), then delegates to Table.Delete; an
        /// unknown name does nothing.
        /// </summary>
        public void DeleteTable(string tableName)
        {
            if (tableName == null)
            {
                throw new ArgumentNullException("tableName");
            }
            if (tableName.Trim().Length == 0)
            {
                throw new ArgumentException("Table name cannot be empty.");
            }

            tableName = tableName.Trim().ToLower();

            Table table = GetTable(tableName);
            if (table == null)
            {
                return;
            }

            table.Delete();
        }

        /// <summary>
        /// Two passes: every reference column of every table is removed first, and only then are
        /// the tables deleted, so no table is dropped while any reference column anywhere still
        /// exists.
        /// </summary>
        public void DeleteAllTables()
        {
            foreach (Table table in Tables)
            {
                foreach (RefColumn refColumn in table.RefColumns)
                {
                    refColumn.Delete();
                }
            }
            // Tables is read again here, which requeries the database and rebuilds the table cache
            // after the first pass.
            foreach (Table table in Tables)
            {
                table.Delete();
            }
        }

        /// <summary>
        /// Prefixes a trimmed object name with the configured schema, e.g. schema "app" and
        /// "meta_tables" give "app.meta_tables". A blank schema gives the bare name. Every query
        /// and procedure call in this class gets its object name from here.
        /// </summary>
        internal string GetObjectFullName(string objectName)
        {
            if (objectName == null)
            {
                throw new ArgumentNullException("objectName");
            }
            if (objectName.Trim().Length == 0)
            {
                throw new ArgumentException("Object name cannot be empty.");
            }

            objectName = objectName.Trim();

            // A schema made only of spaces counts as no schema; the schema itself is inserted as
            // configured, not trimmed.
            if (DbSchemaName.Trim().Length != 0)
            {
                return string.Format("{0}.{1}", DbSchemaName, objectName);
            }

            return objectName;
        }

        /// <summary>
        /// Unlike AddTable and AddRole, there is no separate empty-name check here; a blank name
        /// reaches DbRule.TestIdentifier as an empty string after trimming.
        /// </summary>
        public Unit AddUnit(Guid unitId, string unitName)
        {
            if (unitName == null)
            {
                throw new ArgumentNullException("unitName");
            }

            unitName = unitName.Trim().ToLower();

            DbRule.TestIdentifier(unitName);

            // meta_add_unit takes the id as a binary Guid and the normalized name, in that
            // positional order.
            DbAccess.ExecuteNonQuery(
                cmd =>
                {
                    cmd.CommandText = string.Format("{{call {0}(?,?)}}",
                        GetObjectFullName("meta_add_unit"));

                    cmd.Parameters.Add(DbAccess.CreateParameter("a_unit_id", OdbcType.Binary, unitId.ToByteArray()));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_unit_name", OdbcType.NVarChar, unitName));
                }
                );

            // Cached only after the procedure call has returned without an exception.
            Unit unit = new Unit(unitId, unitName, this);
            SaveUnitToCache(unit);
            return unit;
        }

        public Unit AddUnit(string unitName)
        {
            return AddUnit(Guid.NewGuid(), unitName);
        }

        /// <summary>
        /// Cache first, then a query by binary id; if no row is read, null is returned and nothing
        /// is cached.
        /// </summary>
        public Unit GetUnit(Guid unitId)
        {
            Unit resultUnit = GetUnitFromCache(unitId);
            if (resultUnit != null)
            {
                return resultUnit;
            }

            DbAccess.ExecuteReader(
                cmd =>
                {
                    cmd.CommandText = string.Format("select {0} from {1} where {2}=?",
                        "unit_name",
                        GetObjectFullName("meta_units"), "unit_id");

                    cmd.Parameters.Add(DbAccess.CreateParameter("unit_id", OdbcType.Binary, unitId.ToByteArray()));
                },
                reader =>
                {
                    string name = DbValue.GetString(reader, "unit_name");
                    resultUnit = new Unit(unitId, name, this);
                    SaveUnitToCache(resultUnit);
                }
                );

            return resultUnit;
        }

        /// <summary>
        /// Normalizes the name, checks the cache, then fetches only the id with a scalar query.
        /// </summary>
        public Unit GetUnit(string unitName)
        {
            if (unitName == null)
            {
                throw new ArgumentNullException("unitName");
            }

            unitName = unitName.Trim().ToLower();

            Unit resultUnit = GetUnitFromCache(unitName);
            if (resultUnit != null)
            {
                return resultUnit;
            }

            Guid? unitId = null;

            DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = string.Format("select {0} from {1} where {2}=?",
                        "unit_id",
                        GetObjectFullName("meta_units"), "unit_name");

                    cmd.Parameters.Add(DbAccess.CreateParameter("unit_name", OdbcType.NVarChar, unitName));
                },
                result =>
                {
                    // DbValue.GetGuid yields a nullable Guid; it stays null when the scalar
                    // callback gives no id, and that leads to the null return below.
                    unitId = DbValue.GetGuid(result);
                }
                );

            if (!unitId.HasValue)
            {
                return null;
            }

            // The normalized name is used for the new Unit, so the cache key matches later
            // lookups.
            resultUnit = new Unit(unitId.Value, unitName, this);
            SaveUnitToCache(resultUnit);

            return resultUnit;
        }

        /// <summary>
        /// Deletes by id, so a unit missing from the database is ignored.
        /// </summary>
        public void DeleteUnit(Unit unit)
        {
            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }

            DeleteUnit(unit.Id);
        }

        public void DeleteUnit(Guid unitId)
        {
            Unit unit = GetUnit(unitId);
            if (unit != null)
            {
                unit.Delete();
            }
        }

        /// <summary>
        /// Reading Units requeries and refills the unit cache before each unit is deleted.
        /// </summary>
        public void DeleteAllUnits()
        {
            foreach (Unit unit in Units)
            {
                unit.Delete();
            }
        }

        /// <summary>
        /// Rejects blank names, normalizes, validates the identifier, creates the role, then caches
        /// it.
        /// </summary>
        public Role AddRole(string roleName)
        {
            if (roleName == null)
            {
                throw new ArgumentNullException("roleName");
            }
            if (roleName.Trim().Length == 0)
            {
                throw new ArgumentException("Role name cannot be empty.");
            }

            roleName = roleName.Trim().ToLower();

            DbRule.TestIdentifier(roleName);

            DbAccess.ExecuteNonQuery(
                cmd =>
                {
                    cmd.CommandText = string.Format("{{call {0}(?)}}",
                        GetObjectFullName("meta_add_role"));

                    cmd.Parameters.Add(DbAccess.CreateParameter("a_role_name", OdbcType.NVarChar, roleName));
                }
                );

            Role role = new Role(roleName, this);
            SaveRoleToCache(role);
            return role;
        }

        /// <summary>
        /// Existence is tested with "select 1"; a scalar of 1 means the role row is there, and
        /// anything else, including no callback, means null is returned.
        /// </summary>
        public Role GetRole(string roleName)
        {
            if (roleName == null)
            {
                throw new ArgumentNullException("roleName");
            }
            if (roleName.Trim().Length == 0)
            {
                throw new ArgumentException("Role name cannot be empty.");
            }

            roleName = roleName.Trim().ToLower();

            Role resultRole = GetRoleFromCache(roleName);
            if (resultRole != null)
            {
                return resultRole;
            }

            bool rowWasFound = false;

            DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = string.Format("select 1 from {0} where {1}=?",
                        GetObjectFullName("meta_roles"), "role_name");

                    cmd.Parameters.Add(DbAccess.CreateParameter("role_name", OdbcType.NVarChar, roleName));
                },
                result =>
                {
                    // Any other integer, or a missing value, leaves rowWasFound false.
                    rowWasFound = (DbValue.GetInteger(result) == 1);
                }
                );

            if (!rowWasFound)
            {
                return null;
            }

            // Roles have no columns beyond the name, so a found row is enough to build the object.
            resultRole = new Role(roleName, this);
            SaveRoleToCache(resultRole);
            return resultRole;
        }

        public void DeleteRole(Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }

            DeleteRole(role.Name);
        }

        /// <summary>
        /// Trimming and lowercasing are left to GetRole; a role not found is ignored.
        /// </summary>
        public void DeleteRole(string roleName)
        {
            if (roleName == null)
            {
                throw new ArgumentNullException("roleName");
            }
            if (roleName.Trim().Length == 0)
            {
                throw new ArgumentException("Role name cannot be empty.");
            }

            Role role = GetRole(roleName);
            if (role != null)
            {
                role.Delete();
            }
        }

        /// <summary>
        /// Reads Roles, which rebuilds the role cache, then deletes each role in turn.
        /// </summary>
        public void DeleteAllRoles()
        {
            foreach (Role role in Roles)
            {
                role.Delete();
            }
        }

        /// <summary>
        /// A null or empty password is sent as an empty string, so the procedure always gets a
        /// non-null value; other passwords are passed as given, without trimming.
        /// </summary>
        public User AddUser(string userName, string userPassword = null)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            if (userName.Trim().Length == 0)
            {
                throw new ArgumentException("User name cannot be empty.");
            }

            userName = userName.Trim().ToLower();

            DbRule.TestIdentifier(userName);

            if (string.IsNullOrEmpty(userPassword))
            {
                userPassword = string.Empty;
            }

            // meta_add_user gets the normalized name and the password in positional order.
            DbAccess.ExecuteNonQuery(
                cmd =>
                {
                    cmd.CommandText = string.Format("{{call {0}(?,?)}}",
                        GetObjectFullName("meta_add_user"));

                    cmd.Parameters.Add(DbAccess.CreateParameter("a_user_name",OdbcType.NVarChar, userName));
                    cmd.Parameters.Add(DbAccess.CreateParameter("a_user_password", OdbcType.NVarChar, userPassword));
                }
                );

            User user = new User(userName, this);
            SaveUserToCache(user);
            return user;
        }

        /// <summary>
        /// Same "select 1" existence test as GetRole, against meta_user_names.
        /// </summary>
        public User GetUser(string userName)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            if (userName.Trim().Length == 0)
            {
                throw new ArgumentException("User name cannot be empty.");
            }

            userName = userName.Trim().ToLower();

            User resultUser = GetUserFromCache(userName);
            if (resultUser != null)
            {
                return resultUser;
            }

            bool userWasFound = false;

            DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = string.Format("select 1 from {0} where {1}=?",
                        GetObjectFullName("meta_user_names"), "user_name");

                    cmd.Parameters.Add(DbAccess.CreateParameter("user_name", OdbcType.NVarChar, userName));
                },
                dbValue =>
                {
                    userWasFound = (DbValue.GetInteger(dbValue) == 1);
                }
                );

            if (!userWasFound)
            {
                return null;
            }

            resultUser = new User(userName, this);
            SaveUserToCache(resultUser);
            return resultUser;
        }

        public void DeleteUser(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            DeleteUser(user.Name);
        }

        /// <summary>
        /// Normalization happens inside GetUser; an unknown user is ignored.
        /// </summary>
        public void DeleteUser(string userName)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            if (userName.Trim().Length == 0)
            {
                throw new ArgumentException("User name cannot be empty.");
            }

            User user = GetUser(userName);
            if (user != null)
            {
                user.Delete();
            }
        }

        public void DeleteAllUsers()
        {
            //do not delete the active user!
            string currentUserName = CurrentUser.Name;
            // Compares against the current user's name, so that one user survives; the other users
            // are deleted one by one.
            foreach (User user in Users.Where(user => user.Name != currentUserName))
            {
                user.Delete();
            }
        }

        /// <summary>
        /// Roles are checked before users, both in the cache and in the type switch, so a name
        /// cached as a role is returned as a role. On a miss, one query on meta_principals gives
        /// the kind of principal.
        /// </summary>
        public IPrincipal GetPrincipal(string principalName)
        {
            if (principalName == null)
            {
                throw new ArgumentNullException("principalName");
            }
            if (principalName.Trim().Length == 0)
            {
                throw new ArgumentException("Principal name cannot be empty.");
            }
            principalName = principalName.Trim().ToLower();

            IPrincipal resultPrincipal = GetRoleFromCache(principalName);
            if (resultPrincipal != null)
            {
                return resultPrincipal;
            }
            resultPrincipal = GetUserFromCache(principalName);
            if (resultPrincipal != null)
            {
                return resultPrincipal;
            }

            // Starts empty so that, if the callback never sets it, the switch matches no case and
            // null is returned.
            string principalType = string.Empty;

            DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = string.Format("select {0} from {1} where {2}=?",
                        "principal_type",
                        GetObjectFullName("meta_principals"), "principal_name");

                    cmd.Parameters.Add(DbAccess.CreateParameter("principal_name", OdbcType.NVarChar, principalName));
                },
                result =>
                {
                    principalType = DbValue.GetString(result);
                }
                );

            // Only the exact values "role" and "user" are recognised; any other type string yields
            // null and caches nothing.
            switch (principalType)
            {
                case "role":
                    Role role = new Role(principalName, this);
                    SaveRoleToCache(role);
                    return role;

                case "user":
                    User user = new User(principalName, this);
                    SaveUserToCache(user);
                    return user;
            }
            return null;
        }

        /// <summary>
        /// Tables go first, so their reference columns and rows are gone before units, roles and
        /// finally users (except the current one) are deleted.
        /// </summary>
        public void DeleteAll()
        {
            DeleteAllTables();
            DeleteAllUnits();
            DeleteAllRoles();
            DeleteAllUsers();
        }

        /// <summary>
        /// Returns a new domain connected as another user; this domain and its connection stay as
        /// they were. The user name is normalized, but the password is only checked for blank and
        /// passed as given.
        /// </summary>
        public Domain Logon(string userName, string userPassword)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }
            if (userName.Trim().Length == 0)
            {
                throw new ArgumentException("User name cannot be empty.");
            }
            if (userPassword == null)
            {
                throw new ArgumentNullException("userPassword");
            }
            if (userPassword.Trim().Length == 0)
            {
                throw new ArgumentException("User password cannot be empty.");
            }

            userName = userName.Trim().ToLower();
            // The builder is chosen by provider name; a provider with no registered builder stops
            // the logon before any connection is attempted.
            ConnectionStringBuilder connectionStringBuilder
                = ConnectionStringBuilders.GetBuilder(DbProviderName);

            if (connectionStringBuilder == null)
            {
                throw new InvalidOperationException("There is no connection builder to parse the connection string.");
            }

            // Starts from the live connection string, so server, database and other settings are
            // kept and only the credentials are replaced.
            connectionStringBuilder.Parse(DbAccess.DbConnection.ConnectionString);
            connectionStringBuilder.UserName = userName;
            connectionStringBuilder.UserPassword = userPassword;

            // Works on a copy so the current domain's configuration keeps its original connection
            // string.
            DomainConfiguration domainConfiguration = _configuration.CreateCopy();
            domainConfiguration.DbConnectionString = connectionStringBuilder.Build();

            // Build opens the new DbAccess, adjusts features and creates a CurrentUser for the new
            // credentials.
            return Build(domainConfiguration);
        }

        /// <summary>
        /// Resets the lazily read values and all four caches so that the next access goes to the
        /// database; Dbms and CurrentUser are kept.
        /// </summary>
        public void Refresh()
        {
            _dbName = null;
            _hasRecycleBin = null;
            ClearTableCache();
            ClearUnitCache();
            ClearRoleCache();
            ClearUserCache();
        }

        /// <summary>
        /// Keeps the first entry for each key, so a second table with the same id or name does not
        /// replace the cached one; unlike the other Save helpers it does not check for null.
        /// </summary>
        private void SaveTableToCache(Table table)
        {
            if (!_tablesById.ContainsKey(table.Id))
            {
                _tablesById.Add(table.Id, table);
            }
            if (!_tablesByName.ContainsKey(table.Name))
            {
                _tablesByName.Add(table.Name, table);
            }
        }

        private Table GetTableFromCache(Guid tableId)
        {
            if (_tablesById.ContainsKey(tableId))
            {
                return _tablesById[tableId];
            }
            return null;
        }

        private Table GetTableFromCache(string tableName)
        {
            if (_tablesByName.ContainsKey(tableName))
            {
                return _tablesByName[tableName];
            }
            return null;
        }

        /// <summary>
        /// Internal so other types in the assembly can remove a table from both maps, e.g. after it
        /// is deleted; a table that is not cached is ignored.
        /// </summary>
        internal void DeleteTableFromCache(Table table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (_tablesById.ContainsKey(table.Id))
            {
                _tablesById.Remove(table.Id);
            }
            if (_tablesByName.ContainsKey(table.Name))
            {
                _tablesByName.Remove(table.Name);
            }
        }

        private void ClearTableCache()
        {
            _tablesById.Clear();
            _tablesByName.Clear();
        }

        /// <summary>
        /// Same first-entry-wins rule as the table cache, applied to both unit maps.
        /// </summary>
        private void SaveUnitToCache(Unit unit)
        {
            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }

            if (!_unitsById.ContainsKey(unit.Id))
            {
                _unitsById.Add(unit.Id, unit);
            }
            if (!_unitsByName.ContainsKey(unit.Name))
            {
                _unitsByName.Add(unit.Name, unit);
            }
        }

        private Unit GetUnitFromCache(Guid unitId)
        {
            if (_unitsById.ContainsKey(unitId))
            {
                return _unitsById[unitId];
            }
            return null;
        }

        /// <summary>
        /// Expects the already lowercased name, since keys are stored in that form by the callers.
        /// </summary>
        private Unit GetUnitFromCache(string unitName)
        {
            if (unitName == null)
            {
                throw new ArgumentNullException("unitName");
            }

            if (_unitsByName.ContainsKey(unitName))
            {
                return _unitsByName[unitName];
            }
            return null;
        }

        /// <summary>
        /// Removes the unit from both maps; keys that are absent are skipped.
        /// </summary>
        internal void DeleteUnitFromCache(Unit unit)
        {
            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }

            if (_unitsById.ContainsKey(unit.Id))
            {
                _unitsById.Remove(unit.Id);
            }
            if (_unitsByName.ContainsKey(unit.Name))
            {
                _unitsByName.Remove(unit.Name);
            }
        }

        private void ClearUnitCache()
        {
            _unitsById.Clear();
            _unitsByName.Clear();
        }

        /// <summary>
        /// A role already cached under the same name is kept rather than replaced.
        /// </summary>
        private void SaveRoleToCache(Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }

            if (!_rolesByName.ContainsKey(role.Name))
            {
                _rolesByName.Add(role.Name, role);
            }
        }

        /// <summary>
        /// Looks up the exact key, so callers must pass the trimmed, lowercased name.
        /// </summary>
        private Role GetRoleFromCache(string roleName)
        {
            if (roleName == null)
            {
                throw new ArgumentNullException("roleName");
            }

            if (!_rolesByName.ContainsKey(roleName))
            {
                return null;
            }
            return _rolesByName[roleName];
        }

        /// <summary>
        /// Internal removal hook for roles; a missing name is ignored.
        /// </summary>
        internal void DeleteRoleFromCache(Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }

            if (_rolesByName.ContainsKey(role.Name))
            {
                _rolesByName.Remove(role.Name);
            }
        }

        private void ClearRoleCache()
        {
            _rolesByName.Clear();
        }

        /// <summary>
        /// A user already cached under the same name is kept rather than replaced.
        /// </summary>
        private void SaveUserToCache(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (!_userByName.ContainsKey(user.Name))
            {
                _userByName.Add(user.Name, user);
            }
        }

        /// <summary>
        /// Like GetRoleFromCache, it matches only the normalized name.
        /// </summary>
        private User GetUserFromCache(string userName)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            if (!_userByName.ContainsKey(userName))
            {
                return null;
            }
            return _userByName[userName];
        }

        /// <summary>
        /// Internal removal hook for users; a missing name is ignored.
        /// </summary>
        internal void DeleteUserFromCache(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            if (_userByName.ContainsKey(user.Name))
            {
                _userByName.Remove(user.Name);
            }
        }

        private void ClearUserCache()
        {
            _userByName.Clear();
        }
    }
}
