using System;

namespace Lormevex.Core
{
    /// <summary>
    /// Serves as the base class for installer scripts, implemented by co-relative product.
    /// </summary>
    public abstract class Installer
    {
        /// <summary>
        /// Gets the dataware's product, by name.
        /// </summary>
        /// <value>The product, i.e. "SQLSERVER".</value>
        public abstract string ProductName { get; }

        /// <summary>
        /// Gets the supported schema version of the component.
        /// </summary>
        public abstract int SchemaVersion { get; }

        /// <summary>
        /// Gets the supported language version of the component.
        /// </summary>
        public abstract int LogicVersion { get; }

        /// <summary>
        /// Installs the datawarehouse domain's schema.
        /// </summary>
        /// <returns></returns>
        public abstract Installer InstallSchema();

        /// <summary>
        /// Installs the datawarehouse domain's logic.
        /// </summary>
        /// <returns></returns>
        public abstract Installer InstallLogic();

        /// <summary>
        /// Creates the application user and its desired database.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="userPassword">The user password.</param>
        /// <param name="dbName">Name of the application database.</param>
        /// <returns></returns>
        public abstract Installer CreateAppUser(string userName, string userPassword, string dbName);

        /// <summary>
        /// Gets the application user installation script.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="userPassword">The user password.</param>
        /// <param name="dbName">Name of the application database.</param>
        /// <returns></returns>
        public abstract string GetAppUserInstallationScript(string userName, string userPassword, string dbName);

        /// <summary>
        /// Uninstalls all system objects.
        /// </summary>
        /// <returns></returns>
        public abstract Installer Uninstall();

        /// <summary>
        /// Initializes a new instance of the <see cref="Installer"/> class.
        /// </summary>
        protected Installer() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Installer"/> class.
        /// </summary>
        /// <param name="dbConnectionString">The database connection string.</param>
        /// <param name="dbProviderName">Name of the database provider.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="dbConnectionString"/> is <see langword="null"/> or
        /// <paramref name="dbProviderName"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="dbConnectionString"/> is <see cref="String.Empty"/> or
        /// <paramref name="dbProviderName"/> is <see cref="String.Empty"/>.
        /// </exception>
        protected Installer(string dbConnectionString, string dbProviderName)
        {
            // Null checks come before the emptiness checks so that each failure has its own
            // exception type.
            if (dbConnectionString == null)
            {
                throw new ArgumentNullException("dbConnectionString");
            }

            if (dbProviderName == null)
            {
                throw new ArgumentNullException("dbProviderName");
            }

            if (dbConnectionString.Trim().Length == 0)
            {
                throw new ArgumentException("The connection string cannot be empty.");
            }

            if (dbProviderName.Trim().Length == 0)
            {
                throw new ArgumentException("The database provider name cannot be empty.");
            }

            // The values are stored trimmed, so "  conn " and "conn" behave the same.
            DbConnectionString = dbConnectionString.Trim();
            DbProviderName = dbProviderName.Trim();
        }

        private string _dbConnectionString = String.Empty;
        /// <summary>
        /// Gets the database connection string.
        /// </summary>
        /// <value>The database connection string.</value>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="value"/> is <see cref="String.Empty"/>.</exception>
        public string DbConnectionString
        {
            get { return _dbConnectionString; }
            
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (value.Trim().Length == 0)
                {
                    throw new ArgumentException("The database connection string cannot be empty.");
                }

                // The trimmed value is stored, so later reads never have surrounding whitespace.
                _dbConnectionString = value.Trim();
            }
        }

        private string _dbProviderName = String.Empty;
        /// <summary>
        /// Gets the name of the database provider (ADO.NET).
        /// </summary>
        /// <value>The name of the database provider.</value>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="value"/> is <see cref="String.Empty"/>.</exception>
        public string DbProviderName
        {
            get { return _dbProviderName; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (value.Trim().Length == 0)
                {
                    throw new ArgumentException("The database provider name cannot be empty.");
                }

                // The trimmed value is stored, so later reads never have surrounding whitespace.
                _dbProviderName = value.Trim();
            }
        }

        /// <summary>
        /// Installs all system objects.
        /// </summary>
        /// <returns></returns>
        public Installer Install()
        {
            // Uninstalling first lets Install run on a database that already has the objects,
            // rebuilding them from scratch; any data they held is lost.
            Uninstall();
            // The schema must be in place before the logic script, which builds on it.
            InstallSchema();

            return InstallLogic();
        }
    }
}
