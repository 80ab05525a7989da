/*
 * Holds the string identifiers the library uses to address its back end: stored procedure names in
 * Procedures, metadata table and column names in Tables, and view and column names in Views.
 * Members are const strings grouped by nested abstract classes that serve as named scopes and
 * cannot be instantiated directly. Column classes such as BigIntColumn pass a table Name to
 * Domain.GetObjectFullName and Col names to ReadProperty, and wrap procedure names in an ODBC call
 * escape. Because these are const, their values are copied into each compiled caller, so a changed
 * value takes effect only after dependent assemblies are rebuilt.
 */
using System;

namespace Lormevex.Core
{
    // ----------------------------------------------------------------------------

    public abstract class Db
    {
        // ------------------------------------------------------------------------

        protected Db()
        {
        }

        // ------------------------------------------------------------------------

        public abstract class Procedures
        {
            /// <summary>
            /// Every procedure value starts with meta_, but the C# names do not always match the
            /// text, so trace calls by value; GetDbName, for instance, is meta_get_current_db_name.
            /// </summary>
            public const String GetDbName = "meta_get_current_db_name";
            public const String GetDbmsName = "meta_get_dbms_name";
            public const String GetDbmsVersion = "meta_get_dbms_version";

            public const String AddTable = "meta_add_table";
            public const String DeleteTable = "meta_delete_table";
            public const String RenameTable = "meta_rename_table";

            public const String AddStringColumn = "meta_add_string_column";
            public const String DeleteColumn = "meta_delete_column";
            /// <summary>
            /// The value drops the word column: SetStringColumnDefaultValue is
            /// meta_set_string_default, and the emptiness and max-length setters below shorten the
            /// same way.
            /// </summary>
            public const String SetStringColumnDefaultValue = "meta_set_string_default";
            /// <summary>
            /// Unlike its neighbours, this value names no column type, meta_set_column_nullability.
            /// </summary>
            public const String SetColumnNullability = "meta_set_column_nullability";
            public const String SetStringColumnEmptiness = "meta_set_string_emptiness";
            public const String SetStringColumnMaxLength = "meta_set_string_max_length";
            /// <summary>
            /// Regular expression is shortened to reg_exp in the value.
            /// </summary>
            public const String SetStringRegularExpression = "meta_set_string_reg_exp";
            public const String RenameColumn = "meta_rename_column";

            /// <summary>
            /// Reference is shortened to ref in every value of this group, for example
            /// meta_add_ref_target for AddReferenceTarget.
            /// </summary>
            public const String AddReferenceColumn = "meta_add_ref_column";
            public const String SetReferenceColumnDefaultValue = "meta_set_ref_default";
            public const String AddReferenceTarget = "meta_add_ref_target";
            public const String DeleteReferenceTarget = "meta_delete_ref_target";
            public const String SetReferenceChecking = "meta_set_ref_checking";

            /// <summary>
            /// Enumeration is shortened to enum; SetEnumValueChecking shares the value_checking
            /// wording of EnumerationColumnList.Col.HasValueChecking.
            /// </summary>
            public const String AddEnumColumn = "meta_add_enum_column";
            public const String AddEnumMember = "meta_add_enum_member";
            public const String DeleteEnumMember = "meta_delete_enum_member";
            public const String SetEnumMemberValue = "meta_set_enum_member_value";
            public const String SetEnumDefaultValue = "meta_set_enum_default";
            public const String SetEnumValueChecking = "meta_set_enum_value_checking";

            /// <summary>
            /// Decimal is the only type here with precision and scale setters, matching the
            /// precision and scale names in DecimalColumnList.Col.
            /// </summary>
            public const String AddDecimalColumn = "meta_add_decimal_column";
            public const String SetDecimalMinimum = "meta_set_decimal_minimum";
            public const String SetDecimalMaximum = "meta_set_decimal_maximum";
            public const String SetDecimalPrecision = "meta_set_decimal_precision";
            public const String SetDecimalScale = "meta_set_decimal_scale";
            public const String SetDecimalDefaultValue = "meta_set_decimal_default";


