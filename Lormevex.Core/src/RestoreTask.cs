namespace Lormevex.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Xml;

    using Lormevex.Core.Dto;

    /// <summary>
    ///   Represents the restore task: it reads the package that <see cref="BackupTask"/> writes.
    /// </summary>
    public class RestoreTask : TaskBase
    {
        /// <summary>
        ///   The backup file name.
        /// </summary>
        private string _fileName = BackupTask.DefaultFileName;

        /// <summary>
        ///   Initializes a new instance of the <see cref = "RestoreTask" /> class.
        /// </summary>
        /// <param name = "domain">The domain.</param>
        /// <exception cref="System.ArgumentNullException">domain</exception>
        public RestoreTask(Domain domain)
        {
            if (domain == null) throw new ArgumentNullException("domain");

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
                if (value == null) throw new ArgumentNullException("value");
                this._fileName = value;
            }
        }

        /// <summary>
        ///   Runs the task.
        /// </summary>
        public override void Run()
        {
            // A missing file throws FileNotFoundException. A file that is not a package, or a
            // package without the metadata document, is not a backup; both are reported as an
            // ArgumentException. The callers print either message.
            using (var stream = File.OpenRead(this.FileName))
            {
                Package package;
                try
                {
                    package = Package.Open(stream, FileMode.Open, FileAccess.Read);
                }
                catch (FileFormatException ex)
                {
                    throw new ArgumentException(string.Format("The file '{0}' is not a backup file.", this.FileName), ex);
                }

                this.Restore(package);
            }
        }

        /// <summary>
        /// Restores the domain from the package.
        /// </summary>
        /// <param name="package">The package.</param>
        private void Restore(Package package)
        {
            using (package)
            {
                var uri = PackUriHelper.CreatePartUri(new Uri(BackupTask.MetadataDocumentPath, UriKind.Relative));
                if (!package.PartExists(uri))
                {
                    throw new ArgumentException(string.Format("The file '{0}' is not a backup file.", this.FileName));
                }

                // process the metadata
                var backupDto = this.ReadMetadataDocument(package.GetPart(uri));

                // Users, roles and units come first, since the table permissions name them.
                this.RestoreSecurity(backupDto);
                this.RestoreDomainOptions(backupDto);
                var refColumns = this.RestoreSchema(backupDto);

                // process the table data
                this.ReadTableDataDocuments(package);

                // Reference checking was kept off while the rows went in, because a row may refer
                // to a row restored after it; copying each ref column again turns it back on.
                foreach (var refColumn in refColumns)
                {
                    refColumn.Value.CopyTo(refColumn.Key);
                }

                // The user flags come last, so a backup that takes a right from the current user
                // does not stop the restore halfway.
                foreach (var userDto in backupDto.Users)
                {
                    userDto.CopyTo(this.Domain.GetUser(userDto.Name));
                }
            }
        }

        /// <summary>
        /// Reads the metadata document.
        /// </summary>
        /// <param name="part">The metadata part.</param>
        /// <returns>The backup dto.</returns>
        private BackupDto ReadMetadataDocument(PackagePart part)
        {
            this.OnMessageReceived(new TaskMessageReceivedEventArgs(string.Format("Processing the metadata.")));

            // XmlTextReader, like the XmlTextWriter that wrote the part, keeps line breaks and
            // characters as they were written.
            using (var xmlReader = new XmlTextReader(part.GetStream()))
            {
                var backupDto = new BackupDto();
                backupDto.ReadXml(xmlReader);
                return backupDto;
            }
        }

        /// <summary>
        /// Restores the users, roles and units with their memberships.
        /// </summary>
        /// <param name="backupDto">The backup dto.</param>
        private void RestoreSecurity(BackupDto backupDto)
        {
            // The current user already exists, so existing principals are kept.
            foreach (var userDto in backupDto.Users)
            {
                if (this.Domain.GetUser(userDto.Name) == null)
                {
                    this.Domain.AddUser(userDto.Name);
                }
            }

            // Every role exists before the roles are put inside each other.
            foreach (var roleDto in backupDto.Roles)
            {
                roleDto.CopyTo(this.Domain.GetRole(roleDto.Name) ?? this.Domain.AddRole(roleDto.Name));
            }

            foreach (var roleDto in backupDto.Roles)
            {
                var role = this.Domain.GetRole(roleDto.Name);

                foreach (var userName in roleDto.UserNames)
                {
                    role.AddUser(userName);
                }

                foreach (var childRoleName in roleDto.ChildRoleNames)
                {
                    role.AddRole(childRoleName);
                }
            }

            foreach (var unitDto in backupDto.Units)
            {
                unitDto.CopyTo(this.Domain.GetUnit(unitDto.Name) ?? this.Domain.AddUnit(unitDto.Name));
            }

            foreach (var unitDto in backupDto.Units)
            {
                var unit = this.Domain.GetUnit(unitDto.Name);

                foreach (var userName in unitDto.UserNames)
                {
                    unit.AddUser(this.Domain.GetUser(userName));
                }

                foreach (var childUnitName in unitDto.ChildUnitNames)
                {
                    unit.AddUnit(this.Domain.GetUnit(childUnitName));
                }
            }
        }

        /// <summary>
        /// Restores the domain options.
        /// </summary>
        /// <param name="backupDto">The backup dto.</param>
        private void RestoreDomainOptions(BackupDto backupDto)
        {
            if (backupDto.Options == null) return;

            backupDto.Options.CopyTo(this.Domain);
        }

        /// <summary>
        /// Restores the tables with their columns, indexes, permissions and reference targets.
        /// </summary>
        /// <param name="backupDto">The backup dto.</param>
        /// <returns>The ref columns whose reference checking waits for the rows.</returns>
        private IDictionary<RefColumn, RefColumnDto> RestoreSchema(BackupDto backupDto)
        {
            var refColumns = new Dictionary<RefColumn, RefColumnDto>();

            foreach (var tableDto in backupDto.Tables)
            {
                // The backup holds every index, the default ones included, so none is added here.
                var table = this.Domain.AddTable(tableDto.Name, new TableParameters { DefaultIndexes = false });
                tableDto.CopyTo(table);

                foreach (var columnDto in tableDto.Columns)
                {
                    var column = table.AddColumn(columnDto.Name, columnDto.ColumnType);

                    // The members go first, since the default value and the value checking rest
                    // on them.
                    var enumColumnDto = columnDto as EnumColumnDto;
                    if (enumColumnDto != null)
                    {
                        foreach (var enumMemberDto in enumColumnDto.Members)
                        {
                            enumMemberDto.CopyTo(((EnumColumn)column).AddMember(enumMemberDto.Value));
                        }
                    }

                    columnDto.CopyTo(column);

                    var refColumnDto = columnDto as RefColumnDto;
                    if (refColumnDto != null)
                    {
                        var refColumn = (RefColumn)column;
                        refColumns.Add(refColumn, refColumnDto);
                        if (refColumn.HasReferenceChecking) refColumn.HasReferenceChecking = false;
                    }
                }

                foreach (var indexDto in tableDto.Indexes)
                {
                    table.AddIndex(indexDto.IsUnique.GetValueOrDefault(), indexDto.ColumnNames.Select(table.GetColumn).ToArray());
                }

                foreach (var permissionDto in tableDto.Permissions)
                {
                    table.Grant(permissionDto.PrincipalName, permissionDto.DataAction, permissionDto.AccessLevel);
                }
            }

            // The targets wait until every table exists.
            foreach (var refColumn in refColumns)
            {
                foreach (var refTargetDto in refColumn.Value.Targets)
                {
                    refTargetDto.CopyTo(refColumn.Key.AddTarget(this.Domain.GetTable(refTargetDto.RefTableName)));
                }
            }

            return refColumns;
        }

        /// <summary>
        /// Reads the table data documents of all tables.
        /// </summary>
        /// <param name="package">The package.</param>
        private void ReadTableDataDocuments(Package package)
        {
            // A table without a data part (rows not included in the backup) is left empty.
            foreach (var table in this.Domain.Tables)
            {
                var uri = PackUriHelper.CreatePartUri(new Uri(string.Format(BackupTask.TableDataDocumentPathTemplate, table.Name), UriKind.Relative));
                if (!package.PartExists(uri)) continue;

                this.ReadTableDataDocument(package.GetPart(uri), table);
            }
        }

        /// <summary>
        /// Reads the table data document and inserts its rows.
        /// </summary>
        /// <param name="part">The table data part.</param>
        /// <param name="table">The table.</param>
        private void ReadTableDataDocument(PackagePart part, Table table)
        {
            this.OnMessageReceived(new TaskMessageReceivedEventArgs(string.Format("Processing '{0}' table.", table.Name)));

            var userColumns = table.Columns.Where(c => !c.IsSystem).ToDictionary(c => c.Name);
            var systemColumns = table.SystemColumns;

            using (var xmlReader = new XmlTextReader(part.GetStream()))
            {
                var tableDataDto = new TableDataDto();

                // The rows go straight into the base table, so that the system columns keep their
                // backed-up values; one missing from the backup is left to the database.
                tableDataDto.ReadHandler = (tableName, dto) =>
                    {
                        var values = new List<ColumnValue>
                            {
                                systemColumns.Owner.Value(dto.Owner),
                                systemColumns.IsActive.Value(dto.IsActive.GetValueOrDefault(true))
                            };

                        if (dto.Version != null) values.Add(systemColumns.RowVersion.Value(dto.Version.Value));
                        if (dto.CreatedBy != null) values.Add(systemColumns.CreatedBy.Value(dto.CreatedBy));
                        if (dto.CreatedOn != null) values.Add(systemColumns.CreatedOn.Value(dto.CreatedOn.Value));
                        if (dto.UpdatedBy != null) values.Add(systemColumns.UpdatedBy.Value(dto.UpdatedBy));
                        if (dto.UpdatedOn != null) values.Add(systemColumns.UpdatedOn.Value(dto.UpdatedOn.Value));
                        if (dto.DeletedBy != null) values.Add(systemColumns.DeletedBy.Value(dto.DeletedBy));
                        if (dto.DeletedOn != null) values.Add(systemColumns.DeletedOn.Value(dto.DeletedOn.Value));

                        foreach (var columnValue in dto.ColumnValues)
                        {
                            var column = userColumns[columnValue.Key];
                            values.Add(column.Value(columnValue.Value == null ? null : DeserializeColumnValue(column, columnValue.Value)));
                        }

                        table.InsertRow(dto.Id, DataSource.InternalTable, values.ToArray());
                    };

                tableDataDto.ReadXml(xmlReader);
            }
        }

        /// <summary>
        /// Deserializes the column value, the reverse of the backup's SerializeColumnValue.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="value">The serialized value.</param>
        /// <returns>The column value.</returns>
        private static object DeserializeColumnValue(Column column, string value)
        {
            if (column is BinaryColumn)
            {
                return Convert.FromBase64String(value);
            }

            if (column is DateTimeColumn)
            {
                return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            if (column is DecimalColumn)
            {
                return decimal.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture);
            }

            if (column is BoolColumn)
            {
                return bool.Parse(value);
            }

            if (column is RefColumn || column is GuidColumn)
            {
                return new Guid(value);
            }

            // A provider may hand whole numbers back as decimals, written with a zero fraction.
            if (column is BigIntColumn)
            {
                return long.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture);
            }

            if (column is IntColumn || column is EnumColumn)
            {
                return int.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture);
            }

            if (column is SmallIntColumn)
            {
                return short.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture);
            }

            // String and text values are kept as they are.
            return value;
        }
    }
}
