using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// The database explorer's options, kept through IUserOptions.
    /// </summary>
    internal interface IDatabaseExplorerOptions : IUserOptions
    {
        bool DisplayNodeDescription { get; set; }
    }
}