            /// <summary>
            /// DateTime, Int, BigInt and SmallInt each have a default, a maximum and a minimum
            /// setter, matching the three Col names of their column tables.
            /// </summary>
            public const String AddDateTimeColumn = "meta_add_datetime_column";
            public const String SetDateTimeMaximum = "meta_set_datetime_maximum";
            public const String SetDateTimeMinimum = "meta_set_datetime_minimum";
            public const String SetDateTimeDefault = "meta_set_datetime_default";

            /// <summary>
            /// Bool has only a default setter; BoolColumn passes it the column id and then 1, 0 or
            /// null.
            /// </summary>
            public const String AddBoolColumn = "meta_add_bool_column";
            public const String SetBoolDefault = "meta_set_bool_default";

            /// <summary>
            /// Binary, and text further down, get only an add procedure, matching their column
            /// tables having no Col class.
            /// </summary>
            public const String AddBinaryColumn = "meta_add_binary_column";

            public const String AddIntColumn = "meta_add_int_column";
            public const String SetIntDefault = "meta_set_int_default";
            public const String SetIntMaximum = "meta_set_int_maximum";
            public const String SetIntMinimum = "meta_set_int_minimum";

            /// <summary>
            /// BigIntColumn formats the three setters of this group into {call X(?,?)} with the
            /// column id first and the value second.
            /// </summary>
            public const String AddBigIntColumn = "meta_add_big_int_column";
            public const String SetBigIntDefault = "meta_set_big_int_default";
            public const String SetBigIntMaximum = "meta_set_big_int_maximum";
            public const String SetBigIntMinimum = "meta_set_big_int_minimum";

            public const String AddSmallIntColumn = "meta_add_small_int_column";
            public const String SetSmallIntDefault = "meta_set_small_int_default";
            public const String SetSmallIntMaximum = "meta_set_small_int_maximum";
            public const String SetSmallIntMinimum = "meta_set_small_int_minimum";

            /// <summary>
            /// Guid and TimeSpan have only default setters; Tables has a GuidColumnList but no
            /// class for TimeSpan columns.
            /// </summary>
            public const String AddGuidColumn = "meta_add_guid_column";
            public const String SetGuidDefault = "meta_set_guid_default";

            public const String AddTimeSpanColumn = "meta_add_timespan_column";
            public const String SetTimeSpanDefault = "meta_set_timespan_default";

            public const String AddTextColumn = "meta_add_text_column";

            /// <summary>
            /// Indexes have add and delete values only.
            /// </summary>
            public const String AddIndex = "meta_add_index";
            public const String DeleteIndex = "meta_delete_index";

            /// <summary>
            /// Unit parents are added and deleted apart from units, and their wording matches the
            /// meta_unit_parents table with unit_id and parent_unit_id.
            /// </summary>
            public const String AddUnit = "meta_add_unit";
            public const String DeleteUnit = "meta_delete_unit";
            public const String AddUnitParent = "meta_add_unit_parent";
            public const String DeleteUnitParent = "meta_delete_unit_parent";

            public const String AddRole = "meta_add_role";
            public const String DeleteRole = "meta_delete_role";

            /// <summary>
            /// A procedure, distinct from the meta_current_user view in Views.CurrentUser; the
            /// values differ by the get_ part.
            /// </summary>
            public const String GetCurrentUser = "meta_get_current_user";

            public const String AddUser = "meta_add_user";
            public const String DeleteUser = "meta_delete_user";
            /// <summary>
            /// SetUserCanLogon maps to meta_set_user_login, and the CanLogon columns hold
            /// can_login, so the spelling logon appears in no value.
            /// </summary>
            public const String SetUserCanLogon = "meta_set_user_login";
            public const String SetUserCanChangeSchema = "meta_set_user_change_schema";
            public const String SetUserCanChangeSecurity = "meta_set_user_change_security";
            public const String AddUserUnit = "meta_add_user_unit";
            public const String DeleteUserUnit = "meta_delete_user_unit";

