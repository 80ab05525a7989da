namespace Lormevex.Management.Manager.Common
{
    using System;
    using Lormevex.Core;

    /// <summary>
    /// A saved domain connection: its key, the alias shown in the explorer and its configuration.
    /// </summary>
    public class RegisteredDomainInfo
    {
        public RegisteredDomainInfo(Guid id, string alias, DomainConfiguration domainConfig)
        {
            Id = id;
            Alias = alias;
            DomainConfig = domainConfig;
        }

        public Guid Id { get; private set; }

        public string Alias { get; set; }

        public DomainConfiguration DomainConfig { get; set; }
    }
}
