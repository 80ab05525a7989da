/*
 * Holds DomainElement entries for System.Configuration, which identifies each element by its Name
 * via GetElementKey and builds new ones through CreateNewElement; the int indexer returns the
 * element at a position.
 */
using System;
using System.Configuration;

namespace Lormevex.Core.Configuration
{
    public sealed class DomainCollection : ConfigurationElementCollection
    {
        public DomainElement this[int index]
        {
            get
            {
                return (DomainElement)BaseGet(index);
            }
        }

        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((DomainElement)element).Name;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new DomainElement();
        }
    }
}
