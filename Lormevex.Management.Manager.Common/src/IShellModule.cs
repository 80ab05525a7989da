/*
 * Declares the name, display name and version strings a shell module exposes.
 */
using System;

namespace Lormevex.Management.Manager.Common
{
    public interface IShellModule
    {
        string ModuleName { get; }
        string DisplayName { get; }
        string Version { get; }
    }
}
