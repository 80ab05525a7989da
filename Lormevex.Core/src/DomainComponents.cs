/*
 * Bit flags selecting parts of a domain; composite members OR single bits, so All covers every bit
 * from Schema through DomainOptions, 0x1FF.
 */
using System;

namespace Lormevex.Core
{
    [Flags]
    public enum DomainComponents
    {
        None = 0,
        Schema = 0x1,
        Units = 0x2,
        Roles = 0x4,
        Users = 0x8,
        TablePermissions = 0x10,
        SystemColumns = 0x20,
        Rows = 0x40,
        DeletedRows = 0x80,
        DomainOptions = 0x100,
        Security = Units | Roles | Users | TablePermissions,
        Data = SystemColumns | Rows | DeletedRows,
        Metadata = Schema | Security,
        All = Metadata | Data | DomainOptions
    }
}
