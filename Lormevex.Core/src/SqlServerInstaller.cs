using System;
using System.Linq;
using System.Text.RegularExpressions;
using Lormevex.Core.Properties;

namespace Lormevex.Core
{
    /// <summary>
    /// Provides means to install metadata objects for SQL Server data warehouse in any SQL server database.
    /// </summary>
    public sealed class SqlServerInstaller : Installer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerInstaller"/> class.
        /// </summary>
        public SqlServerInstaller() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerInstaller"/> class.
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
        public SqlServerInstaller(string dbConnectionString, string dbProviderName)
            : base(dbConnectionString, dbProviderName) 
        {
        }
       
        /// <summary>
        /// Gets the dataware's product, by name.
        /// </summary>
        /// <value>The product, i.e. "SQLSERVER".</value>
        public override string ProductName
        {
            // Fixed product key used to pick this installer.
            get { return "SQLSERVER"; }
        }

        /// <summary>
        /// Gets the supported schema version of the component.
        /// </summary>
        public override int SchemaVersion
        {
            // Version of the bundled schema script.
            get { return 3; }
        }

        /// <summary>
        /// Gets the supported language version of the component.
        /// </summary>
        public override int LogicVersion
        {
            // Version of the bundled logic script.
            get { return 3; }
        }

        /// <summary>
        /// Installs the datawarehouse domain's schema.
        /// </summary>
        /// <returns></returns>
        public override Installer InstallSchema()
        {
            ExecuteScript(Resources.Installation_schema_sqlserver);

            return this;
        }

        /// <summary>
        /// Installs the datawarehouse domain's logic.
        /// </summary>
        /// <returns></returns>
        public override Installer InstallLogic()
        {
            ExecuteScript(Resources.Installation_logic_sqlserver);

            return this;
        }

        /// <summary>
        /// Creates the application user and its desired database.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="userPassword">The user password.</param>
        /// <param name="dbName">Name of the application database.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> is <see langword="null"/>, <paramref name="userPassword"/> is <see langword="null"/> or <paramref name="dbName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="userName"/> is <see cref="String.Empty"/>, <paramref name="userPassword"/> is <see cref="String.Empty"/> or <paramref name="dbName"/> is <see cref="String.Empty"/>.</exception>
        public override Installer CreateAppUser(string userName, string userPassword, string dbName)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            if (userPassword == null)
            {
                throw new ArgumentNullException("userPassword");
            }

            if (dbName == null)
            {
                throw new ArgumentNullException("dbName");
            }

            // Whitespace-only values are rejected just like empty ones.
            if (userName.Trim().Length == 0)
            {
                throw new ArgumentException("The application user name cannot be empty.");
            }

            if (userPassword.Trim().Length == 0)
            {
                throw new ArgumentException("The application user password cannot be empty.");
            }

            if (dbName.Trim().Length == 0)
            {
                throw new ArgumentException("The application database name cannot be empty.");
            }

            // The password is left untrimmed, since spaces may be part of it.
            userName = userName.Trim();
            dbName = dbName.Trim();

            // Names are checked as identifiers because they are put into the script unquoted.
            DbRule.TestIdentifier(userName);
            DbRule.TestIdentifier(dbName);

            ExecuteScript(GetAppUserInstallationScript(userName, userPassword, dbName));

            return this;
        }

        /// <summary>
        /// Gets the application user installation script.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="userPassword">The user password.</param>
        /// <param name="dbName">Name of the application database.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="userName"/> is <see langword="null"/>, <paramref name="userPassword"/> is <see langword="null"/> or <paramref name="dbName"/> is <see langword="null"/>.</exception>
        public override string GetAppUserInstallationScript(string userName, string userPassword, string dbName)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            if (userPassword == null)
            {
                throw new ArgumentNullException("userPassword");
            }

            if (dbName == null)
            {
                throw new ArgumentNullException("dbName");
            }

            userName = userName.Trim();
            dbName = dbName.Trim();

            var installationScript = Resources.Installation_meta_owner_sqlserver;

            // A placeholder is replaced only when its value is non-empty; otherwise it stays as
            // written in the script.
            if (!String.IsNullOrEmpty(userName))
            {
                installationScript = installationScript.Replace("@@user_name@@", userName);
            }

            if (!String.IsNullOrEmpty(userPassword))
            {
                // Single quotes are doubled so that the password stays inside a T-SQL string
                // literal.
                installationScript = installationScript.Replace("@@user_password@@", userPassword.Replace("'", "''"));
            }

            if (!String.IsNullOrEmpty(dbName))
            {
                installationScript = installationScript.Replace("@@db_name@@", dbName);
            }

            return installationScript;
        }
        
        /// <summary>
        /// Uninstalls all system objects.
        /// </summary>
        /// <returns></returns>
        public override Installer Uninstall()
        {
            ExecuteScript(Resources.Uninstallation_sqlserver);

            return this;
        }

        /// <summary>
        /// Executes a script.
        /// </summary>
        /// <param name="sqlScript">The SQL script.</param>
        private void ExecuteScript(string sqlScript)
        {
            // Each script opens its own access object on the stored connection string.
            var dbAccess = new DbAccess(DbConnectionString);

            // Matches a line holding only "go", in any case and with optional whitespace, which is
            // the batch separator SQL Server tools use; the server itself would reject it.
            var goSeparatorRegex = new Regex(@"^\s*go\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var sqlScriptLines = goSeparatorRegex.Split(sqlScript);

            // execute individual statements
            foreach (var commandStr in sqlScriptLines.Select(line => line.Trim()).Where(commandStr => commandStr.Length != 0))
            {
                // Batches run one by one with no transaction, so a failure leaves earlier batches
                // applied.
                dbAccess.ExecuteNonQuery(cmd => cmd.CommandText = commandStr);
            }
        }
    }
}
