using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;

namespace Lormevex.Core
{
    /// <summary>
    /// Provides means to install the logic tier of the ORACLE database engine as a supported backend for persistent classes.
    /// </summary>
    public sealed class OracleInstaller : Installer
    {
        /// <summary>
        /// The name of the default tablespace for the application database schema owner.
        /// </summary>
        public const string DefaultTablespaceName = "USERS";

        /// <summary>
        /// Initializes a new instance of the OracleInstaller class.
        /// </summary>
        public OracleInstaller()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OracleInstaller class based on the specified connection settings.
        /// </summary>
        /// <param name="dbConnectionString">The db connection string to use in order to connect to the target db.</param>
        /// <param name="dbProviderName">The db provider name the target db is associated with.</param>
        public OracleInstaller(string dbConnectionString, string dbProviderName) : base(dbConnectionString, dbProviderName)
        {
        }

        /// <summary>
        /// Gets the name of the product.
        /// </summary>
        public override string ProductName
        {
            get { return "ORACLE"; }
        }

        /// <summary>
        /// Gets the major version of the database schema.
        /// </summary>
        public override int SchemaVersion
        {
            get { return 3; }
        }

        /// <summary>
        /// Gets the major version of the database logic tier.
        /// </summary>
        public override int LogicVersion
        {
            get { return 2; }
        }

        /// <summary>
        /// Installs the database schema-part of the product.
        /// </summary>
        /// <returns>Returns the installer object.</returns>
        public override Installer InstallSchema()
        {
            ExecuteScript(Properties.Resources.Installation_schema_oracle);
            return this;
        }

        /// <summary>
        /// Installs the logic tier of the product.
        /// </summary>
        /// <returns>Returns the installer object.</returns>
        public override Installer InstallLogic()
        {
            ExecuteScript(Properties.Resources.Installation_logic_oracle);
            // Recompiles after the logic script so that objects left invalid by the script's
            // creation order are compiled again.
            RecompileStoredProcedures();
            return this;
        }

        private void RecompileStoredProcedures()
        {
            var builder = ConnectionStringBuilders.GetBuilder(DbProviderName);
            if (builder == null)
                throw new ArgumentException("Cannot find a connection builder for the specified db provider.");

            // The schema to recompile is the user the installer connects as, taken from the
            // connection string.
            builder.Parse(DbConnectionString);

            // Single quotes are doubled so the name stays inside the SQL string literal; it is
            // upper-cased to match how Oracle stores unquoted names.
            ExecuteScript(string.Format("{{call DBMS_UTILITY.compile_schema('{0}')}}", builder.UserName.ToUpper().Replace("'", "''")));
        }

        /// <summary>
        /// Installs the meta-owner database user.
        /// </summary>
        /// <param name="userName">The meta owner user name.</param>
        /// <param name="userPassword">The meta owner user password.</param>
        public Installer CreateAppUser(string userName, string userPassword)
        {
            return CreateAppUser(userName, userPassword, null);
        }

        /// <summary>
        /// Installs the meta-owner database user.
        /// </summary>
        /// <param name="userName">The meta owner user name.</param>
        /// <param name="userPassword">The meta owner user password.</param>
        /// <param name="dbName">
        /// You are going to use a dbms that handles multibe databases per connection (for example SQL Server instead of ORACLE).
        /// Use this parameter to indicate the name of the database where the application user is going to be created.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        ///   <para>You need to specify the name of the application user for the logic tier to be installed on the current host.</para>
        ///   <para>You need to specify the password of the application user for the logic tier to be installed on the current host.</para>
        /// </exception>
        /// <exception cref="System.ArgumentException">
        ///   <para>The application user name cannot be null or empty.</para>
        ///   <para>The application user password cannot be null or empty.</para>
        /// </exception>
        public override Installer CreateAppUser(string userName, string userPassword, string dbName)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userPassword == null)
                throw new ArgumentNullException("userPassword");

            if (userName.Trim().Length == 0)
                throw new ArgumentException("The application user name cannot be empty.");
            if (userPassword.Trim().Length == 0)
                throw new ArgumentException("The application user password cannot be empty.");

            userName = userName.Trim();
            // Validated after trimming, so the name substituted into the script passes the
            // identifier rules.
            DbRule.TestIdentifier(userName);

            ExecuteScript(GetAppUserInstallationScript(userName, userPassword, dbName));

            return this;
        }
        
        /// <summary>
        /// Returns the SQL script for the creation of the meta-owner database user.
        /// </summary>
        /// <param name="userName">The meta owner user name.</param>
        /// <param name="userPassword">The meta owner user password.</param>
        /// <param name="dbName">
        /// You are going to use a dbms that handles multiple databases per connection (for example SQL Server instead of ORACLE).
        /// Use this parameter to indicate the name of the database where the application user is going to be created.
        /// </param>
        /// <exception cref="System.ArgumentNullException">You need to specify the application user name and password.</exception>
        public override string GetAppUserInstallationScript(string userName, string userPassword, string dbName)
        {
            if (userName == null)
                throw new ArgumentNullException("userName");
            if (userPassword == null)
                throw new ArgumentNullException("userPassword");

            userName = userName.Trim();

            var installationScript = Properties.Resources.Installation_meta_owner_oracle;
            // '$' is doubled because Regex.Replace treats it as a substitution marker in the
            // replacement text; "a$1" would otherwise put in the text of capture group 1.
            if (!string.IsNullOrEmpty(userName))
                installationScript = Regex.Replace(installationScript, "@@user_name@@", userName.Replace("$", "$$"));
            // The password is substituted as given, untrimmed; an empty value leaves the
            // placeholder in the script.
            if (!string.IsNullOrEmpty(userPassword))
                installationScript = Regex.Replace(installationScript, "@@user_password@@", userPassword.Replace("$", "$$"));
            installationScript = Regex.Replace(installationScript, "@@default_tablespace@@", DefaultTablespaceName);
            return installationScript;
        }

        /// <summary>
        /// Uninstalls the product from the current host.
        /// </summary>
        /// <returns>Return the installation object.</returns>
        public override Installer Uninstall()
        {
            ExecuteScript(Properties.Resources.Uninstallation_oracle);
            return this;
        }

        private void ExecuteScript(string sqlScript)
        {
            var dbAccess = new DbAccess(DbConnectionString);
            // Statements are separated by "--go", matched in any case and anywhere, even mid-line;
            // the marker text itself is removed.
            var goSplitter = new Regex("--go", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            var commands = goSplitter.Split(sqlScript);
            // Line endings are normalized and empty fragments dropped, so blank text between
            // markers sends no command.
            var commandsToExecute = commands
                .Select(line => line.Replace("\r\n", "\n").Trim())
                .Where(commandStr => commandStr.Length != 0);
            foreach (var commandStr in commandsToExecute)
            {
                var commandToExecuteStr = commandStr;
                // A trailing ';' is removed from plain statements, which the driver rejects, but
                // kept after "end;", which a PL/SQL block needs.
                if (commandToExecuteStr.EndsWith(";") && !commandToExecuteStr.ToLower().EndsWith("end;"))
                    commandToExecuteStr = commandToExecuteStr.Substring(0, commandToExecuteStr.Length - 1);
                // Each statement runs on its own, opening and closing the connection; the first
                // failure stops the script and nothing already run is undone.
                dbAccess.ExecuteNonQuery(cmd => cmd.CommandText = commandToExecuteStr);
            }
        }
    }
}
