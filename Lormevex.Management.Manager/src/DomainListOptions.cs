/*
 * Keeps the registered domains in an in-memory list and mirrors that list into one XML string
 * option, reached through IUserOptions. The constructor parses the stored string once. Each
 * register, update or unregister call changes the list and then rewrites the whole option through
 * SaveRegisteredDomains. Entries are identified by a Guid made at registration, so aliases and
 * configurations may repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// The registered domains, kept as XML in the option "Shell.RegisteredDomains" of IUserOptions.
    /// </summary>
    internal class DomainListOptions : IDomainListOptions
    {
        private const string RegisteredDomainsOptionName = "Shell.RegisteredDomains";

        private readonly List<RegisteredDomainInfo> _domains = new List<RegisteredDomainInfo>();

        public DomainListOptions()
        {
            var xml = GetOption(RegisteredDomainsOptionName);
            // If no option is stored, the list starts empty.
            if (string.IsNullOrEmpty(xml))
                return;

            foreach (var domain in XElement.Parse(xml).Elements("Domain"))
            {
                // Each Domain element needs a valid Id attribute, because the Guid constructor
                // throws if Id is missing or malformed. Any other missing attribute comes through
                // as null.
                _domains.Add(new RegisteredDomainInfo(new Guid((string)domain.Attribute("Id")), (string)domain.Attribute("Alias"),
                    new DomainConfiguration
                    {
                        DomainName = (string)domain.Attribute("DomainName"),
                        DbProviderName = (string)domain.Attribute("DbProviderName"),
                        DbConnectionString = (string)domain.Attribute("DbConnectionString"),
                        DbSchemaName = (string)domain.Attribute("DbSchemaName")
                    }));
            }
        }

        #region IUserOptions implementation

        /// <summary>
        /// IUserOptions is resolved from IoC on every call instead of being held in a field.
        /// </summary>
        public string GetOption(string optionName)
        {
            return IoC.Default.Get<IUserOptions>().GetOption(optionName);
        }

        public void SetOption(string optionName, string optionValue)
        {
            IoC.Default.Get<IUserOptions>().SetOption(optionName, optionValue);
        }

        #endregion

        #region IDomainListOptions implementation

        public IEnumerable<RegisteredDomainInfo> RegisteredDomains
        {
            get { return _domains; }
        }

        public RegisteredDomainInfo GetDomain(Guid domainId)
        {
            // Returns null for an unknown id. If parsed XML held duplicate ids, the first entry
            // wins.
            return _domains.FirstOrDefault(d => d.Id == domainId);
        }

        public RegisteredDomainInfo RegisterDomain(string domainAlias, DomainConfiguration domainConfig)
        {
            var domain = new RegisteredDomainInfo(Guid.NewGuid(), domainAlias, domainConfig);
            _domains.Add(domain);
            SaveRegisteredDomains();
            return domain;
        }

        public void UpdateDomain(Guid domainId, string domainAlias, DomainConfiguration domainConfig)
        {
            var domain = GetDomain(domainId);
            // An unknown id is ignored, and nothing is saved.
            if (domain == null)
                return;

            domain.Alias = domainAlias;
            domain.DomainConfig = domainConfig;
            SaveRegisteredDomains();
        }

        public void UnregisterDomain(Guid domainId)
        {
            // An unknown id still rewrites the option, with unchanged content.
            _domains.RemoveAll(d => d.Id == domainId);
            SaveRegisteredDomains();
        }

        /// <summary>
        /// Alias falls back to empty text, so a null alias is read back as an empty string. The
        /// four configuration values get no such fallback and must be non-null when saved.
        /// </summary>
        public void SaveRegisteredDomains()
        {
            // The options file itself is written by UserOptions.Save when the program exits.
            SetOption(RegisteredDomainsOptionName, new XElement("Domains",
                _domains.Select(d => new XElement("Domain",
                    new XAttribute("Id", d.Id),
                    new XAttribute("Alias", d.Alias ?? string.Empty),
                    new XAttribute("DomainName", d.DomainConfig.DomainName),
                    new XAttribute("DbProviderName", d.DomainConfig.DbProviderName),
                    new XAttribute("DbConnectionString", d.DomainConfig.DbConnectionString),
                    new XAttribute("DbSchemaName", d.DomainConfig.DbSchemaName)))).ToString());
        }

        #endregion
    }
}
