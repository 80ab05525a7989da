/*
 * Declares string options that are read and written by option name.
 */
using System;

namespace Lormevex.Management.Manager.Common
{
    public interface IUserOptions
    {
        String GetOption(String optionName);

        void SetOption(String optionName, String optionValue);
    }
}
