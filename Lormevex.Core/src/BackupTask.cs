/*
 * Saves a domain into a package file at FileName: one XML part holds the metadata and, if the Rows
 * flag is set, each table gets one XML part with its rows. The IncludedComponents flags decide
 * what goes in, and each step tests its own flags. Run creates the package, writes the metadata
 * first and then the table data, and closes everything when the using block ends. Metadata is
 * built in memory as a BackupDto tree and written at once. Rows are streamed instead: a
 * WriteHandler callback reads every row while the table part's writer is open. The callback reads
 * each row back from the same ColumnValue objects that were given to ReadAllRows.
 */
namespace Lormevex.Core
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq.Expressions;
    using System.Xml;

    using Lormevex.Core.Dto;

    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    ///   Represents the backup task.
    /// </summary>
    public class BackupTask : TaskBase
    {
        /// <summary>
        ///   The default backup file name.
        /// </summary>
        public const string DefaultFileName = "backup.zip";

        /// <summary>
        /// The metadata document path.
        /// </summary>
        public const string MetadataDocumentPath = "/Metadata/domain.xml";

        /// <summary>
        /// The table data document path template.
        /// </summary>
        public const string TableDataDocumentPathTemplate = "/TableData/{0}.xml";

        /// <summary>
        /// All domain components are included by default.
        /// </summary>
        public const DomainComponents DefaultIncludedComponents = DomainComponents.All;

        /// <summary>
        ///   The backup file name.
        /// </summary>
        private string _fileName = DefaultFileName;

        /// <summary>
        /// The included components.
        /// </summary>
        private DomainComponents _includedComponents = DefaultIncludedComponents; 

        /// <summary>
        ///   Initializes a new instance of the <see cref = "BackupTask" /> class.
        /// </summary>
        /// <param name = "domain">The domain.</param>
        /// <exception cref="System.ArgumentNullException">domain</exception>
        public BackupTask(Domain domain)
        {
            // The domain is checked here because every later step reads from it, starting with
            // CurrentUser in PopulateBackup.
            if (domain == null) throw new ArgumentNullException("domain");

            // The setter is private, so the task stays tied to this one domain for its whole life.
            this.Domain = domain;
        }

        /// <summary>
        ///   Gets the domain.
        /// </summary>
        /// <value>
        ///   The domain.
        /// </value>
        public Domain Domain { get; private set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        /// <exception cref="ArgumentNullException">value</exception>
        public string FileName
        {
            get { return this._fileName; }
            set
            {
                // Only null is rejected; an empty or invalid path is not checked here and fails
                // later, when Run calls Package.Open.
                if (value == null) throw new ArgumentNullException("value");
                this._fileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the included components.
        /// </summary>
        /// <value>
        /// The included components.
        /// </value>
        public DomainComponents IncludedComponents
        {
            get { return this._includedComponents; }
            set
            {
                // Any combination is accepted. Each step tests its flag as (value & flag) == flag,
                // so a flag counts only when all of its bits are set.
                this._includedComponents = value;
            }
        }

        /// <summary>
        ///   Runs the task.
        /// </summary>
        public override void Run()
        {
            // create the package for the domain data
            using (var package = Package.Open(this.FileName, FileMode.Create))
            {
                // process the metadata
                this.CreateMetadataDocument(package);

                // process the table data
                CreatesTableDataDocuments(package);
            }
        }

        /// <summary>
        /// Processes the domain.
        /// </summary>
        /// <param name="package">The package.</param>
        private void CreateMetadataDocument(Package package)
        {
            // string.Format has no arguments here, so the message text is passed through as it is.
            this.OnMessageReceived(new TaskMessageReceivedEventArgs(string.Format("Processing the metadata.")));

            // create the domain part
            var uri = PackUriHelper.CreatePartUri(new Uri(MetadataDocumentPath, UriKind.Relative));
            // The package was just opened with FileMode.Create, so it is empty and this part URI
            // cannot clash with an existing part.
            var part = package.CreatePart(uri, "text/xml", CompressionOption.Maximum);

            // Encoding.Unicode makes the part UTF-16. Disposing the writer flushes it into the
            // part stream before the package is closed in Run.
            using (var xmlWriter = new XmlTextWriter(part.GetStream(), System.Text.Encoding.Unicode))
            {
                // The whole metadata tree is built before anything is written, unlike the row
                // data, which is streamed.
                var backupDto = this.PopulateBackup();
                backupDto.WriteXml(xmlWriter);
            }
        }

        /// <summary>
        /// Populates the data transfer object.
        /// </summary>
        /// <returns>A newly created dto.</returns>
        private BackupDto PopulateBackup()
        {
            // CreatedOn is local time, not UTC. CreatedBy needs Domain.CurrentUser to be set, or
            // this throws.
            var result = new BackupDto
                             {
                                 CreatedOn = DateTime.Now,
                                 CreatedBy = this.Domain.CurrentUser.Name
                             };

            // Each call adds only what its flags allow, so with no flags the dto carries just
            // CreatedOn and CreatedBy, and Options stays unset.
            this.PopulateSchema(result);
            this.PopulateSecurity(result);
            this.PopulateDomainOptions(result);

            return result;
        }

        /// <summary>
        /// Populates the schema dto part.
        /// </summary>
        /// <param name="backupDto">The backup dto.</param>
        private void PopulateSchema(BackupDto backupDto)
        {
            // Without Schema no tables are written at all. TablePermissions is only tested inside
            // this loop, so it has no effect on its own.
            if ((this.IncludedComponents & DomainComponents.Schema) != DomainComponents.Schema) return;

            foreach (var table in this.Domain.Tables)
            {
                // The table dto starts empty; columns, indexes and permissions are added to it
                // below.
                var tableDto = TableDto.CreateFrom(table);

                // System columns are left out of the schema; their values appear as fixed fields
                // of each row in the table data parts.
                foreach (var column in table.Columns.Where(c => !c.IsSystem))
                {
                    ColumnDto columnDto = null; 

                    // Enum and ref columns need child dtos, for their members and targets, before
                    // they are complete.
                    if (column is EnumColumn)
                    {
                        var enumColumn = (EnumColumn)column;
                        var enumColumnDto = EnumColumnDto.CreateFrom(enumColumn);

                        // Every enum member is copied, in the order the column lists them.
                        foreach (var enumMember in enumColumn.Members)
                        {
                            enumColumnDto.AddMember(EnumMemberDto.CreateFrom(enumMember));
                        }

                        columnDto = enumColumnDto;
                    }
                    else if (column is RefColumn)
                    {
                        var refColumn = (RefColumn)column;
                        var refColumnDto = RefColumnDto.CreateFrom(refColumn);

                        // Every ref target is copied, so the backup keeps which tables the
                        // reference may point to.
                        foreach (var refTarget in refColumn.Targets)
                        {
                            refColumnDto.AddTarget(RefTargetDto.CreateFrom(refTarget));
                        }

                        columnDto = refColumnDto;
                    }
                    else if (column is BigIntColumn)
                    {
                        // The remaining types map one to one to a dto. The first matching is-test
                        // wins, so the order only matters if one column class derives from
                        // another.
                        columnDto = BigIntColumnDto.CreateFrom((BigIntColumn)column);
                    }
                    else if (column is BinaryColumn)
                    {
                        columnDto = BinaryColumnDto.CreateFrom((BinaryColumn)column);
                    }
                    else if (column is BoolColumn)
                    {
                        columnDto = BoolColumnDto.CreateFrom((BoolColumn)column);
                    }
                    else if (column is DateTimeColumn)
                    {
                        columnDto = DateTimeColumnDto.CreateFrom((DateTimeColumn)column);
                    }
                    else if (column is DecimalColumn)
                    {
                        columnDto = DecimalColumnDto.CreateFrom((DecimalColumn)column);
                    }
                    else if (column is GuidColumn)
                    {
                        columnDto = GuidColumnDto.CreateFrom((GuidColumn)column);
                    }
                    else if (column is IntColumn)
                    {
                        columnDto = IntColumnDto.CreateFrom((IntColumn)column);
                    }
                    else if (column is SmallIntColumn)
                    {
                        columnDto = SmallIntColumnDto.CreateFrom((SmallIntColumn)column);
                    }
                    else if (column is StringColumn)
                    {
                        columnDto = StringColumnDto.CreateFrom((StringColumn)column);
                    }
                    else if (column is TextColumn)
                    {
                        columnDto = TextColumnDto.CreateFrom((TextColumn)column);
                    }
                    
                    // A column of a type not listed above leaves columnDto null and is left out of
                    // the schema without an error.
                    if (columnDto != null)
                    {
                        tableDto.AddColumn(columnDto);
                    }
                }

                // Indexes go with the schema whenever Schema is set; there is no separate flag for
                // them.
                foreach (var index in table.Indexes)
                {
                    var indexDto = IndexDto.CreateFrom(index);
                    tableDto.AddIndex(indexDto);
                }

                // Example: with Schema set but TablePermissions clear, tables and columns are
                // written with no permission entries.
                if ((this.IncludedComponents & DomainComponents.TablePermissions) == DomainComponents.TablePermissions)
                {
                    foreach (var permission in table.Permissions)
                    {
                        var tablePermissionDto = TablePermissionDto.CreateFrom(permission);
                        tableDto.AddPermission(tablePermissionDto);
                    }
                }

                // Tables are added in the order Domain.Tables yields them.
                backupDto.AddTable(tableDto);
            }
        }

        /// <summary>
        /// Populates the security dto part.
        /// </summary>
        /// <param name="backupDto">The backup dto.</param>
        private void PopulateSecurity(BackupDto backupDto)
        {
            // Roles refer to their users and child roles by name only, so restoring them needs
            // those names to exist.
            if ((this.IncludedComponents & DomainComponents.Roles) == DomainComponents.Roles)
            {
                foreach (var role in this.Domain.Roles)
                {
                    var roleDto = RoleDto.CreateFrom(role);

                    foreach (var user in role.Users)
                    {
                        // RoleDto gets the name only, not a full user record.
                        roleDto.AddUser(user.Name);
                    }

                    foreach (var subRole in role.ChildRoles)
                    {
                        // Child roles are stored by name, so the hierarchy is rebuilt from names
                        // alone.
                        roleDto.AddChildRole(subRole.Name);
                    }

                    backupDto.AddRole(roleDto);
                }
            }

            // Units work like roles: members and child units are kept as names.
            if ((this.IncludedComponents & DomainComponents.Units) == DomainComponents.Units)
            {
                foreach (var unit in this.Domain.Units)
                {
                    var unitDto = UnitDto.CreateFrom(unit);

                    foreach (var user in unit.Users)
                    {
                        unitDto.AddUser(user.Name);
                    }

                    // Each child unit is recorded by name only, in the order the unit lists them.
                    foreach (var childUnit in unit.ChildUnits)
                    {
                        unitDto.AddChildUnit(childUnit.Name);
                    }

                    backupDto.AddUnit(unitDto);
                }
            }

            // Full user records come only from this flag. Roles and units can still list user
            // names when Users is clear.
            if ((this.IncludedComponents & DomainComponents.Users) == DomainComponents.Users)
            {
                foreach (var user in this.Domain.Users)
                {
                    backupDto.AddUser(UserDto.CreateFrom(user));
                }
            }
        }

        /// <summary>
        /// Populates the domain options to dto.
        /// </summary>
        /// <param name="backupDto">The backup dto.</param>
        private void PopulateDomainOptions(BackupDto backupDto)
        {
            // Without DomainOptions, Options stays at whatever the new BackupDto holds.
            if ((this.IncludedComponents & DomainComponents.DomainOptions) != DomainComponents.DomainOptions) return;

            backupDto.Options = DomainOptionsDto.CreateFrom(this.Domain);
        }

        /// <summary>
        /// Processes all tables of the domain.
        /// </summary>
        /// <param name="package">The package.</param>
        private void CreatesTableDataDocuments(Package package)
        {
            // Without Rows, Run produces a package with only the metadata part.
            if ((this.IncludedComponents & DomainComponents.Rows) != DomainComponents.Rows) return;

            foreach (var table in this.Domain.Tables)
            {
                // One part per table, in Domain.Tables order, whether or not the schema was
                // included.
                CreateTableDataDocument(package, table);
            }
        }

        /// <summary>
        /// Processes the table.
        /// </summary>
        /// <param name="package">The package.</param>
        /// <param name="table">The table.</param>
        private void CreateTableDataDocument(Package package, Table table)
        {
            // A progress message is raised before each table, so listeners can follow a long
            // backup.
            this.OnMessageReceived(new TaskMessageReceivedEventArgs(string.Format("Processing '{0}' table.", table.Name)));

            // create the table part
            var uri = PackUriHelper.CreatePartUri(new Uri(string.Format(TableDataDocumentPathTemplate, table.Name), UriKind.Relative));
            // The path comes from the table name, e.g. table Orders gives /TableData/Orders.xml.
            // CreatePart throws if two tables map to the same URI.
            var part = package.CreatePart(uri, "text/xml", CompressionOption.Maximum);

            // create the table xml writer
            using (var xmlWriter = new XmlTextWriter(part.GetStream(), System.Text.Encoding.Unicode))
            {
                // Only the name is set here; the rows come from WriteHandler when WriteXml runs.
                var tableDataDto = new TableDataDto() { TableName = table.Name };

                // This list sets the order of columns given to ReadAllRows: Id, Owner, IsActive,
                // then five optional system columns, then two optional deleted columns, then the
                // user columns.
                var columnList = new List<ColumnValue>();  

                // EmptyValue gives a value holder for each system column. The closure below
                // captures these locals and reads them for each row.
                var idValue = table.SystemColumns.Id.EmptyValue();
                var ownerValue = table.SystemColumns.Owner.EmptyValue();
                var isActive = table.SystemColumns.IsActive.EmptyValue();
                // All ten holders are created even when left out of the list. The callback reads
                // the optional ones only under the same flags that added them.
                var rowVersionValue = table.SystemColumns.RowVersion.EmptyValue();
                var createdByValue = table.SystemColumns.CreatedBy.EmptyValue();
                var createdOnValue = table.SystemColumns.CreatedOn.EmptyValue();
                var updatedByValue = table.SystemColumns.UpdatedBy.EmptyValue();
                var updatedOnValue = table.SystemColumns.UpdatedOn.EmptyValue();
                var deletedByValue = table.SystemColumns.DeletedBy.EmptyValue();
                var deletedOnValue = table.SystemColumns.DeletedOn.EmptyValue();

                // always add the basic 3 system columns
                columnList.Add(idValue);
                // Owner and IsActive are always read; IsActive is needed to decide whether a
                // deleted row is skipped.
                columnList.AddRange(new []
                { 
                    ownerValue,
                    isActive
                });

                // add additional columns depending on the included components
                if ((this.IncludedComponents & DomainComponents.SystemColumns) == DomainComponents.SystemColumns)
                {
                    // These five go in together, matching the SystemColumns block in the callback
                    // that reads them.
                    columnList.AddRange(new[]
                    { 
                        rowVersionValue,
                        createdByValue,
                        createdOnValue,
                        updatedByValue,
                        updatedOnValue
                    });
                }

                // The deleted columns are read only with DeletedRows, which is also what keeps
                // inactive rows in the output.
                if ((this.IncludedComponents & DomainComponents.DeletedRows) == DomainComponents.DeletedRows)
                {
                    columnList.AddRange(new[]
                    { 
                        deletedByValue,
                        deletedOnValue
                    });
                }

                // add user columns
                var userColumnValues =
                    table.Columns.Where(c => !c.IsSystem).Select(c => c.EmptyValue()).ToList();
                // userColumnValues is kept as a list, and the callback walks it in this same order
                // to name each value.
                columnList.AddRange(userColumnValues);

                // The handler runs inside tableDataDto.WriteXml, so no rows are read before the
                // call below and the XML writer is open while they are written.
                tableDataDto.WriteHandler = (w) =>
                                                {
                                                    // create the row dto
                                                    var dto = new TableRowDataDto();

                                                    // One TableRowDataDto is created for each handler
                                                    // call and reused for every row. Fields set only
                                                    // under a flag are set again on every row the flag
                                                    // covers.
                                                    TableReadAllOperations.ReadAllRows(
                                                        table,
                                                        DataSource.InternalTable,
                                                        () =>
                                                            {
                                                                // do not process the row if it is deleted and the
                                                                // components do not include the deleted rows 
                                                                if (!DbValue.GetBoolean(isActive) == true && !this.IncludedComponents.HasFlag(DomainComponents.DeletedRows)) return;

                                                                // id, owner & is active
                                                                dto.Id = DbValue.GetGuid(idValue).GetValueOrDefault();
                                                                // Owner and IsActive are copied as read, and a null
                                                                // IsActive stays null in the dto.
                                                                dto.Owner = DbValue.GetString(ownerValue);
                                                                // IsActive is written even when deleted rows are
                                                                // excluded, so a reader can tell active rows apart.
                                                                dto.IsActive = DbValue.GetBoolean(isActive);

                                                                // other system columns
                                                                if ((this.IncludedComponents & DomainComponents.SystemColumns) ==
                                                                    DomainComponents.SystemColumns)
                                                                {
                                                                    // Version and the audit fields are nullable, so a
                                                                    // missing stored value stays null.
                                                                    dto.Version = DbValue.GetGuid(rowVersionValue);
                                                                    dto.CreatedBy = DbValue.GetString(createdByValue);
                                                                    dto.CreatedOn = DbValue.GetDateTime(createdOnValue);
                                                                    dto.UpdatedBy = DbValue.GetString(updatedByValue);
                                                                    dto.UpdatedOn = DbValue.GetDateTime(updatedOnValue);
                                                                }

                                                                // deleted by & on
                                                                if ((this.IncludedComponents & DomainComponents.DeletedRows) ==
                                                                    DomainComponents.DeletedRows)
                                                                {
                                                                    // These are set only with DeletedRows; otherwise the
                                                                    // dto leaves them unset for every row.
                                                                    dto.DeletedBy = DbValue.GetString(deletedByValue);
                                                                    dto.DeletedOn = DbValue.GetDateTime(deletedOnValue);
                                                                }

                                                                // user columns
                                                                foreach (var columnValue in userColumnValues)
                                                                {
                                                                    // A value without HasValue becomes null; anything
                                                                    // else becomes invariant text from
                                                                    // SerializeColumnValue.
                                                                    dto.AddColumnValue(
                                                                        columnValue.ColumnName, 
                                                                        columnValue.HasValue ? SerializeColumnValue(columnValue) : null);
                                                                }
                                                        
                                                                // write the row
                                                                dto.WriteXml(w);
                                                            },
                                                        columnList.ToArray());
                                                };

                // This writes the table element and, through WriteHandler, every row; the part is
                // complete when the using block ends.
                tableDataDto.WriteXml(xmlWriter);
            }
        }

        /// <summary>
        /// Serializes the column value.
        /// </summary>
        /// <param name="columnValue">The column value.</param>
        /// <returns>A serialized value of the column value.</returns>
        /// <exception cref="System.ArgumentNullException">columnValue</exception>
        private static string SerializeColumnValue(ColumnValue columnValue)
        {
            // The only caller in this class passes values whose HasValue is true.
            if (columnValue == null) throw new ArgumentNullException("columnValue");

            // Each value is converted to text according to the column's type. Bytes go as Base64,
            // which keeps every byte and stays valid XML.
            if (columnValue.Column is BinaryColumn)
            {
                return Convert.ToBase64String(DbValue.GetBinary(columnValue));
            }

            if (columnValue.Column is DateTimeColumn)
            {
                // A null date becomes DateTime.MinValue. The round-trip format keeps the fraction
                // of a second and is the same on every machine.
                return DbValue.GetDateTime(columnValue).GetValueOrDefault().ToString("o", CultureInfo.InvariantCulture);
            }

            if (columnValue.Column is DecimalColumn)
            {
                // Invariant culture fixes the decimal point, e.g. 1234.5 is written as "1234.5" on
                // every machine, never "1234,5".
                return DbValue.GetDecimal(columnValue).GetValueOrDefault().ToString(CultureInfo.InvariantCulture);
            }

            if (columnValue.Column is BoolColumn)
            {
                // Booleans are written as "True" or "False".
                return DbValue.GetBoolean(columnValue).GetValueOrDefault().ToString(CultureInfo.InvariantCulture);
            }

            // Ref and Guid columns both write the Guid in its default 36-character form of hex
            // digits and hyphens.
            if (columnValue.Column is RefColumn)
            {
                return DbValue.GetGuid(columnValue).GetValueOrDefault().ToString();
            }

            if (columnValue.Column is GuidColumn)
            {
                // The same text form as refs, so a reader can parse both kinds with one Guid
                // parse.
                return DbValue.GetGuid(columnValue).GetValueOrDefault().ToString();
            }

            // Any other column type uses the value's own ToString, in the invariant culture.
            return Convert.ToString(columnValue.Value, CultureInfo.InvariantCulture);
        }
    }
}
