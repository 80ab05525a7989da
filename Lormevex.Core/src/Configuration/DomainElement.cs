using System.Configuration;

namespace Lormevex.Core.Configuration
{
    /// <summary>
    /// Represents a domain configuration element.
    /// </summary>
    public sealed class DomainElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets the domain name string.
        /// </summary>
        [ConfigurationProperty("name", DefaultValue = DomainConfiguration.DefaultDomainName, IsRequired = true, IsKey = true)]
        public string Name { get { return (string)this["name"]; } set { this["name"] = value; } }

        /// <summary>
        /// Gets or sets an ADO.NET provider name string.
        /// </summary>
        [ConfigurationProperty("dbProvider", DefaultValue = "Npgsql", IsRequired = true)]
        public string DbProviderName { get { return (string)this["dbProvider"]; } set { this["dbProvider"] = value; } }

        /// <summary>
        /// Gets or sets a <see cref="Database"/> connection string.
        /// </summary>
        [ConfigurationProperty("dbConnection", IsRequired = true)]
        public string DbConnection { get { return (string)this["dbConnection"]; } set { this["dbConnection"] = value; } }

        /// <summary>
        /// Gets or sets a <see cref="Database"/> schema name.
        /// </summary>
        [ConfigurationProperty("dbSchema", DefaultValue = "")]
        public string DbSchema { get { return (string)this["dbSchema"]; } set { this["dbSchema"] = value; } }
    }
}
