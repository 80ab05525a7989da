/*
 * Keeps one shared list of installers and finds one by product name. GetInstaller trims and
 * upper-cases the name, then compares it exactly with each installer's ProductName;
 * SingleOrDefault gives null when none matches and throws when more than one does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lormevex.Core
{
    public sealed class Installers
    {
        public static readonly ICollection<Installer> Instances = new List<Installer> {
            new SqlServerInstaller(),
            new OracleInstaller()
        };

        public static Installer GetInstaller(string productName)
        {
            if (null == productName)
            {
                throw new ArgumentNullException("productName");
            }
            if (0 == productName.Trim().Length)
            {
                throw new ArgumentException("The product name cannot be empty.");
            }

            productName = productName.Trim().ToUpper();

            return Instances.SingleOrDefault(i => i.ProductName == productName);
        }
    }
}
