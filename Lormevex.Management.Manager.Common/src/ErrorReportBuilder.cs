/*
 * Builds an XML error report from an exception and returns it as text. The core part comes from
 * the exception and the error type. Database metadata is added only when a domain is given and can
 * be read. Versions of the wrapper assembly, the shell and each shell module are then added, read
 * through the IoC container, followed by OS and runtime versions.
 */
namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Data.Common;
    using System.Linq;
    using System.Globalization;
    using System.Reflection;
    using System.Xml.Linq;
    using Lormevex.Core;
    using Ninject;

    /// <summary>
    /// Represents an object for building error reports.
    /// </summary>
    public class ErrorReportBuilder
    {
        #region Public methods

        /// <summary>
        /// Builds an error report as a string.
        /// </summary>
        /// <param name="e">An error <see cref="Exception"/>.</param>
        /// <param name="domain">An error <see cref="Domain"/>.</param>
        /// <param name="errorType">An <see cref="ErrorTypes"/>.</param>
        /// <returns>A string object containing an error report.</returns>
        public static string Build(Exception e, Domain domain, ErrorTypes errorType)
        {
            // The exception is required because its type, message and stack trace fill the core
            // elements; a null domain only drops the database metadata.
            if (e == null)
                throw new ArgumentNullException("e");

            // builds an error type string
            var eType = string.Empty;
            // Three types map to fixed strings, and any other value falls to default and is
            // written by its enum name, so ErrorTypes.DeleteItems becomes "DeleteItems".
            switch (errorType)
            {
                case ErrorTypes.Critical:
                    eType = "Critical";
                    break;
                case ErrorTypes.DbAccess:
                    eType = "DbAccess";
                    break;
                case ErrorTypes.FileAccess:
                    eType = "FileAccess";
                    break;
                default:
                    eType = errorType.ToString();
                    break;
            }

            // The creation time is local time, but it is formatted with the invariant culture so
            // the report text does not depend on the user's regional settings.
            var errorReport = new XDocument(
                new XDeclaration("1.0", "utf-8", null),
                new XElement("errorReport",
                    new XAttribute("v", "1"),
                    new XAttribute("createdOn", DateTime.Now.ToString(CultureInfo.InvariantCulture)),
                    new XElement("errorType", eType),
                    new XElement("exception", e.GetType().FullName),
                    new XElement("errorMessage", e.Message),
                    new XElement("stackTrace", e.StackTrace)));

            // adds some necessary data
            var xRootElement = errorReport.Root;
            if (xRootElement != null)
            {
                if (domain != null)
                {
                    // Reading Dbms properties may query the database, and a failure stops the rest
                    // of this block. Elements already added stay, so if ProductVersion throws,
                    // metadataVersion and dbmsProductName remain.
                    try
                    {
                        // Major and minor versions are joined with a dot, so 3 and 1 give "3.1".
                        xRootElement.Add(
                            new XElement("metadataVersion",
                                string.Format("{0}.{1}", domain.Dbms.MetadataMajorVersion, domain.Dbms.MetadataMinorVersion)));
                        xRootElement.Add(new XElement("dbmsProductName", domain.Dbms.ProductName));
                        xRootElement.Add(new XElement("dbmsProductVersion", domain.Dbms.ProductVersion));
                    }
                    catch (ArgumentException)
                    {
                        //// don't want to add db metadata if reading it fails
                    }
                    catch (DbException)
                    {
                        //// don't want to add db metadata if reading it fails
                    }
                }

                // wrapper assembly version
                var wrapperAssembly = Assembly.GetAssembly(typeof(Domain));
                // The wrapper version is the version of the assembly that declares Domain.
                if (wrapperAssembly != null)
                    xRootElement.Add(new XElement("wrapperVersion", wrapperAssembly.GetName().Version.ToString()));
                
                // shell version
                xRootElement.Add(new XElement("shellVersion", IoC.Default.Get<IShell>().Version));

                // shell components
                var xShellComponents = new XElement("shellComponents");
                xRootElement.Add(xShellComponents);
                var shellModuleList = IoC.Default.GetAll<IShellModule>();
                // Modules are sorted by name, so the component list keeps the same order whatever
                // order the container returns them in.
                foreach (var component in shellModuleList.OrderBy(c => c.ModuleName))
                    xShellComponents.Add(new XElement("component",
                                                      new XAttribute("name", component.ModuleName),
                                                      new XAttribute("version", component.Version)));

                xRootElement.Add(new XElement("osVersion", Environment.OSVersion));
                xRootElement.Add(new XElement("runtimeVersion", Environment.Version));
            }

            // XDocument.ToString returns indented XML, and this text is what the error window
            // copies to the clipboard or sends as the report body.
            return errorReport.ToString();
        }

        #endregion
    }
}
