using System;
using System.Data.Odbc;
using System.Linq;

namespace Lormevex.Core
{
    /// <summary>
    /// Represents a table permission for a user or role. Encapsulates a permission information
    /// and provides an option to delete it from the domain.
    /// </summary>
    public sealed class TablePermission : IRemovable
    {
        /// <summary>
        /// Together with the table and principal, this forms the key that identifies one
        /// access-list row.
        /// </summary>
        private readonly DataAction _dataAction;
        
        private readonly string _principalName;
        private readonly Table _table;

        internal TablePermission(Table table, string principalName, DataAction dataAction)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            if (principalName == null)
                throw new ArgumentNullException("principalName");
            if(principalName.Trim().Length == 0)
                throw new ArgumentException("Principal name cannot be empty.");

            _table = table;
            // Normalised the same way as role names, so it matches stored principal names.
            _principalName = principalName.Trim().ToLower();
            _dataAction = dataAction;
        }

        /// <summary>
        /// Gets the table this permission is attached to.
        /// </summary>
        public Table Table
        {
            get { return _table; }
        }

        /// <summary>
        /// Gets the principal this permission is granted to.
        /// </summary>
        public IPrincipal Principal
        {
            // Resolved through the domain on every access, not held as an object.
            get { return Domain.GetPrincipal(_principalName); }
        }

        /// <summary>
        /// Gets the domain this permission is bound to.
        /// </summary>
        public Domain Domain
        {
            get { return _table.Domain;}
        }

        /// <summary>
        /// Gets the action that grants permissions to a table.
        /// </summary>
        public DataAction DataAction
        {
            get { return _dataAction; }
        }

        /// <summary>
        /// Gets the permission level.
        /// </summary>
        public AccessLevel AccessLevel
        {
            // Queried on every get and not cached.
            get
            {
                // Stays All unless the result callback runs. A null result becomes 0 before the
                // cast.
                var accessLevel = AccessLevel.All;

                Domain.DbAccess.ExecuteScalar(
                    cmd =>
                    {
                        cmd.CommandText = string.Format(
                            "select {0} from {1} where {2}=? and {3}=? and {4}=?",
                            DomainConstants.ColumnAccessLevel,
                            Domain.GetObjectFullName(DomainConstants.MetaTableAcl),
                            DomainConstants.ColumnTableId,
                            DomainConstants.ColumnPrincipalName,
                            DomainConstants.ColumnAccessType);
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnTableId, OdbcType.Binary, _table.GetRawId()));
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnPrincipalName, OdbcType.NVarChar, _principalName));
                        // The enum is passed as its integer value to match the access-type column.
                        cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnAccessType, OdbcType.Int, (int) _dataAction));
                    },
                    result =>
                    {
                        var dbValue = DbValue.GetInteger(result).GetValueOrDefault();
                        accessLevel = (AccessLevel)dbValue;
                    });

                return accessLevel;
            }
        }

        /// <summary>
        /// Deletes the permission from the domain.
        /// </summary>
        public void Delete()
        {
            // Parameter order is table id, principal name, access type, matching the procedure's
            // three placeholders.
            Domain.DbAccess.ExecuteNonQuery(cmd =>
            {
                cmd.CommandText = string.Format(
                    "{{call {0}(?,?,?)}}",
                    Domain.GetObjectFullName(DomainConstants.MetaDeleteTableRights));
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_table_id", OdbcType.Binary, Table.GetRawId()));
                // The principal name comes through Domain.GetPrincipal, so this depends on that
                // lookup resolving.
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_principal_name", OdbcType.NVarChar, Principal.Name));
                cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_access_type", OdbcType.Int, (int)DataAction));
            });
        }

        /// <summary>
        /// Checks if permission still exists in the domain.
        /// </summary>
        /// <returns>True if permission was found in the domain; otherwise, false.</returns>
        public bool Exists()
        {
            var wasFound = false;

            Domain.DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = string.Format(
                        "select count(*) from {0} where {1}=? and {2}=? and {3}=?",
                        Domain.GetObjectFullName(DomainConstants.MetaTableAcl),
                        DomainConstants.ColumnTableId,
                        DomainConstants.ColumnPrincipalName,
                        DomainConstants.ColumnAccessType);
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnTableId, OdbcType.Binary, Table.GetRawId()));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("principal", OdbcType.NVarChar, Principal.Name));
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("data_action", OdbcType.Int, DataAction));
                },
                result =>
                {
                    var intResult = DbValue.GetInteger(result);
                    wasFound = intResult != default(int) || intResult == null;
                });

            return wasFound;
        }
    }
}
