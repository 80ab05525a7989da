/*
 * Implements the database explorer settings on top of the shared user options store resolved from
 * IoC.Default. Each setting is kept as a string under a dotted key.
 */
using System.Globalization;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    internal class DatabaseExplorerOptions : IDatabaseExplorerOptions
    {
        #region IUserOptions implementation

        public string GetOption(string optionName)
        {
            return IoC.Default.Get<IUserOptions>().GetOption(optionName);
        }

        public void SetOption(string optionName, string optionValue)
        {
            IoC.Default.Get<IUserOptions>().SetOption(optionName, optionValue);
        }

        #endregion

        #region IDatabaseExplorerOptions implementation

        public bool DisplayNodeDescription
        {
            // A missing option reads as true. A stored value goes through bool.Parse, which
            // accepts True or False in any letter case and throws FormatException on anything
            // else.
            get { return bool.Parse(GetOption("Shell.DatabaseExplorer.DisplayNodeDescription") ?? "True"); }
            // Invariant formatting writes exactly True or False, the form the getter parses back.
            set { SetOption("Shell.DatabaseExplorer.DisplayNodeDescription", value.ToString(CultureInfo.InvariantCulture)); }
        }

        #endregion
    }
}