            /// <summary>
            /// RemoveRoleFromRole is the only Remove name here, yet its value uses delete like its
            /// neighbours.
            /// </summary>
            public const String AddUserInRole = "meta_add_user_in_role";
            public const String DeleteUserFromRole = "meta_delete_user_from_role";
            public const String AddRoleInRole = "meta_add_role_in_role";
            public const String RemoveRoleFromRole = "meta_delete_role_from_role";

            /// <summary>
            /// Grant and Revoke map to values using add and delete with table_rights, not grant or
            /// revoke wording.
            /// </summary>
            public const String GrantTablePermission = "meta_add_table_rights";
            public const String RevokeTablePermission = "meta_delete_table_rights";

            public const String ChangeUserPassword = "meta_set_user_password";
            /// <summary>
            /// Current is shortened to curr in this value, which is separate from the per-user
            /// password procedure above.
            /// </summary>
            public const String ChangeCurrentUserPassword = "meta_set_curr_user_password";

            /// <summary>
            /// Binary and text appends each come in a plain and an _internal form, four values in
            /// all.
            /// </summary>
            public const String AppendBinaryData = "meta_append_binary";
            public const String AppendBinaryDataInternally = "meta_append_binary_internal";
            public const String AppendTextData = "meta_append_text";
            public const String AppendTextDataInternally = "meta_append_text_internal";

            public const String SoftDeleteTableRow = "meta_soft_delete_table_row";
            public const String DeleteTableRow = "meta_delete_table_row";
            public const String RestoreTableRow = "meta_restore_table_row";
            /// <summary>
            /// SetTableUnitLevelSecurity maps to meta_set_unit_security, dropping table and level;
            /// SetRecycleBin shares its wording with OptionList.OptionNames.HasRecycleBin.
            /// </summary>
            public const String SetTableUnitLevelSecurity = "meta_set_unit_security";
            public const String SetRecycleBin = "meta_set_recycle_bin";
        }

        // ------------------------------------------------------------------------

        public abstract class Tables
        {
            // --------------------------------------------------------------------

            public const String Prefix = "tbl_";

            /// <summary>
            /// us: meta_big_int_columns
            /// </summary>
            public abstract class BigIntegerColumnList
            {
                /// <summary>
                /// BigIntColumn.BackEndTableName passes this to Domain.GetObjectFullName, and its
                /// getters pass the Col names below to ReadProperty.
                /// </summary>
                public const String Name = "meta_big_int_columns";

                /// <summary>
                /// Col holds column names within the table named above; default_value recurs in
                /// many tables, so the enclosing class decides which table is meant.
                /// </summary>
                public abstract class Col
                {
                    public const String DefaultValue = "default_value";
                    public const String Maximum = "maximum";
                    public const String Minimum = "minimum";
                }
            }

            /// <summary>
            /// us: meta_binary_columns
            /// </summary>
            public abstract class BinaryColumnList
            {
                /// <summary>
                /// No Col class, matching BinaryColumn reading no properties of its own.
                /// </summary>
                public const String Name = "meta_binary_columns";
            }

            /// <summary>
            /// gb: meta_bool_columns
            /// </summary>
            public abstract class BooleanColumnList
            {
                /// <summary>
                /// BoolColumn reads default_value here as an integer before converting it to
                /// Boolean?.
                /// </summary>
                public const String Name = "meta_bool_columns";

                public abstract class Col
                {
                    public const String DefaultValue = "default_value";
                }
            }

            /// <summary>
            /// us: meta_columns
            /// </summary>
            public abstract class ColumnList
            {
                /// <summary>
                /// Has no Name constant, unlike most siblings; since Views also has a ColumnList,
                /// references must be qualified with Tables or Views.
                /// </summary>
                public abstract class Col
                {
                    public const String ColumnId = "column_id";
                    public const String TableId = "table_id";
                    public const String ColumnName = "column_name";
                    public const String DisplayName = "display_name";
                    public const String Description = "description";
                    public const String OrderIndex = "order_index";
                    public const String IsNotNull = "is_not_null";
                    public const String CustomizationLevel = "customization_level";
                }
            }

            /// <summary>
            /// us: meta_datetime_columns
            /// </summary>
            public abstract class DateTimeColumnList
            {
                /// <summary>
                /// Same three column names as the big-integer, integer and small-integer tables.
                /// </summary>
                public const String Name = "meta_datetime_columns";

