using System;
using System.Configuration;
using System.Linq;
using Lormevex.Core.Configuration;

namespace Lormevex.Core
{
    /// <summary>
    /// Represents domain configuration information.
    /// </summary>
    public sealed class DomainConfiguration
    {
        /// <summary>
        /// Represents the default Lormevex.Core domain name.
        /// </summary>
        public const string DefaultDomainName = "Default";

        /// <summary>
        /// Represents the default ADO.NET provider name - Microsoft SQL Server.
        /// </summary>
        public const string DefaultDbProviderName = "MSSQLSERVER";

        /// <summary>
        /// Gets or sets a <see cref="Database"/> domain name.
        /// </summary>
        /// <exception cref="ArgumentNullException">The <paramref name="value"/> parameter value is a null reference (Nothing in
        /// Visual Basic).</exception>
        public string DomainName { get { return _domainName; } set { if (value == null) throw new ArgumentNullException("value"); _domainName = value; } }

        /// <summary>
        /// Gets or sets an ADO.NET provider name.
        /// </summary>
        /// <exception cref="ArgumentNullException">The <paramref name="value"/> parameter value is a null reference (Nothing in
        /// Visual Basic).</exception>
        public string DbProviderName { get { return _dbProviderName; } set { if (value == null) throw new ArgumentNullException("value"); _dbProviderName = value; } }

        /// <summary>
        /// Gets or sets a <see cref="Database"/> connection string.
        /// </summary>
        /// <exception cref="ArgumentNullException">The <paramref name="value"/> parameter value is a null reference (Nothing in
        /// Visual Basic).</exception>
        public string DbConnectionString { get { return _dbConnectionString; } set { if (value == null) throw new ArgumentNullException("value"); _dbConnectionString = value; } }

        /// <summary>
        /// Gets or sets a database schema name, within which all domain tables reside.
        /// </summary>
        /// <exception cref="ArgumentNullException">The <paramref name="value"/> parameter value is a null reference (Nothing in
        /// Visual Basic).</exception>
        public string DbSchemaName { get { return _dbSchemaName; } set { if (value == null) throw new ArgumentNullException("value"); _dbSchemaName = value; } }

        
        /// <summary>
        /// Creates a new copy of this <see cref="DomainConfiguration"/> instance.
        /// </summary>
        /// <returns>A new domain configuration instance.</returns>
        public DomainConfiguration CreateCopy()
        {
            // All four members are strings, so the copy shares no mutable state with this
            // instance. Going through the setters keeps their null checks on the copied values.
            var copy = new DomainConfiguration()
            {
                DbConnectionString = DbConnectionString,
                DbProviderName = DbProviderName,
                DbSchemaName = DbSchemaName,
                DomainName = DomainName
            };
            return copy;
        }

        /// <summary>
        /// Loads a <see cref="DomainConfiguration"/> instance from an application's configuration file, and by default from a
        /// <see cref="DomainConfiguration.DefaultDomainName"/> domain.
        /// </summary>
        /// <param name="domainName">A <see cref="Database"/> domain name to load.</param>
        /// <returns>A <see cref="DomainConfiguration"/> instance, loaded from an application's configuration file.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="domainName"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="domainName"/> consist only of white-space characters.</exception>
        public static DomainConfiguration Load(string domainName)
        {
            // A call with one argument binds here rather than to the two-parameter overload,
            // because C# prefers the candidate that needs no omitted optional arguments. Both
            // paths read the default section.
            return Load(domainName, Configuration.CoreConfigurationSection.DefaultSectionName);
        }

