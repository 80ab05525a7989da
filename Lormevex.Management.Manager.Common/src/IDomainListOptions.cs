/*
 * Declares user options extended with a list of registered domains, where each entry is looked up,
 * updated or removed by Guid, carries an alias and a Core.DomainConfiguration, and is saved
 * through a separate call.
 */
using System;
using System.Collections.Generic;

namespace Lormevex.Management.Manager.Common
{
    public interface IDomainListOptions : IUserOptions
    {
        IEnumerable<RegisteredDomainInfo> RegisteredDomains { get; }

        RegisteredDomainInfo GetDomain(Guid domainId);

        RegisteredDomainInfo RegisterDomain(String domainAlias, Core.DomainConfiguration domainConfig);

        void UpdateDomain(Guid domainId, String domainAlias, Core.DomainConfiguration domainConfig);

        void UnregisterDomain(Guid domainId);

        void SaveRegisteredDomains();
    }
}