                public abstract class Col
                {
                    public const String DefaultValue = "default_value";
                    public const String Maximum = "maximum";
                    public const String Minimum = "minimum";
                }
            }

           /// <summary>
           /// us: meta_dbms_features
           /// </summary>
            public abstract class DbmsFeatureList
            {
                /// <summary>
                /// Col names the two columns of this table, while FeatureNames below is kept
                /// separate from them.
                /// </summary>
                public const String Name = "meta_dbms_features";

                public abstract class Col
                {
                    public const String FeatureName = "feature_name";
                    public const String IsEnabled = "is_enabled";
                }

                /// <summary>
                /// Uppercase, unlike every column and table identifier in Db, and outside Col, so
                /// these strings are not column names of this table.
                /// </summary>
                public abstract class FeatureNames
                {
                    public const String ColumnRenaming = "COLUMN_RENAMING";
                }
            }

            /// <summary>
            /// us: meta_decimal_columns
            /// </summary>
            public abstract class DecimalColumnList
            {
                /// <summary>
                /// Besides default and bounds, this table alone lists precision and scale.
                /// </summary>
                public const String Name = "meta_decimal_columns";

                public abstract class Col
                {
                    public const String DefaultValue = "default_value";
                    public const String Maximum = "maximum";
                    public const String Minimum = "minimum";
                    public const String Precision = "precision";
                    public const String Scale = "scale";
                }
            }

            /// <summary>
            /// us: meta_enum_columns
            /// </summary>
            public abstract class EnumerationColumnList
            {
                public const String Name = "meta_enum_columns";

                public abstract class Col
                {
                    public const String DefaultValue = "default_value";
                    /// <summary>
                    /// The C# name HasValueChecking differs from its value value_checking; any SQL
                    /// built from it uses the value.
                    /// </summary>
                    public const String HasValueChecking = "value_checking";
                }
            }

            /// <summary>
            /// us: meta_enum_members
            /// </summary>
            public abstract class EnumerationMemberList
            {
                public const String Name = "meta_enum_members";

                public abstract class Col
                {
                    /// <summary>
                    /// Shares the value column_id with Tables.ColumnList.Col.ColumnId and
                    /// ReferenceTargetList.Col.ColumnId.
                    /// </summary>
                    public const String ColumnId = "column_id";
                    public const String Value = "value";
                    public const String DisplayName = "display_name";
                }
            }

            /// <summary>
            /// us: meta_guid_columns
            /// </summary>
            public abstract class GuidColumnList
            {
                public const String Name = "meta_guid_columns";

                public abstract class Col
                {
                    public const String DefaultValue = "default_value";
                }
            }

            /// <summary>
            /// us: meta_indexes
            /// </summary>
            public abstract class IndexList
            {
                public const String Name = "meta_indexes";

                public abstract class Col
                {
                    public const String IndexId = "index_id";
                    public const String TableId = "table_id";
                    /// <summary>
                    /// One column name, column_id_list, rather than a separate list class like the
                    /// other child tables.
                    /// </summary>
                    public const String ColumnIdList = "column_id_list";
                    public const String IsUnique = "is_unique";
                }
            }

            /// <summary>
            /// us: meta_int_columns
            /// </summary>
            public abstract class IntegerColumnList
            {
                public const String Name = "meta_int_columns";

                public abstract class Col
                {
                    public const String DefaultValue = "default_value";
                    public const String Maximum = "maximum";
                    public const String Minimum = "minimum";
                }
            }

            /// <summary>
            /// gb: meta_ref_columns
            /// </summary>
            public abstract class ReferenceColumnList
            {
                public const String Name = "meta_ref_columns";

                public abstract class Col
                {
                    public const String DefaultValue = "default_value";
                    /// <summary>
                    /// HasReferenceChecking maps to ref_checking, the same wording as the
                    /// SetReferenceChecking procedure.
                    /// </summary>
                    public const String HasReferenceChecking = "ref_checking";
                }
            }

            /// <summary>
            /// gb: meta_ref_targets
            /// </summary>
            public abstract class ReferenceTargetList
            {
                public const String Name = "meta_ref_targets";