        /// <summary>
        /// Loads a <see cref="DomainConfiguration"/> instance from an application's configuration file.
        /// </summary>
        /// <param name="domainName">A <see cref="Database"/> domain name to load, by default <see cref="DomainConfiguration.DefaultDomainName"/> value.</param>
        /// <param name="sectionName">A configuration section name to load, by default <see cref="CoreConfigurationSection.DefaultSectionName"/> value.</param>
        /// <returns>A <see cref="DomainConfiguration"/> instance, loaded from an application's configuration file.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="sectionName"/> is null. -or- <paramref name="domainName"/> is null.</exception>
        /// <exception cref="ArgumentException"><paramref name="sectionName"/> consists only of white-space characters -or- <paramref name="domainName"/>
        /// consist only of white-space characters.</exception>
        /// <exception cref="InvalidOperationException">Configuration element specified is not exists.</exception>
        public static DomainConfiguration Load(string domainName = DomainConfiguration.DefaultDomainName, string sectionName = CoreConfigurationSection.DefaultSectionName)
        {
            // The section name is validated before the domain name, so when both are null the
            // exception names sectionName.
            if (sectionName == null)
                throw new ArgumentNullException("sectionName");
            if (sectionName.Trim().Length == 0)
                throw new ArgumentException("Section name cannot be empty.");

            if (domainName == null)
                throw new ArgumentNullException("domainName");
            if (domainName.Trim().Length == 0)
                throw new ArgumentException("Domain name cannot be empty.");

            // Trimming happens only after the empty checks, so " Default " loads the element named
            // "Default".
            domainName = domainName.Trim();
            sectionName = sectionName.Trim();

            var configSection = (CoreConfigurationSection)ConfigurationManager.GetSection(sectionName);
            // Single throws InvalidOperationException when no element has this name, or when more
            // than one does. The comparison is exact and case-sensitive, so "default" does not
            // match "Default".
            var domainConfig = configSection.Domains.Cast<DomainElement>().Single(d => d.Name == domainName);

            // Each setter rejects null, so an attribute that reads back as null surfaces here as
            // ArgumentNullException.
            var result = new DomainConfiguration() { DomainName = domainConfig.Name, DbProviderName = domainConfig.DbProviderName,
                DbConnectionString = domainConfig.DbConnection, DbSchemaName = domainConfig.DbSchema };
            return result;
        }
        
        /// <summary>
        /// Gets a new <see cref="ConnectionStringBuilder"/> instance which corresponds the specified <see cref="DbProviderName"/>,
        /// and parses the specified <see cref="DbConnectionString"/> to it, if possible.
        /// </summary>
        /// <returns>A <see cref="ConnectionStringBuilder"/> instance. If the <see cref="DbProviderName"/> is not
        /// supported by the <see cref="Lormevex.Core.ConnectionStringBuilders"/> class, null is returned.</returns>
        public ConnectionStringBuilder GetConnectionStringBuilder()
        {
            var builder = ConnectionStringBuilders.GetBuilder(DbProviderName);
            // An unsupported provider yields null before any parsing, so DbConnectionString is
            // only parsed for a known provider.
            if (builder == null)
                return null;
            builder.Parse(DbConnectionString);
            return builder;
        }

        /// <summary>
        /// Gets a new <see cref="Installer"/> instance which corresponds the <see cref="DbProviderName"/>.
        /// </summary>
        /// <returns>A <see cref="Installer"/> instance. If the <see cref="DbProviderName"/> is not supported by the
        /// <see cref="Lormevex.Core.Installers"/> class, null is returned.</returns>
        public Installer GetInstaller()
        {
            // The installer is found through the builder's ProductName, so provider names reach
            // installers only via ConnectionStringBuilders. The connection string is not parsed
            // here.
            var builder = ConnectionStringBuilders.GetBuilder(DbProviderName);
            if (builder == null)
                return null;
            return Installers.GetInstaller(builder.ProductName);
        }

        /// <summary>
        /// These defaults apply only to instances made with the constructor, since Load and
        /// CreateCopy overwrite all four. None starts as null, which the setters also forbid.
        /// </summary>
        private string _dbConnectionString = string.Empty;
        private string _dbProviderName = DefaultDbProviderName;
        private string _dbSchemaName = string.Empty;
        private string _domainName = DefaultDomainName;
    }
}
