using System.Configuration;

namespace Lormevex.Core.Configuration
{
    /// <summary>
    /// Represents Lormevex.Core configuration section.
    /// </summary>
    public sealed class CoreConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Represents the default Lormevex.Core configuration section name.
        /// </summary>
        public const string DefaultSectionName = "Lormevex.Core.Configuration";

        /// <summary>
        /// Gets domains' configuration elements.
        /// </summary>
        [ConfigurationProperty("domains", IsDefaultCollection = true, IsRequired = true)]
        public DomainCollection Domains { get { return (DomainCollection)this["domains"]; } }
    }
}