                public abstract class Col
                {
                    public const String ColumnId = "column_id";
                    /// <summary>
                    /// ReferencedTableId is stored as ref_table_id and HasCascadeDelete as
                    /// cascade_delete.
                    /// </summary>
                    public const String ReferencedTableId = "ref_table_id";
                    public const String HasCascadeDelete = "cascade_delete";
                }
            }

            /// <summary>
            /// gb: meta_roles
            /// </summary>
            public abstract class RoleList
            {
                public const String Name = "meta_roles";

                public abstract class Col
                {
                    public const String RoleName = "role_name";
                    public const String DisplayName = "display_name";
                }
            }

            /// <summary>
            /// us: meta_role_roles
            /// </summary>
            public abstract class RoleRolesList
            {
                public const String Name = "meta_role_roles";

                public abstract class Col
                {
                    public const String RoleName = "role_name";
                    /// <summary>
                    /// Both columns hold role names; UserRolesList reuses container_role_name
                    /// alongside user_name.
                    /// </summary>
                    public const String ContainerRoleName = "container_role_name";
                }
            }

            /// <summary>
            /// us: meta_small_int_columns
            /// </summary>
            public abstract class SmallIntegerColumnList
            {
                public const String Name = "meta_small_int_columns";

                public abstract class Col
                {
                    public const String DefaultValue = "default_value";
                    public const String Maximum = "maximum";
                    public const String Minimum = "minimum";
                }
            }

            /// <summary>
            /// us: meta_string_columns
            /// </summary>
            public abstract class StringColumnList
            {
                public const String Name = "meta_string_columns";

                public abstract class Col
                {
                    public const String DefaultValue = "default_value";
                    public const String MaxLength = "max_length";
                }
            }

            /// <summary>
            /// us: meta_table_acl
            /// </summary>
            public abstract class TableAcl
            {
                public const String Name = "meta_table_acl";

                public abstract class Col
                {
                    public const String TableId = "table_id";
                    /// <summary>
                    /// Only this ACL table uses principal_name; the three ACL tables below use
                    /// user_name instead.
                    /// </summary>
                    public const String PrincipalName = "principal_name";
                    /// <summary>
                    /// DataAction maps to access_type in all four ACL tables and all three ACL
                    /// views.
                    /// </summary>
                    public const String DataAction = "access_type";
                    public const String AccessLevel = "access_level";
                }
            }

            /// <summary>
            /// us: meta_table_acl_full_access
            /// </summary>
            public abstract class TableAclFullAccess
            {
                public const String Name = "meta_table_acl_full_access";

                public abstract class Col
                {
                    public const String TableId = "table_id";
                    public const String UserName = "user_name";
                    public const String DataAction = "access_type";
                }
            }

            /// <summary>
            /// us: meta_table_acl_own_rows
            /// </summary>
            public abstract class TableAclOwnRows
            {
                public const String Name = "meta_table_acl_own_rows";

                public abstract class Col
                {
                    public const String TableId = "table_id";
                    public const String UserName = "user_name";
                    public const String DataAction = "access_type";
                }
            }

            /// <summary>
            /// us: meta_table_acl_unit_access
            /// </summary>
            public abstract class TableAclUnitLevelAccess
            {
                public const String Name = "meta_table_acl_unit_access";

                public abstract class Col
                {
                    public const String TableId = "table_id";
                    public const String UserName = "user_name";
                    /// <summary>
                    /// The unit-level variant adds unit_id to the user_name, table_id and
                    /// access_type names of its siblings.
                    /// </summary>
                    public const String UnitId = "unit_id";
                    public const String DataAction = "access_type";
                }
            }

            /// <summary>
            /// us: meta_tables
            /// </summary>
            public abstract class TableList
            {
                public const String Name = "meta_tables";

                public abstract class Col
                {
                    public const String TableId = "table_id";
                    public const String TableName = "table_name";
                    public const String DisplayName = "display_name";
                    public const String Description = "description";
                    /// <summary>
                    /// HasUnitLevelSecurity maps to unit_level_security, matching the wording of
                    /// the unit security procedure.
                    /// </summary>
                    public const String HasUnitLevelSecurity = "unit_level_security";
                }
            }

