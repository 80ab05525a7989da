/*
 * Gives short aliases to the column, table and procedure names that Db defines, so callers need
 * not spell out Db's nested paths. DomainConstants covers the system columns of user tables and
 * the ACL, role, membership and index metadata. SchemaStrings holds the call template and
 * parameter names for setting a TimeSpan default through a stored procedure. Every member is a
 * const, so each use is fixed at compile time.
 */
namespace Lormevex.Core
{
    /// <summary>
    /// Short names for the metadata objects and columns that Db names.
    /// </summary>
    internal static class DomainConstants
    {
        public const string ColumnAccessLevel = Db.Tables.TableAcl.Col.AccessLevel;
        /// <summary>
        /// The access type maps to Db's DataAction column, not to a column of the same name.
        /// </summary>
        public const string ColumnAccessType = Db.Tables.TableAcl.Col.DataAction;
        public const string ColumnColumnIdList = Db.Tables.IndexList.Col.ColumnIdList;
        public const string ColumnContainerRoleName = Db.Tables.RoleRolesList.Col.ContainerRoleName;
        public const string ColumnCreatedBy = Db.Tables.UserTable.Col.CreatedBy;
        public const string ColumnCreatedOn = Db.Tables.UserTable.Col.CreatedOn;
        public const string ColumnDeletedBy = Db.Tables.UserTable.Col.DeletedBy;
        public const string ColumnDeletedOn = Db.Tables.UserTable.Col.DeletedOn;
        /// <summary>
        /// The id, owner, audit, is-active and row-version names all come from UserTable's column
        /// set.
        /// </summary>
        public const string ColumnId = Db.Tables.UserTable.Col.Id;
        public const string ColumnIndexId = Db.Tables.IndexList.Col.IndexId;
        public const string ColumnIsActive = Db.Tables.UserTable.Col.IsActive;
        public const string ColumnIsUnique = Db.Tables.IndexList.Col.IsUnique;
        /// <summary>
        /// This is the only literal among these names; it is not tied to any Db table definition.
        /// </summary>
        public const string ColumnName = "name";
        public const string ColumnOwner = Db.Tables.UserTable.Col.Owner;
        public const string ColumnPrincipalName = Db.Tables.TableAcl.Col.PrincipalName;
        public const string ColumnRoleName = Db.Tables.RoleList.Col.RoleName;
        public const string ColumnRowVersion = Db.Tables.UserTable.Col.RowVersion;
        public const string ColumnTableId = Db.Tables.TableAcl.Col.TableId;
        public const string ColumnUpdatedBy = Db.Tables.UserTable.Col.UpdatedBy;
        public const string ColumnUpdatedOn = Db.Tables.UserTable.Col.UpdatedOn;
        public const string ColumnUserName = Db.Tables.UserRolesList.Col.UserName;

        /// <summary>
        /// The Meta names alias stored procedures first, then metadata tables from MetaIndexes on.
        /// </summary>
        public const string MetaAddRoleInRole = Db.Procedures.AddRoleInRole;
        public const string MetaAddUserInRole = Db.Procedures.AddUserInRole;
        public const string MetaDeleteIndex = Db.Procedures.DeleteIndex;
        public const string MetaDeleteRole = Db.Procedures.DeleteRole;
        public const string MetaDeleteRoleFromRole = Db.Procedures.RemoveRoleFromRole;
        public const string MetaDeleteTableRights = Db.Procedures.RevokeTablePermission;
        public const string MetaDeleteUserFromRole = Db.Procedures.DeleteUserFromRole;
        public const string MetaIndexes = Db.Tables.IndexList.Name;
        public const string MetaRoleRoles = Db.Tables.RoleRolesList.Name;
        public const string MetaRoles = Db.Tables.RoleList.Name;
        public const string MetaTableAcl = Db.Tables.TableAcl.Name;
        public const string MetaUserRoles = Db.Tables.UserRolesList.Name;
    }

    /// <summary>
    /// Names used by TimeSpanColumn; the object names stand in Db.
    /// </summary>
    internal static class SchemaStrings
    {
        /// <summary>
        /// After string.Format with a procedure name p, this yields "{call p(?,?)}": the doubled
        /// braces give the literal braces of the ODBC call escape, and each ? is a positional
        /// parameter.
        /// </summary>
        public const string CallProcedureSyntax = "{{call {0}(?,?)}}";
        /// <summary>
        /// With ODBC the ? markers bind in the order the parameters are added, so these names label
        /// the values rather than choose their slots.
        /// </summary>
        public const string ColumnIdParameter = "a_column_id";
        public const string MetaSetTimeSpanDefaultProcedure = Db.Procedures.SetTimeSpanDefault;

        internal static class Columns
        {
            public const string DefaultValueColumn = Db.Tables.GuidColumnList.Col.DefaultValue;
            public const string DefaultValueParameter = "a_default_value";
        }
    }
}
