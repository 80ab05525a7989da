/*
 * Stores query designer font settings as strings in the user options service, resolved from the
 * container on each call, falling back to size 12 and Arial when an option is null.
 */
using System;
using System.Globalization;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.UserModule
{
    internal class QueryDesignerOptions : IQueryDesignerOptions
    {
        #region IUserOptions Members

        public string GetOption(string optionName)
        {
            return IoC.Default.Get<IUserOptions>().GetOption(optionName);
        }

        public void SetOption(string optionName, string optionValue)
        {
            IoC.Default.Get<IUserOptions>().SetOption(optionName, optionValue);
        }

        #endregion

        #region IQueryDesignerOptions Members

        public double FontSize
        {
            // Invariant culture on both sides so "12.5" round-trips regardless of the user's
            // locale.
            get { return double.Parse(GetOption("UserModule.FontSize") ?? "12", CultureInfo.InvariantCulture); }
            set { SetOption("UserModule.FontSize", value.ToString(CultureInfo.InvariantCulture)); }
        }

        public string FontFamily
        {
            get { return GetOption("UserModule.FontFamily") ?? "Arial"; }
            set
            {
                // Rejects null or empty; the getter's Arial fallback only covers a missing option.
                if (String.IsNullOrEmpty(value)) throw new ArgumentException("value");
                SetOption("UserModule.FontFamily", value);
            }
        }

        #endregion
    }
}