            /// <summary>
            /// us: meta_text_columns
            /// </summary>
            public abstract class TextColumnList
            {
                public const String Name = "meta_text_columns";
            }

            /// <summary>
            /// gb: meta_units
            /// </summary>
            public abstract class UnitList
            {
                public const String Name = "meta_units";

                public abstract class Col
                {
                    public const String UnitId = "unit_id";
                    public const String UnitName = "unit_name";
                    public const String DisplayName = "display_name";
                }
            }

            /// <summary>
            /// gb: meta_unit_parents
            /// </summary>
            public abstract class UnitParentList
            {
                public const String Name = "meta_unit_parents";

                public abstract class Col
                {
                    public const String UnitId = "unit_id";
                    /// <summary>
                    /// Both columns hold unit ids, one for the unit and one for its parent.
                    /// </summary>
                    public const String ParentUnitId = "parent_unit_id";
                }
            }

            /// <summary>
            /// us: meta_users
            /// </summary>
            public abstract class UserList
            {
                public const String Name = "meta_users";

                public abstract class Col
                {
                    public const String UserName = "user_name";
                    public const String DisplayName = "display_name";
                    /// <summary>
                    /// CanLogon maps to can_login; Views.CurrentUser.Col repeats these five names
                    /// with the same values.
                    /// </summary>
                    public const String CanLogon = "can_login";
                    public const String CanChangeSecurity = "can_change_security";
                    public const String CanChangeSchema = "can_change_schema";
                }
            }

            /// <summary>
            /// us: meta_user_roles
            /// </summary>
            public abstract class UserRolesList
            {
                public const String Name = "meta_user_roles";

                public abstract class Col
                {
                    public const String UserName = "user_name";
                    public const String ContainerRoleName = "container_role_name";
                }
            }

            /// <summary>
            /// No prefix.
            /// </summary>
            public abstract class UserTable
            {
                // ----------------------------------------------------------------

                public abstract class Col
                {
                    /// <summary>
                    /// There is no Name constant here, only ten column names.
                    /// </summary>
                    public const String Id = "id";
                    public const String Owner = "owner";
                    public const String IsActive = "is_active";
                    public const String CreatedBy = "created_by";
                    public const String CreatedOn = "created_on";
                    public const String UpdatedBy = "updated_by";
                    public const String UpdatedOn = "updated_on";
                    public const String DeletedBy = "deleted_by";
                    public const String DeletedOn = "deleted_on";
                    public const String RowVersion = "row_version";
                }
            }

            /// <summary>
            /// us: meta_user_units
            /// </summary>
            public abstract class UserUnitList
            {
                public const String Name = "meta_user_units";

                public abstract class Col
                {
                    public const String UserName = "user_name";
                    public const String UnitId = "unit_id";
                }
            }

            /// <summary>
            /// us: meta_version
            /// </summary>
            public abstract class MetadataVersion
            {
                public const String Name = "meta_version";

                public abstract class Col
                {
                    /// <summary>
                    /// Only two columns, major and minor.
                    /// </summary>
                    public const String Major = "major";
                    public const String Minor = "minor";
                }
            }

            /// <summary>
            /// us: meta_options
            /// </summary>
            public abstract class OptionList
            {
                public const String Name = "meta_options";

                public abstract class Col
                {
                    public const String OptionName = "option_name";
                    /// <summary>
                    /// IntegerValue maps to int_value.
                    /// </summary>
                    public const String IntegerValue = "int_value";
                }

                public abstract class OptionNames
                {
                    /// <summary>
                    /// Uppercase and outside Col, like the feature name above, so this is not a
                    /// column name of meta_options.
                    /// </summary>
                    public const String HasRecycleBin = "RECYCLE_BIN";
                }
            }

            // --------------------------------------------------------------------
        }

        // ------------------------------------------------------------------------

        public abstract class Views
        {
            // --------------------------------------------------------------------

