/*
 * Represents one table of a domain and works on its metadata through the domain's database access
 * layer. Every read and write goes through Domain.DbAccess as a parameterized ODBC command: plain
 * selects and updates against the meta_* tables, or {call ...} procedure calls for schema changes
 * such as adding columns or indexes, renaming, deleting and granting rights. The name, display
 * name and description are loaded on first read and kept in fields until Refresh clears them.
 * Columns are cached in two dictionaries, one by id and one by name. The Columns property clears
 * and refills that cache, and the GetColumn overloads consult it before they query. Most other
 * collections, such as indexes, references, permissions and access rights, are queried again on
 * every access and returned as new lists.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;

namespace Lormevex.Core
{
    /// <summary>
    /// A table is identified by Id alone. Name, DisplayName and Description are lazy fields, the
    /// columns are held in a cache, and almost every other member value is fetched from the
    /// database when it is read rather than stored on the instance.
    /// </summary>
    public sealed class Table : IRenamable, IRemovable, IIdentifiedById, IIdentifiedByName, IRefreshable
    {
        /// <summary>
        /// Columns keyed by id. SaveColumnToCache and DeleteColumnFromCache keep it in step with
        /// _columnsByName, and reading Columns clears both dictionaries wholesale.
        /// </summary>
        private readonly Dictionary<Guid, Column> _columnsById = new Dictionary<Guid, Column>();
        /// <summary>
        /// Columns keyed by column.Name. GetColumn(string) looks entries up with the trimmed
        /// lower-case form of the name, so an entry is found only when the column's Name is stored
        /// in that form.
        /// </summary>
        private readonly Dictionary<string, Column> _columnsByName = new Dictionary<string, Column>();
        /// <summary>
        /// Owning domain. It supplies DbAccess, schema-qualified object names, the current user and
        /// the domain-level table cache that Delete and the Name setter update.
        /// </summary>
        private readonly Domain _domain;
        /// <summary>
        /// Created once in the constructor and returned unchanged by the SystemColumns property.
        /// </summary>
        private readonly SystemColumns _systemColumns;
        /// <summary>
        /// For this field and the two below, null means "not loaded yet". The getters query
        /// meta_tables when the value is null, and Refresh sets all three back to null.
        /// </summary>
        private string _displayName;
        private string _description;
        private string _name;

        /// <summary>
        /// The id-only form leaves the name, display name and description null, so each of them is
        /// read from meta_tables the first time it is used. RefsFrom and GetTableByColumnId create
        /// tables this way.
        /// </summary>
        internal Table(Guid tableId, Domain domain)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");

            Id = tableId;
            _domain = domain;
            _systemColumns = new SystemColumns(this);
        }

        /// <summary>
        /// Chains to the id-only constructor first, so the domain null check there runs before this
        /// body. displayName and description may be null, and in that case they load lazily like a
        /// table built with the short constructor.
        /// </summary>
        internal Table(Guid tableId, Domain domain, string name, string displayName, string description) : this(tableId, domain)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");

            if (name == null)
                throw new ArgumentNullException("name");

            // A whitespace-only name such as "   " trims to length 0 and is rejected.
            if (name.Trim().Length == 0)
                throw new ArgumentException("The table name cannot be empty.");

            // Normalized the same way the Name setter does it, for example "  Orders " becomes
            // "orders".
            _name = name.Trim().ToLower();
            _displayName = displayName;
            _description = description;
        }

        /// <summary>
        /// Gets the fully qualified table name of the user view.
        /// </summary>
        public string FullName
        {
            // Reads Name, which can trigger a meta_tables query when the name has not been loaded
            // yet.
            get { return Domain.GetObjectFullName(Name); }
        }

        /// <summary>
        /// Gets the fully qualified table name of the internal base table.
        /// </summary>
        public string FullInternalName
        {
            // The base table name is the table name with a "tbl_" prefix, then qualified, so the
            // table "orders" maps to the qualified form of "tbl_orders".
            get { return Domain.GetObjectFullName(string.Format("{0}{1}", "tbl_", Name)); }
        }

        /// <summary>
        /// Gets the domain the table belongs to.
        /// </summary>
        public Domain Domain
        {
            get { return _domain; }
        }

        /// <summary>
        /// Gets or sets the table description.
        /// </summary>
        public string Description
        {
            get
            {
                // If the stored value comes back as null, the field stays null and the next read
                // queries again.
                if (_description == null)
                {
                    _description = DbValue.GetString(ReadProperty("description"));
                }

                return _description;
            }
            set
            {
                // Trimming makes "  note " and "note" store the same text.
                if (value != null)
                {
                    value = value.Trim();
                }

                // The write is skipped only when the cached value is non-empty and equal to the
                // new one. A null or empty cached value always leads to a write, even when the new
                // value is the same.
                if (_description != null && _description.Length > 0 && _description == value)
                    return;

                // WriteProperty throws when no meta_tables row was updated, so the field is
                // assigned only after a successful write.
                WriteProperty("description", value, OdbcType.NVarChar);
                _description = value;
            }
        }

        /// <summary>
        /// Same lazy-load and write-through pattern as Description, working on the display_name
        /// column of meta_tables.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (_displayName == null)
                {
                    _displayName = DbValue.GetString(ReadProperty("display_name"));   
                }

                return _displayName;
            }
            set
            {
                if (value != null)
                {
                    value = value.Trim();
                }

                // Same skip rule as Description: an unchanged non-empty value causes no database
                // round trip.
                if (_displayName != null && _displayName.Length > 0 && _displayName == value)
                    return;

                // The cache field is updated only after WriteProperty returns without throwing.
                WriteProperty("display_name", value, OdbcType.NVarChar);
                _displayName = value;
            }
        }

        /// <summary>
        /// Gets the datarows number.
        /// </summary>
        public long RowCount
        {
            get
            {
                // The result stays 0 when the scalar callback is never invoked.
                long result = 0;

                // Counts rows through the user view (FullName), not the base table. Each read runs
                // a new count query, and Convert.ToInt64 accepts whichever integral type the
                // driver returns.
                _domain.DbAccess.ExecuteScalar(cmd => cmd.CommandText = string.Format("select count(*) from {0}", FullName),
                    r => result = Convert.ToInt64(r));

                return result;
            }            
        }

        /// <summary>
        /// Gets the internal deleted datarows number.
        /// </summary>
        public long DeletedRowCount
        {
            get
            {
                long result = 0;

                // Counts rows in the base table whose is_active column equals 0. The column name
                // is passed through string.Format into the SQL text, not as a parameter.
                _domain.DbAccess.ExecuteScalar(cmd => cmd.CommandText = string.Format("select count(*) from {0} where {1}=0", FullInternalName, "is_active"),
                    r =>
                        {
                            // A null scalar leaves the result at 0 instead of throwing.
                            long? rowCount = DbValue.GetBigInteger(r);

                            if (rowCount != null)
                            {
                                result = (long) rowCount;
                            }
                        });

                return result;
            }
        }

        /// <summary>
        /// Gets the internal datarows number.
        /// </summary>
        public long InternalRowCount
        {
            get
            {
                long result = 0;

                // Counts every row of the base table, including those with is_active = 0, so it
                // can be larger than RowCount, which reads the view.
                _domain.DbAccess.ExecuteScalar(cmd => cmd.CommandText = string.Format("select count(*) from {0}", FullInternalName),
                    r =>
                        {
                            long? rowCount = DbValue.GetBigInteger(r);

                            if (rowCount != null)
                            {
                                result = (long) rowCount;
                            }
                        });

                return result;
            }
        }
        
        /// <summary>
        /// Gets the columns collection.
        /// </summary>
        public ICollection<Column> Columns
        {
            get
            {
                // Clearing the cache first means that after this read the cache holds exactly the
                // rows returned now. Entries for columns that no longer match are dropped. Every
                // read runs the query and returns a new list.
                ClearColumnCache();

                List<Column> result = new List<Column>();

                Domain.DbAccess.ExecuteReader(cmd =>
                {
                    // The column_type field holds the name of a per-type metadata table.
                    // CreateColumn maps that name to a Column subclass.
                    cmd.CommandText = string.Format("select {0},{1},{2},{3},{4},{5},{6},{7} from {8} where {9}=?",
                                                    "column_id",
                                                    "column_type",
                                                    "column_name",
                                                    "display_name",
                                                    "description",
                                                    "is_not_null",
                                                    "order_index",
                                                    "customization_level",
                                                    Domain.GetObjectFullName("meta_table_columns"),
                                                    "table_id");

                    // Table ids travel as the 16 bytes of Guid.ToByteArray in a binary parameter.
                    // The same encoding is used for every id filter in this class.
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
                },
                reader =>
                {
                    byte[] columnId = DbValue.GetBinary(reader, "column_id");
                    string columnName = DbValue.GetString(reader, "column_name");
                    string displayName = DbValue.GetString(reader, "display_name");
                    string description = DbValue.GetString(reader, "description");
                    // Null flags fall back to defaults: is_not_null becomes false, and order_index
                    // and customization_level become 0.
                    bool isNotNull = DbValue.GetBoolean(reader, "is_not_null") ?? false;
                    int orderIndex = DbValue.GetInteger(reader, "order_index") ?? 0;
                    int customizationLevel = DbValue.GetInteger(reader, "customization_level") ?? 0;
                    string columnTableName = DbValue.GetString(reader, "column_type");

                    // A column_type value that CreateColumn does not recognize throws
                    // NotSupportedException in the middle of the read, and no list is returned.
                    Column column = CreateColumn(columnId, columnTableName, columnName, displayName, description, isNotNull, orderIndex, customizationLevel);
                    result.Add(column);
                    // Because the cache was cleared above, collisions here can only come from
                    // duplicate ids or names within this result set. In that case the first one
                    // seen stays cached.
                    SaveColumnToCache(column);
                });

                return result;
            }
        }

        /// <summary>
        /// Gets the system columns collection.
        /// </summary>
        public SystemColumns SystemColumns
        {
            // Always returns the single instance created in the constructor.
            get { return _systemColumns; }
        }

        /// <summary>
        /// Gets the reference columns collection.
        /// </summary>
        public ICollection<RefColumn> RefColumns
        {
            // Runs the full Columns query, which also resets the column cache, and then keeps only
            // the RefColumn instances.
            get { return Columns.Where(c => c is RefColumn).Cast<RefColumn>().ToList(); }
        }

        /// <summary>
        /// Gets the collection of references to other tables.
        /// </summary>
        public ICollection<RefTarget> RefsFrom
        {
            get
            {
                // Costs one Columns query plus one meta_ref_targets query per reference column.
                // For example, three reference columns mean four round trips.
                List<RefTarget> resultList = new List<RefTarget>();

                foreach(RefColumn column in RefColumns)
                {
                    Guid columnId = column.Id;
                    // The id and raw id are copied into locals so the lambdas below capture the
                    // current column's values.
                    byte[] columnRawId = column.GetRawId();

                    _domain.DbAccess.ExecuteReader(
                        cmd =>
                        {
                            cmd.CommandText = string.Format("select {0} from {1} where {2}=?",
                                                            "ref_table_id",
                                                            Domain.GetObjectFullName("meta_ref_targets"),
                                                            "column_id");
                            cmd.Parameters.Add(_domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, columnRawId));
                        },
                        reader =>
                        {
                            // Reads the value through the reader indexer and converts it with the
                            // object overload of GetGuid. Rows with a null ref_table_id are
                            // skipped.
                            Guid? refTargetId = DbValue.GetGuid(reader["ref_table_id"]);

                            if (refTargetId != null)
                            {
                                // Each target row yields its own RefTarget. The RefColumn is
                                // rebuilt from the id and this table rather than reused, and the
                                // target is an id-only Table whose name loads on first use. A
                                // column with two target rows produces two entries.
                                resultList.Add(new RefTarget(new RefColumn(columnId, this), new Table((Guid)refTargetId, Domain)));
                            }
                        });
                }

                return resultList;
            }             
        }

        /// <summary>
        /// Gets the collection of references to the table.
        /// </summary>
        public ICollection<RefTarget> RefsTo
        {
            get
            {
                // Works in two stages. First it collects the ids of columns whose target is this
                // table, then it looks up each column's owning table with a separate query.
                List<Guid> refColumnIdList = new List<Guid>();

                _domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        cmd.CommandText = string.Format("select {0} from {1} where {2}=?",
                                                        "column_id", 
                                                        Domain.GetObjectFullName("meta_ref_targets"),
                                                        "ref_table_id");
                        // Filters meta_ref_targets by ref_table_id equal to this table's id, which
                        // is the reverse direction of the lookup in RefsFrom.
                        cmd.Parameters.Add(_domain.DbAccess.CreateParameter("ref_table_id", OdbcType.Binary, GetRawId()));
                    },
                    reader =>
                    {
                        Guid? columnId = DbValue.GetGuid(reader, "column_id");

                        if (columnId != null)
                        {
                            refColumnIdList.Add((Guid)columnId);
                        }
                    });

                // ToList forces every GetTableByColumnId query to run before the property returns,
                // so N referencing columns cost 1 + N queries. The owning table is null when
                // meta_table_columns has no row for a column id.
                return refColumnIdList.Select(columnId => new
                                                 {
                                                     columnId,
                                                     table = GetTableByColumnId(columnId)
                                                 }).Select(b => new RefTarget(new RefColumn(b.columnId, b.table), this)).ToList();
            }
        }

        /// <summary>
        /// Gets the indexes collection.
        /// </summary>
        public ICollection<Index> Indexes
        {
            get
            {
                // Builds one Index per index_id row of this table. Index objects carry only the id
                // and this table, and rows with a null id are skipped.
                List<Index> resultList = new List<Index>();

                Domain.DbAccess.ExecuteReader(cmd =>
                                                  {
                                                      cmd.CommandText = string.Format("select {0} from {1} where {2}=?",
                                                                                      "index_id",
                                                                                      Domain.GetObjectFullName("meta_indexes"),
                                                                                      "table_id");
                                                      cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
                                                  },
                                                  reader =>
                                                      {
                                                          Guid? id = DbValue.GetGuid(reader, "index_id");

                                                          if (id != null)
                                                          {
                                                              resultList.Add(new Index((Guid)id, this));
                                                          }
                                                      });

                return resultList;
            }
        }

        /// <summary>
        /// Gets the permissions collection.
        /// </summary>
        public ICollection<TablePermission> Permissions
        {
            get
            {
                // Each meta_table_acl row of this table becomes one TablePermission built from the
                // principal name and access type.
                List<TablePermission> resultList = new List<TablePermission>();

                Domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        cmd.CommandText = string.Format("select {0}, {1} from {2} where {3}=?",
                                                        "principal_name",
                                                        "access_type",
                                                        Domain.GetObjectFullName("meta_table_acl"),
                                                        "table_id");
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
                    },
                    reader =>
                        {
                            // A null access_type becomes 0 before the cast.
                            int access_type = DbValue.GetInteger(reader, "access_type") ?? 0;
                            // The integer is cast straight to DataAction, so a value that is not a
                            // defined member still produces a DataAction holding that number.
                            DataAction accessType = (DataAction) access_type;

                            string principalName = DbValue.GetString(reader, "principal_name");
                            resultList.Add(new TablePermission(this, principalName, accessType));
                        });

                return resultList;
            }
        }

        /// <summary>
        /// Concatenates the three access-right kinds in a fixed order: full access, unit access,
        /// own rows. This runs three separate queries, and OfType keeps the elements that implement
        /// ITableAccessRight.
        /// </summary>
        public ICollection<ITableAccessRight> AccessRights
        {
            get
            {
                List<ITableAccessRight> accessRights = new List<ITableAccessRight>();
                accessRights.AddRange(FullAccessRights.OfType<ITableAccessRight>());
                accessRights.AddRange(UnitAccessRights.OfType<ITableAccessRight>());
                accessRights.AddRange(OwnRowsAccessRights.OfType<ITableAccessRight>());
                return accessRights;
            }
        }

        /// <summary>
        /// Reads meta_table_acl_full_access for this table and wraps each user_name in a new User
        /// bound to the domain.
        /// </summary>
        public ICollection<TableFullAccessRight> FullAccessRights
        {
            get
            {
                List<TableFullAccessRight> resultList = new List<TableFullAccessRight>();

                Domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        cmd.CommandText = string.Format("select {0}, {1} from {2} where {3}=?",
                                                        "user_name",
                                                        "access_type",
                                                        Domain.GetObjectFullName("meta_table_acl_full_access"),
                                                        "table_id");
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
                    }, 
                    reader =>
                    {
                        string userName = DbValue.GetString(reader, "user_name");
                        // A null access_type becomes 0 and is cast without range checking, as in
                        // Permissions.
                        int access_type = DbValue.GetInteger(reader["access_type"]) ?? 0;
                        DataAction accessType = (DataAction) access_type;
                        resultList.Add(new TableFullAccessRight(this, new Lormevex.Core.User(userName, Domain), accessType));
                    });

                return resultList;
            }
        }

        /// <summary>
        /// Same shape as FullAccessRights, but reads meta_table_acl_own_rows and produces
        /// TableOwnRowsAccessRight entries.
        /// </summary>
        public ICollection<TableOwnRowsAccessRight> OwnRowsAccessRights
        {
            get
            {
                List<TableOwnRowsAccessRight> resultList = new List<TableOwnRowsAccessRight>();

                Domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        cmd.CommandText = string.Format("select {0}, {1} from {2} where {3}=?",
                                                        "user_name",
                                                        "access_type",
                                                        Domain.GetObjectFullName("meta_table_acl_own_rows"),
                                                        "table_id");
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
                    }, 
                    reader =>
                    {
                        string userName = DbValue.GetString(reader, "user_name");
                        int access_type = DbValue.GetInteger(reader["access_type"]) ?? 0;
                        DataAction accessType = (DataAction) access_type;
                        resultList.Add(new TableOwnRowsAccessRight(this, new Lormevex.Core.User(userName, Domain), accessType));
                    });

                return resultList;
            }
        }

        /// <summary>
        /// Reads meta_table_acl_unit_access, which also carries a unit id for each user and access
        /// type.
        /// </summary>
        public ICollection<TableUnitAccessRight> UnitAccessRights
        {
            get
            {
                List<TableUnitAccessRight> resultList = new List<TableUnitAccessRight>();

                Domain.DbAccess.ExecuteReader(
                    cmd =>
                    {
                        cmd.CommandText = string.Format("select {0}, {1}, {2} from {3} where {4}=?",
                                                        "user_name",
                                                        "unit_id",
                                                        "access_type",
                                                        Domain.GetObjectFullName("meta_table_acl_unit_access"),
                                                        "table_id");
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
                    }, 
                    reader =>
                    {
                        string userName = DbValue.GetString(reader, "user_name");
                        // A null unit_id becomes Guid.Empty instead of skipping the row.
                        Guid unitId = DbValue.GetGuid(reader, "unit_id") ?? Guid.Empty;
                        int access_type = DbValue.GetInteger(reader["access_type"]) ?? 0;
                        DataAction accessType = (DataAction) access_type;
                        resultList.Add(new TableUnitAccessRight(this, new User(userName, Domain), unitId, accessType));
                    });

                return resultList;
            }
        }

        /// <summary>
        /// Gets the table id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Checks whether the table exists on the server.
        /// </summary>
        /// <returns>True if the table exists on the server, False - otherwise.</returns>
        public bool Exists()
        {
            // Checks for a meta_tables row with this table's id; it does not look at the base
            // table or the view.
            bool wasFound = false;

            Domain.DbAccess.ExecuteScalar(cmd =>
            {
                cmd.CommandText = string.Format("select count(*) from {0} where {1}=?", Domain.GetObjectFullName("meta_tables"), "table_id");
                // ODBC binds ? placeholders by position, so the parameter name "id" here differs
                // from the column name without affecting the binding.
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("id", OdbcType.Binary, GetRawId()));
            },
            result =>
            {
                int? count = DbValue.GetInteger(result);
                wasFound = count != 0;
            });

            return wasFound;
        }

        /// <summary>
        /// Removes the table from domain.
        /// </summary>
        public void Delete()
        {
            // Uses the ODBC {call name(?)} escape to run the table-deletion procedure with the
            // table id as its only argument.
            Domain.DbAccess.ExecuteNonQuery(cmd =>
                                                {
                                                    cmd.CommandText = string.Format("{{call {0}(?)}}", Domain.GetObjectFullName("meta_delete_table"));
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_table_id", OdbcType.Binary, GetRawId()));
                                                });

            // Runs only after ExecuteNonQuery has returned, so the domain cache keeps this table
            // if the procedure call throws.
            Domain.DeleteTableFromCache(this);
        }

        /// <summary>
        /// Gets or sets the table name.
        /// </summary>
        public string Name
        {
            // Lazy like DisplayName: the first read queries meta_tables.table_name and later reads
            // return the field until Refresh.
            get
            {
                if (_name == null)
                {
                    _name = DbValue.GetString(ReadProperty("table_name"));
                }

                return _name;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                if (value.Trim().Length == 0)
                    throw new ArgumentException("Table name cannot be empty.");

                // Normalized like the constructor argument, so " Sales " and "sales" count as the
                // same name and the second assignment returns early.
                value = value.Trim().ToLower();

                // When the name has not been loaded yet, _name is null, the comparison fails and
                // the rename procedure runs even if the name would not change.
                if (_name == value)
                    return;

                // The identifier check runs on the normalized value before any database call, so
                // an invalid name never reaches the procedure.
                DbRule.TestIdentifier(value);

                Domain.DbAccess.ExecuteNonQuery(cmd =>
                                                    {
                                                        // The two placeholders bind in the order the
                                                        // parameters are added: the table id first, then the
                                                        // new name.
                                                        cmd.CommandText = string.Format("{{call {0}(?,?)}}",
                                                                                        Domain.GetObjectFullName("meta_rename_table"));
                                                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
                                                            "a_table_id", OdbcType.Binary, GetRawId()));
                                                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter(
                                                            "a_new_table_name", OdbcType.NVarChar, value));
                                                    });

                // Removes this table from the domain cache after the rename call, and then stores
                // the new name locally. The column caches are left as they are.
                Domain.DeleteTableFromCache(this);

                _name = value;
            }
        }

        /// <summary>
        /// Gets the raw table id.
        /// </summary>
        /// <returns>Raw table id.</returns>
        public byte[] GetRawId()
        {
            // Guid.ToByteArray gives 16 bytes in .NET's mixed-endian layout. CreateColumn reverses
            // it with new Guid(byte[]), so ids round-trip only when both sides use this layout.
            return Id.ToByteArray();
        }

        /// <summary>
        /// Gets the table column accociated with a specified column id.
        /// </summary>
        /// <param name="columnId">The column id.</param>
        /// <returns>The matching column instance.</returns>
        public Column GetColumn(Guid columnId)
        {
            // A cache hit returns without any query. Only Columns clears the cache, so a column
            // changed elsewhere can stay cached here.
            Column resultColumn = GetColumnFromCache(columnId);

            if (resultColumn != null)
            {
                return resultColumn;
            }

            Domain.DbAccess.ExecuteReader(cmd =>
                                              {
                                                  // Filters by both the column id and this table's id,
                                                  // so a column belonging to another table is not
                                                  // returned. When no row matches, the result stays
                                                  // null.
                                                  cmd.CommandText = string.Format("select {0},{1},{2},{3},{4},{5},{6} from {7} where {8}=? and {9}=?",
                                                                                  "column_name",
                                                                                  "display_name",
                                                                                  "description",
                                                                                  "is_not_null",
                                                                                  "order_index",
                                                                                  "customization_level",
                                                                                  "column_type",
                                                                                  Domain.GetObjectFullName("meta_table_columns"),
                                                                                  "column_id",
                                                                                  "table_id");
                                                  // The parameter order must match the placeholder
                                                  // order in the text (column_id, then table_id),
                                                  // because ODBC binds by position.
                                                  cmd.Parameters.Add(Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, columnId.ToByteArray()));
                                                  cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
                                              },
                                              reader =>
                                              {
                                                  string columnName = DbValue.GetString(reader, "column_name");
                                                  string displayName = DbValue.GetString(reader, "display_name");
                                                  string description = DbValue.GetString(reader, "description");
                                                  bool isNotNull = DbValue.GetBoolean(reader, "is_not_null") ?? false;
                                                  int orderIndex = DbValue.GetInteger(reader, "order_index") ?? 0;
                                                  int customizationLevel = DbValue.GetInteger(reader, "customization_level") ?? 0;
                                                  string columnTableName = DbValue.GetString(reader, "column_type");

                                                  // The Guid is turned back into bytes because
                                                  // CreateColumn takes the raw form read from the
                                                  // database in the other lookup paths.
                                                  resultColumn = CreateColumn(columnId.ToByteArray(), columnTableName, columnName, displayName, description, isNotNull, orderIndex, customizationLevel);
                                                  SaveColumnToCache(resultColumn);
                                              });

            return resultColumn;
        }

        /// <summary>
        /// Gets the table column associated with a specified column name.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        /// <returns>The matching column instance.</returns>
        public Column GetColumn(string columnName)
        {
            if (columnName == null)
                throw new ArgumentNullException("columnName");

            if (columnName.Trim().Length == 0)
                throw new ArgumentException("Column name cannot be empty.");

            // For example, " Amount " becomes "amount", and that form is used for the cache
            // lookup, the query and the new Column's name.
            columnName = columnName.Trim().ToLower();

            Column resultColumn = GetColumnFromCache(columnName);

            if (resultColumn != null)
            {
                return resultColumn;
            }

            Domain.DbAccess.ExecuteReader(cmd =>
                                              {
                                                  cmd.CommandText = string.Format("select {0},{1},{2},{3},{4},{5},{6} from {7} where {8}=? and {9}=?",
                                                                                  "column_id",
                                                                                  "display_name",
                                                                                  "description",
                                                                                  "is_not_null",
                                                                                  "order_index",
                                                                                  "customization_level",
                                                                                  "column_type",
                                                                                  Domain.GetObjectFullName("meta_table_columns"),
                                                                                  "table_id",
                                                                                  "column_name");
                                                  cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
                                                  // The database comparison uses the normalized name,
                                                  // so a stored name that differs in case from the
                                                  // lower-case form does not match.
                                                  cmd.Parameters.Add(Domain.DbAccess.CreateParameter("column_name", OdbcType.NVarChar, columnName));
                                              },
                                              reader =>
                                              {
                                                  byte[] columnId = DbValue.GetBinary(reader, "column_id");
                                                  string displayName = DbValue.GetString(reader, "display_name");
                                                  string description = DbValue.GetString(reader, "description");
                                                  bool isNotNull = DbValue.GetBoolean(reader, "is_not_null") ?? false;
                                                  int orderIndex = DbValue.GetInteger(reader, "order_index") ?? 0;
                                                  int customizationLevel = DbValue.GetInteger(reader, "customization_level") ?? 0;
                                                  string columnTableName = DbValue.GetString(reader, "column_type");

                                                  // The Column receives the normalized argument as its
                                                  // name, not the value stored in the database.
                                                  resultColumn = CreateColumn(columnId, columnTableName, columnName, displayName, description, isNotNull, orderIndex, customizationLevel);
                                                  SaveColumnToCache(resultColumn);
                                              });

            return resultColumn;
        }

        /// <summary>
        /// Adds an new specified column to the table.
        /// </summary>
        /// <param name="columnId">New column id.</param>
        /// <param name="columnName">New column name.</param>
        /// <param name="columnType">New column type.</param>
        /// <returns>The newly created column instance.</returns>
        public Column AddColumn(Guid columnId, string columnName, ColumnType columnType)
        {
            // Every case of the switch either assigns this or throws, so it is always set when the
            // procedure call below runs.
            string columnFunction;

            if (columnName == null)
                throw new ArgumentNullException("columnName");

            if (columnName.Trim().Length == 0)
                throw new ArgumentException("Column name cannot be empty.");

            // Normalization and the identifier check come before the type switch, so a bad name
            // fails before any object or database call is created.
            columnName = columnName.Trim().ToLower();

            DbRule.TestIdentifier(columnName);

            Column result;

            // Each supported ColumnType selects a procedure name and a matching Column subclass.
            // An unsupported type throws NotSupportedException before any database work.
            switch (columnType)
            {
                case ColumnType.String:
                    columnFunction = Domain.GetObjectFullName("meta_add_string_column");
                    // The Column object is created here, but it is cached and returned only after
                    // the procedure call below succeeds.
                    result = new StringColumn(columnId, this);
                    break;
                case ColumnType.Reference:
                    columnFunction = Domain.GetObjectFullName("meta_add_ref_column");
                    result = new RefColumn(columnId, this);
                    break;
                case ColumnType.BigInteger:
                    columnFunction = Domain.GetObjectFullName("meta_add_big_int_column");
                    result = new BigIntColumn(columnId, this);
                    break;
                case ColumnType.Binary:
                    columnFunction = Domain.GetObjectFullName("meta_add_binary_column");
                    result = new BinaryColumn(columnId, this);
                    break;
                case ColumnType.Boolean:
                    columnFunction = Domain.GetObjectFullName("meta_add_bool_column");
                    result = new BoolColumn(columnId, this);
                    break;
                case ColumnType.DateTime:
                    columnFunction = Domain.GetObjectFullName("meta_add_datetime_column");
                    result = new DateTimeColumn(columnId, this);
                    break;
                case ColumnType.Enumeration:
                    columnFunction = Domain.GetObjectFullName("meta_add_enum_column");
                    result = new EnumColumn(columnId, this);
                    break;
                case ColumnType.Integer:
                    columnFunction = Domain.GetObjectFullName("meta_add_int_column");
                    result = new IntColumn(columnId, this);
                    break;
                case ColumnType.Decimal:
                    columnFunction = Domain.GetObjectFullName("meta_add_decimal_column");
                    result = new DecimalColumn(columnId, this);
                    break;
                case ColumnType.SmallInteger:
                    columnFunction = Domain.GetObjectFullName("meta_add_small_int_column");
                    result = new SmallIntColumn(columnId, this);
                    break;
                case ColumnType.Guid:
                    columnFunction = Domain.GetObjectFullName("meta_add_guid_column");
                    result = new GuidColumn(columnId, this);
                    break;
                case ColumnType.Text:
                    columnFunction = Domain.GetObjectFullName("meta_add_text_column");
                    result = new TextColumn(columnId, this);
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Every add-column procedure is called with the same three positional arguments: table
            // id, column id and normalized name.
            Domain.DbAccess.ExecuteNonQuery(cmd =>
                                                {
                                                    cmd.CommandText = string.Format("{{call {0}(?,?,?)}}", columnFunction);
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_table_id", OdbcType.Binary, GetRawId()));
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_column_id", OdbcType.Binary, columnId.ToByteArray()));
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_column_name", OdbcType.NVarChar, columnName));
                                                });
            // Cached under both the id and the name, so a following GetColumn for either key needs
            // no query.
            SaveColumnToCache(result);
            return result;
        }

        /// <summary>
        /// Adds an new specified column to the table.
        /// </summary>
        /// <param name="columnName">New column name.</param>
        /// <param name="columnType">New column type.</param>
        /// <returns>The newly created column instance.</returns>
        public Column AddColumn(string columnName, ColumnType columnType)
        {
            // Each call generates a fresh id, so this overload never reuses an existing column id.
            return AddColumn(Guid.NewGuid(), columnName, columnType);
        }

        /// <summary>
        /// Ensures that the table contains the specified table column both by id and by name.
        /// </summary>
        /// <param name="columnId">Column id.</param>
        /// <param name="columnName">Column name.</param>
        /// <param name="columnType">Column type.</param>
        /// <returns>The newly created or already existing column instance.</returns>
        public Column EnsureColumn(Guid columnId, string columnName, ColumnType columnType)
        {
            // Looks the column up first by id, then by name, and only then adds it.
            if (columnName == null)
                throw new ArgumentNullException("columnName");

            if (columnName.Trim().Length == 0)
                throw new ArgumentException("The column name cannot be empty.");

            columnName = columnName.Trim().ToLower();
            
            DbRule.TestIdentifier(columnName);

            // Worked cases. If the id is found, its name and type are compared below. If the id is
            // missing but the name exists, the Id check fails and throws. If both are missing,
            // AddColumn creates the column with exactly these values, so all three checks pass.
            Column column = GetColumn(columnId) ?? (GetColumn(columnName) ?? AddColumn(columnId, columnName, columnType));

            if (column.Id != columnId)
                throw new DbOperationException("The table already has a column with the specified name but different column id.");

            // Compares against the normalized name, so an existing column whose Name is not in
            // trimmed lower-case form fails this check.
            if (column.Name != columnName)
                throw new DbOperationException("The table already has a column with the specified id but different column name.");

            // With matching id and name but a different type, the existing column is not altered;
            // the method throws instead.
            if (column.ColumnType != columnType)
                throw new DbOperationException("The table already has a column with the specified id but different column type.");

            return column;
        }

        /// <summary>
        /// Ensures that the table contains the specified column.
        /// </summary>
        /// <param name="columnName">Column name.</param>
        /// <param name="columnType">Column type.</param>
        /// <returns>The newly created or already existing column instance.</returns>
        public Column EnsureColumn(string columnName, ColumnType columnType)
        {
            if (columnName == null)
                throw new ArgumentNullException("columnName");

            if (columnName.Trim().Length == 0)
                throw new ArgumentException("The column name cannot be empty.");

            DbRule.TestIdentifier(columnName);

            // If the name is not found, AddColumn generates a new id. Otherwise the existing
            // column is returned after the type comparison.
            Column column = GetColumn(columnName) ?? AddColumn(columnName, columnType);

            if (column.ColumnType != columnType)
                throw new DbOperationException("The table already has a column with the specified name but different column type.");
            
            return column;
        }

        /// <summary>
        /// Removes the specified column from the table.
        /// </summary>
        /// <param name="column">The column instance.</param>
        public void DeleteColumn(Column column)
        {
            // Delegates by id, so the column is looked up again through GetColumn(Guid) rather
            // than deleted from the passed instance directly.
            if (column == null)
                throw new ArgumentNullException("column");

            DeleteColumn(column.Id);
        }

        /// <summary>
        /// Removes the column accociated with a specified column id from the table.
        /// </summary>
        /// <param name="columnId">The column id.</param>
        public void DeleteColumn(Guid columnId)
        {
            Column column = GetColumn(columnId);
            // A missing column is not an error; the call simply does nothing.
            if (column == null)
                return;

            // The removal itself is delegated to the Column instance.
            column.Delete();
        }

        /// <summary>
        /// Removes the column accociated with a specified column name from the table.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        public void DeleteColumn(string columnName)
        {
            if (columnName == null)
                throw new ArgumentNullException("columnName");

            if (columnName.Trim().Length == 0)
                throw new ArgumentException("Column name cannot be empty.");

            columnName = columnName.Trim().ToLower();

            Column column = GetColumn(columnName);
            // As with the id overload, an unknown name makes this a no-op.
            if (column == null)
                return;

            column.Delete();
        }

        /// <summary>
        /// Creates a new specified index on the table.
        /// </summary>
        /// <param name="indexId">New index id.</param>
        /// <param name="isUnique">Unique attribute.</param>
        /// <param name="indexedColumns">Columns to be indexed.</param>
        /// <returns>Created index instance.</returns>
        public Index AddIndex(Guid indexId, bool isUnique, params Column[] indexedColumns)
        {
            // A null or empty column array is rejected, and the count is capped by
            // Index.IndexedColumnMaxCount.
            if (indexedColumns == null || indexedColumns.Length == 0)
                throw new ArgumentException("There is no index columns specified.");

            if (indexedColumns.Length > Index.IndexedColumnMaxCount)
                throw new ArgumentException("There are too many index columns.");

            // Each column's raw id is appended in the order given, forming one binary argument.
            // For example, with 16-byte ids, three columns give a 48-byte value.
            List<byte> userColumnIdList = new List<byte>();

            foreach (Column column in indexedColumns)
            {
                // A null element throws before any database call, and the partially built id list
                // is discarded.
                if (column == null)
                    throw new ArgumentException("One of the columns in the list is null.");

                userColumnIdList.AddRange(column.GetRawId());
            }

            Domain.DbAccess.ExecuteNonQuery(cmd =>
                                                {
                                                    cmd.CommandText = string.Format("{{call {0}(?,?,?,?)}}",
                                                                                    Domain.GetObjectFullName("meta_add_index"));
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_index_id", OdbcType.Binary, indexId.ToByteArray()));
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_table_id", OdbcType.Binary, GetRawId()));
                                                    // The unique flag is sent as a Decimal parameter
                                                    // holding 1 or 0.
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_is_unique", OdbcType.Decimal, isUnique ? 1 : 0));
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_column_id_list", OdbcType.Binary, userColumnIdList.ToArray()));
                                                });

            // The returned Index is built locally from the id and is not read back from
            // meta_indexes.
            return new Index(indexId, this);
        }

        /// <summary>
        /// Creates a new not-unique index on the table.
        /// </summary>
        /// <param name="indexId">New index id.</param>
        /// <param name="indexedColumns">Columns to be indexed.</param>
        /// <returns>Created index instance.</returns>
        public Index AddIndex(Guid indexId, params Column[] indexedColumns)
        {
            // Non-unique variant with a caller-chosen id.
            return AddIndex(indexId, false, indexedColumns);
        }

        /// <summary>
        /// Creates a new specified index on the table.
        /// </summary>
        /// <param name="isUnique">Unique attribute.</param>
        /// <param name="indexedColumns">Columns to be indexed.</param>
        /// <returns>Created index instance.</returns>
        public Index AddIndex(bool isUnique, params Column[] indexedColumns)
        {
            // Generates a fresh index id for each call.
            return AddIndex(Guid.NewGuid(), isUnique, indexedColumns);
        }

        /// <summary>
        /// Creates a new not-unique index on the table.
        /// </summary>
        /// <param name="indexedColumns">Columns to be indexed.</param>
        /// <returns>Created index instance.</returns>
        public Index AddIndex(params Column[] indexedColumns)
        {
            // Non-unique index with a generated id; it chains through the overload above.
            return AddIndex(Guid.NewGuid(), indexedColumns);
        }

        /// <summary>
        /// Removes the specified index from the table.
        /// </summary>
        /// <param name="indexId">Index id.</param>
        public void DeleteIndex(Guid indexId)
        {
            // GetIndex checks whether the id exists, and an absent index makes this a no-op.
            Index index = GetIndex(indexId);

            if (index != null)
            {
                index.Delete();
            }
        }

        /// <summary>
        /// Removes the specified index from the table.
        /// </summary>
        /// <param name="index">Index instance.</param>
        public void DeleteIndex(Index index)
        {
            if (index == null)
                throw new ArgumentNullException("index");

            // Delegates by id, so existence is checked again before deleting.
            DeleteIndex(index.Id);
        }

        /// <summary>
        /// Gets the index associated with a specified index id.
        /// </summary>
        /// <param name="indexId">Index id.</param>
        /// <returns>The matching index instance.</returns>
        public Index GetIndex(Guid indexId)
        {
            bool indexWasFound = false;

            // Looks up index_id in meta_indexes, and a hit returns a new Index bound to this
            // table.
            Domain.DbAccess.ExecuteScalar(cmd =>
                                              {
                                                  cmd.CommandText = string.Format("select 1 from {0} where {1}=?",
                                                                                  Domain.GetObjectFullName("meta_indexes"),
                                                                                  "index_id");
                                                  cmd.Parameters.Add(Domain.DbAccess.CreateParameter("index_id", OdbcType.Binary, indexId.ToByteArray()));
                                              },
                                              result =>
                                              {
                                                  int? intResult = DbValue.GetInteger(result);
                                                  // Only a scalar equal to 1 counts as found; null or
                                                  // any other value yields a null return.
                                                  indexWasFound = intResult == 1 && intResult != null;
                                              });

            if (indexWasFound)
                return new Index(indexId, this);

            return null;
        }

        /// <summary>
        /// Grant all access rights associated with the table to the current domain user.
        /// </summary>
        /// <returns>The collection of table permissions.</returns>
        public ICollection<TablePermission> GrantAll()
        {
            // Grants to the domain's current user by passing it to the IPrincipal overload.
            return GrantAll(Domain.CurrentUser);
        }

        /// <summary>
        /// Grant all access rights associated with the table to the specified principal.
        /// </summary>
        /// <param name="principal">The principal instance.</param>
        /// <returns>The collection of table permissions.</returns>
        public ICollection<TablePermission> GrantAll(IPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            // Runs four separate grant calls in list order: Select, Insert, Update, Delete, each
            // with AccessLevel.All. If one throws, the earlier grants have already been executed
            // and no list is returned.
            return new List<TablePermission>
                   {
                       Grant(principal.Name, DataAction.Select, AccessLevel.All),
                       Grant(principal.Name, DataAction.Insert, AccessLevel.All),
                       Grant(principal.Name, DataAction.Update, AccessLevel.All),
                       Grant(principal.Name, DataAction.Delete, AccessLevel.All)
                   };
        }

        /// <summary>
        /// Grant all access rights associated with the table to the specified principal.
        /// </summary>
        /// <param name="principalName">The principal name.</param>
        /// <returns>The collection of table permissions.</returns>
        public ICollection<TablePermission> GrantAll(string principalName)
        {
            if (principalName == null)
                throw new ArgumentNullException("principalName");

            if (principalName.Trim().Length == 0)
                throw new ArgumentException("Principal name cannot be empty.");

            // The name is trimmed but keeps its case.
            principalName = principalName.Trim();

            return new List<TablePermission>
                   {
                       Grant(principalName, DataAction.Select, AccessLevel.All),
                       Grant(principalName, DataAction.Insert, AccessLevel.All),
                       Grant(principalName, DataAction.Update, AccessLevel.All),
                       Grant(principalName, DataAction.Delete, AccessLevel.All)
                   };
        }

        /// <summary>
        /// Grants the specified access rights on the table to the current domain user.
        /// </summary>
        /// <param name="dataAction">Data action.</param>
        /// <param name="accessLevel">Acess level.</param>
        /// <returns>The table permission instance.</returns>
        public TablePermission Grant(DataAction dataAction, AccessLevel accessLevel = AccessLevel.All)
        {
            // Uses the current user's name, and the access level defaults to AccessLevel.All.
            return Grant(Domain.CurrentUser.Name, dataAction, accessLevel);
        }

        /// <summary>
        /// Grants the specified access rights on the table to the specified principal.
        /// </summary>
        /// <param name="principal">The principal instance.</param>
        /// <param name="dataAction">Data action.</param>
        /// <param name="accessLevel">Acess level.</param>
        /// <returns>The table permission instance.</returns>
        public TablePermission Grant(IPrincipal principal, DataAction dataAction, AccessLevel accessLevel = AccessLevel.All)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            // Only the principal's Name is passed on, so it goes through the same trimming and
            // checks as a plain name.
            return Grant(principal.Name, dataAction, accessLevel);
        }

        /// <summary>
        /// Grants the specified access rights on the table to the specified principal.
        /// </summary>
        /// <param name="principalName">The principal name.</param>
        /// <param name="dataAction">Data action.</param>
        /// <param name="accessLevel">Acess level.</param>
        /// <returns>The table permission instance.</returns>
        public TablePermission Grant(string principalName, DataAction dataAction, AccessLevel accessLevel = AccessLevel.All)
        {
            if (principalName == null)
                throw new ArgumentNullException("principalName");

            if (principalName.Trim().Length == 0)
                throw new ArgumentException("Principal name cannot be empty.");

            principalName = principalName.Trim();

            // Four positional arguments: table id, principal name, and the DataAction and
            // AccessLevel values sent as their integer values.
            Domain.DbAccess.ExecuteNonQuery(cmd =>
                                                {
                                                    cmd.CommandText = string.Format("{{call {0}(?,?,?,?)}}", Domain.GetObjectFullName("meta_add_table_rights"));
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_table_id", OdbcType.Binary, GetRawId()));
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_principal_name", OdbcType.NVarChar, principalName));
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_access_type", OdbcType.Int, (int) dataAction));
                                                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_access_level", OdbcType.Int, (int) accessLevel));
                                                });

            // The returned permission records the action but not the access level that was
            // granted.
            return new TablePermission(this, principalName, dataAction);
        }

        /// <summary>
        /// Gets permissions associated with the table for the specified principal.
        /// </summary>
        /// <param name="principal">The principal instance.</param>
        /// <returns>The collection of table permissions.</returns>
        public ICollection<TablePermission> GetPrincipalPermissions(IPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            return GetPrincipalPermissions(principal.Name);
        }

        /// <summary>
        /// Gets permissions associated with the table for the specified principal.
        /// </summary>
        /// <param name="principalName">The principal name.</param>
        /// <returns>The collection of table permissions.</returns>
        public ICollection<TablePermission> GetPrincipalPermissions(string principalName)
        {
            if (principalName == null)
                throw new ArgumentNullException("principalName");

            if (principalName.Trim().Length == 0)
                throw new ArgumentException("Principal name cannot be empty.");

            // The trimmed name is matched exactly in the query, with case kept as given.
            principalName = principalName.Trim();
            List<TablePermission> resultList = new List<TablePermission>();

            Domain.DbAccess.ExecuteReader(cmd =>
                                              {
                                                  cmd.CommandText = string.Format("select {0} from {1} where {2}=? and {3}=?",
                                                                                  "access_type",
                                                                                  Domain.GetObjectFullName("meta_table_acl"),
                                                                                  "table_id",
                                                                                  "principal_name");
                                                  cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
                                                  cmd.Parameters.Add(Domain.DbAccess.CreateParameter("principal_name", OdbcType.NVarChar, principalName));
                                              },
                                              reader =>
                                              {
                                                  // A null access type becomes 0 and is cast to
                                                  // DataAction without validation.
                                                  int access_type = DbValue.GetInteger(reader["access_type"]) ?? 0;
                                                  DataAction dataAction = (DataAction) access_type;
                                                  resultList.Add(new TablePermission(this, principalName, dataAction));
                                              });

            return resultList;
        }

        /// <summary>
        /// Revokes the specified permission.
        /// </summary>
        /// <param name="permission">The table permission instance.</param>
        public void Revoke(TablePermission permission)
        {
            if (permission == null)
                throw new ArgumentNullException("permission");

            // Revoking is delegated entirely to the permission instance.
            permission.Delete();
        }

        /// <summary>
        /// Revokes all permissions dependent on the table.
        /// </summary>
        public void RevokeAll()
        {
            // Permissions is queried once into a list before the loop, so deleting entries does
            // not affect the enumeration.
            foreach (TablePermission permission in Permissions)
            {
                permission.Delete();
            }
        }

        /// <summary>
        /// Revokes all table permissions for the specified principal.
        /// </summary>
        /// <param name="principalName">The principal name.</param>
        public void RevokeAll(string principalName)
        {
            if (principalName == null)
                throw new ArgumentNullException("principalName");

            if (principalName.Trim().Length == 0)
                throw new ArgumentException("Principal name cannot be empty.");

            // This overload lower-cases the name as well as trimming it, and then compares it with
            // == against each permission's Principal.Name.
            principalName = principalName.Trim().ToLower();

            // The filter runs over the already materialized list, so only the single Permissions
            // query is issued before the deletes.
            foreach (TablePermission permission in Permissions.Where(p => p.Principal.Name == principalName))
            {
                permission.Delete();
            }
        }

        /// <summary>
        /// Revokes all table permissions for the specified principal.
        /// </summary>
        /// <param name="principal">The principal instance.</param>
        public void RevokeAll(IPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            // Passes principal.Name to the string overload, which normalizes it before matching.
            RevokeAll(principal.Name);
        }

        /// <summary>
        /// Revokes all permissions of the specified data action.
        /// </summary>
        /// <param name="dataAction">Data action.</param>
        public void RevokeAll(DataAction dataAction)
        {
            // Deletes every permission of this table for the given action, whatever the principal.
            foreach (TablePermission permission in Permissions.Where(p => p.DataAction == dataAction))
            {
                permission.Delete();
            }
        }

        /// <summary>
        /// Revokes all permissions of the specified data action and principal name.
        /// </summary>
        /// <param name="dataAction">Data action.</param>
        /// <param name="principalName">The principal name.</param>
        public void RevokeAll(DataAction dataAction, string principalName)
        {
            if (principalName == null)
                throw new ArgumentNullException("principalName");

            if (principalName.Trim().Length == 0)
                throw new ArgumentException("The principal name cannot be empty");

            // Trimmed only, not lower-cased, before the exact match below.
            principalName = principalName.Trim();

            foreach (TablePermission permission in Permissions.Where(p => p.DataAction == dataAction && p.Principal.Name == principalName))
            {
                permission.Delete();
            }
        }

        /// <summary>
        /// Revokes all permissions of the specified data action for the specified principal.
        /// </summary>
        /// <param name="dataAction">Data action.</param>
        /// <param name="principal">The principal instance.</param>
        public void RevokeAll(DataAction dataAction, IPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            // principal.Name is compared as it is, without trimming or case change.
            foreach (TablePermission permission in Permissions.Where(p => p.DataAction == dataAction && p.Principal.Name == principal.Name))
            {
                permission.Delete();
            }
        }

        /// <summary>
        /// Not cached: every get queries meta_tables, and a null value reads as false.
        /// </summary>
        public bool HasUnitLevelSecurity
        {
            get
            {
                return DbValue.GetBoolean(ReadProperty("unit_level_security")) ?? false;
            }

            set
            {
                // The setter always calls the procedure, with no comparison against the current
                // value, and sends the flag as an Int of 1 or 0.
                Domain.DbAccess.ExecuteNonQuery(cmd =>
                {
                    cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName("meta_set_unit_security"));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_table_id", OdbcType.Binary, GetRawId()));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_unit_level_security", OdbcType.Int, value ? 1 : 0));
                });
            }
        }

        #region Internal service methods

        /// <summary>
        /// Reads one column of this table's meta_tables row. The column name is spliced into the
        /// SQL text, and in this class it is only ever called with fixed literals. Returns null
        /// when the scalar callback is not invoked.
        /// </summary>
        private object ReadProperty(string propertyName)
        {
            object propertyValue = null;
            _domain.DbAccess.ExecuteScalar(
                cmd =>
                    {
                        cmd.CommandText = string.Format("select {0} from {1} where {2}=?",
                                                        propertyName,
                                                        Domain.GetObjectFullName("meta_tables"),
                                                        "table_id");
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
                    },
                result =>
                {
                    propertyValue = result;
                });

            return propertyValue;
        }

        /// <summary>
        /// Updates one column of this table's meta_tables row. The value is bound as a parameter
        /// after DbValue.GetDbValue converts it, and the column name goes into the text.
        /// </summary>
        private void WriteProperty(string propertyName, object propertyValue, OdbcType propertyType)
        {
            int result = _domain.DbAccess.ExecuteNonQuery(cmd =>
            {
                cmd.CommandText = string.Format("update {0} set {1}=? where {2}=?", Domain.GetObjectFullName("meta_tables"), propertyName, "table_id");
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("value", propertyType, DbValue.GetDbValue(propertyValue)));
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("table_id", OdbcType.Binary, GetRawId()));
            });

            // Throws when no row was updated, for example when the table's metadata row no longer
            // exists. Callers rely on this to avoid caching a value that was not stored.
            if (result < 1)
                throw new DbOperationException();
        }

        /// <summary>
        /// Maps the column_type value, the name of a per-type metadata table, to the matching
        /// Column subclass with its loaded attributes. Matching is exact and case-sensitive, and an
        /// unknown name throws NotSupportedException.
        /// </summary>
        private Column CreateColumn(byte[] columnId, string columnTableName, string columnName, string displayName, string description, bool isNotNull, int orderIndex, int customizationlevel)
        {
            // new Guid(byte[]) throws ArgumentException unless the array holds exactly 16 bytes.
            Guid colId = new Guid(columnId);

            switch (columnTableName)
            {
                case "meta_string_columns":
                    return new StringColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_ref_columns":
                    return new RefColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_big_int_columns":
                    return new BigIntColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_binary_columns":
                    return new BinaryColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_bool_columns":
                    return new BoolColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_datetime_columns":
                    return new DateTimeColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_enum_columns":
                    return new EnumColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_int_columns":
                    return new IntColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_decimal_columns":
                    return new DecimalColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_small_int_columns":
                    return new SmallIntColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_guid_columns":
                    return new GuidColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                case "meta_text_columns":
                    return new TextColumn(colId, this, columnName, displayName, description, isNotNull, orderIndex, customizationlevel);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Finds the owning table of a column through meta_table_columns. The result is an id-only
        /// Table whose name loads on first use, or null when the scalar callback is not invoked.
        /// </summary>
        private Table GetTableByColumnId(Guid columnId)
        {
            Table table = null;

            Domain.DbAccess.ExecuteScalar(cmd =>
                                              {
                                                  cmd.CommandText = string.Format("select {0} from {1} where {2}=?",
                                                                                  "table_id",
                                                                                  Domain.GetObjectFullName("meta_table_columns"),
                                                                                  "column_id");
                                                  cmd.Parameters.Add(Domain.DbAccess.CreateParameter("column_id", OdbcType.Binary, columnId.ToByteArray()));
                                              },
                                              result =>
                                              {
                                                  // A null table_id becomes Guid.Empty, so a Table is
                                                  // still created, holding that empty id.
                                                  Guid tableId = DbValue.GetGuid(result) ?? Guid.Empty;
                                                  table = new Table(tableId, Domain);
                                              });

            return table;
        }

        /// <summary>
        /// Chooses between the internal base table name and the user view name. Any other
        /// DataSource value throws NotSupportedException.
        /// </summary>
        internal string GetDataSourceName(DataSource source)
        {
            switch (source)
            {
                case DataSource.InternalTable:
                    return FullInternalName;
                case DataSource.UserView:
                    return FullName;
                default:
                    throw new NotSupportedException();
            }
        }
        #endregion
        #region Implementation of IRefreshable
        /// <summary>
        /// Clears only the three lazy scalar fields, so their next reads query meta_tables again.
        /// The column caches and the domain cache are not touched.
        /// </summary>
        public void Refresh()
        {
            _name = null;
            _displayName = null;
            _description = null;
        }
        #endregion

        #region Cache manipulations
        /// <summary>
        /// Empties both dictionaries together so the id and name views never disagree about which
        /// columns are cached.
        /// </summary>
        private void ClearColumnCache()
        {
            _columnsById.Clear();
            _columnsByName.Clear();
        }

        /// <summary>
        /// Returns null on a miss, which callers treat as "query the database".
        /// </summary>
        private Column GetColumnFromCache(Guid columnId)
        {
            if (_columnsById.ContainsKey(columnId))
                return _columnsById[columnId];

            return null;
        }

        /// <summary>
        /// The key must already be normalized; GetColumn(string) trims and lower-cases it before
        /// calling this.
        /// </summary>
        private Column GetColumnFromCache(string columnName)
        {
            if (_columnsByName.ContainsKey(columnName))
                return _columnsByName[columnName];

            return null;
        }

        /// <summary>
        /// On a collision the existing entry is kept and the new one is ignored for that key, so
        /// the two dictionaries can end up holding different objects for one column.
        /// </summary>
        private void SaveColumnToCache(Column column)
        {
            if (!_columnsById.ContainsKey(column.Id))
                _columnsById.Add(column.Id, column);

            if (!_columnsByName.ContainsKey(column.Name))
                _columnsByName.Add(column.Name, column);
        }

        /// <summary>
        /// Removes by the column's id and its current Name. If the name changed after caching, the
        /// entry under the old name stays.
        /// </summary>
        internal void DeleteColumnFromCache(Column column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            if (_columnsById.ContainsKey(column.Id))
                _columnsById.Remove(column.Id);

            if (_columnsByName.ContainsKey(column.Name))
                _columnsByName.Remove(column.Name);
        }
        #endregion
    }
}