            /// <summary>
            /// us: meta_table_columns
            /// </summary>
            public abstract class ColumnList
            {
                /// <summary>
                /// Every view Name here starts with meta_, like the table names.
                /// </summary>
                public const String Name = "meta_table_columns";

                /// <summary>
                /// Repeats all eight values of Tables.ColumnList.Col and adds table_name and
                /// column_type; the C# names add a Column prefix, as in ColumnDisplayName for
                /// display_name.
                /// </summary>
                public abstract class Col
                {
                    public const String TableId = "table_id";
                    public const String TableName = "table_name";
                    public const String ColumnId = "column_id";
                    public const String ColumnName = "column_name";
                    public const String ColumnDisplayName = "display_name";
                    public const String ColumnDescription = "description";
                    public const String ColumnIsNotNull = "is_not_null";
                    public const String ColumnOrderIndex = "order_index";
                    public const String ColumnCustomizationLevel = "customization_level";
                    /// <summary>
                    /// Inside this Col class the name ColumnType resolves to this string, not to
                    /// the ColumnType enum used by the column classes.
                    /// </summary>
                    public const String ColumnType = "column_type";
                }
            }

            /// <summary>
            /// us: meta_current_user (pre)
            /// </summary>
            public abstract class CurrentUser
            {
                /// <summary>
                /// Same five columns and values as Tables.UserList.Col.
                /// </summary>
                public const String Name = "meta_current_user";

                public abstract class Col
                {
                    public const String UserName = "user_name";
                    public const String DisplayName = "display_name";
                    public const String CanLogon = "can_login";
                    public const String CanChangeSecurity = "can_change_security";
                    public const String CanChangeSchema = "can_change_schema";
                }
            }

           /// <summary>
           /// us: meta_principals (pre)
           /// </summary>
            public abstract class PrincipalList
            {
                public const String Name = "meta_principals";

                public abstract class Col
                {
                    public const String PrincipalName = "principal_name";
                    public const String DisplayName = "display_name";
                    /// <summary>
                    /// PrincipalType pairs with the PrincipalTypes strings below.
                    /// </summary>
                    public const String PrincipalType = "principal_type";
                }

                public abstract class PrincipalTypes
                {
                    /// <summary>
                    /// Lowercase role and user, unlike the uppercase feature and option strings.
                    /// </summary>
                    public const String Role = "role";
                    public const String User = "user";
                }
            }

            /// <summary>
            /// us: meta_user_names (pre)
            /// </summary>
            public abstract class UserNameList
            {
                public const String Name = "meta_user_names";

                public abstract class Col
                {
                    public const String UserName = "user_name";
                    public const String DisplayName = "display_name";
                }
            }

            /// <summary>
            /// us: meta_user_acl_full_access (pre)
            /// </summary>
            public abstract class UserTableAclFullAccess
            {
                /// <summary>
                /// Unlike TableAclFullAccess, no user_name column is listed, only table_id and
                /// access_type.
                /// </summary>
                public const String Name = "meta_user_acl_full_access";

                public abstract class Col
                {
                    public const String TableId = "table_id";
                    public const String DataAction = "access_type";
                }
            }

            /// <summary>
            /// us: meta_user_acl_own_rows (pre)
            /// </summary>
            public abstract class UserTableAclOwnRows
            {
                public const String Name = "meta_user_acl_own_rows";

                public abstract class Col
                {
                    /// <summary>
                    /// Same two names as the full-access view: table_id and access_type.
                    /// </summary>
                    public const String TableId = "table_id";
                    public const String DataAction = "access_type";
                }
            }

            /// <summary>
            /// us: meta_user_acl_unit_access (pre)
            /// </summary>
            public abstract class UserTableAclUnitAccess
            {
                public const String Name = "meta_user_acl_unit_access";

                public abstract class Col
                {
                    public const String TableId = "table_id";
                    /// <summary>
                    /// Adds unit_id to the two names of the other user ACL views.
                    /// </summary>
                    public const String UnitId = "unit_id";
                    public const String DataAction = "access_type";
                }
            }

            // --------------------------------------------------------------------
        }

        // ------------------------------------------------------------------------
    }

    // ----------------------------------------------------------------------------
}
