/*
 * Builds and parses connection strings for the System.Data.OracleClient provider. It uses the same
 * TCP descriptor layout and the same parsing patterns as the ODP.NET builder, but with fewer
 * options. Build writes the host, port, service name, user and password, then appends each option
 * only when it differs from its starting value. Parse overwrites the descriptor parts
 * unconditionally and keeps each option's present value when its key yields nothing.
 */
namespace Lormevex.Core
{
    /// <summary>
    /// A connection string builder for Oracle Client.
    /// </summary>
    public sealed class OracleClientConnectionStringBuilder : ConnectionStringBuilder
    {
        public bool PersistSecurityInfo
        {
            get { return _persistSecurityInfo; }
            set { _persistSecurityInfo = value; }
        }

        public bool Unicode
        {
            get { return _unicode; }
            set { _unicode = value; }
        }

        public int ConnectionLifetime
        {
            get { return _connectionLifetime; }
            set { _connectionLifetime = value; }
        }

        public bool Enlist
        {
            get { return _enlist; }
            set { _enlist = value; }
        }

        public int MaxPoolSize
        {
            get { return _maxPoolSize; }
            set { _maxPoolSize = value; }
        }

        public int MinPoolSize
        {
            get { return _minPoolSize; }
            set { _minPoolSize = value; }
        }

        public bool Pooling
        {
            get { return _pooling; }
            set { _pooling = value; }
        }

        public override string DbProviderTypeName
        {
            // This is a full type name returned as a plain string; the class does not resolve it.
            get { return "System.Data.OracleClient.OracleClientFactory"; }
        }

        /// <summary>
        /// A fresh builder starts at all of these values, and Build writes a key only when a value
        /// differs from its starting value, so a fresh builder's string has no optional keys.
        /// </summary>
        public const bool DefaultPersistSecurityInfo = false;
        public const bool DefaultUnicode = false;
        public const int DefaultConnectionLifetime = 0;
        public const bool DefaultEnlist = true;
        public const int DefaultMaxPoolSize = 100;
        public const int DefaultMinPoolSize = 0;
        public const bool DefaultPooling = true;

        private int _connectionLifetime;
        private bool _enlist = true;
        private int _maxPoolSize = DefaultMaxPoolSize;
        private int _minPoolSize;
        private bool _pooling = true;
        private bool _persistSecurityInfo;
        private bool _unicode;

        /// <summary>
        /// Builds connection string from all properties.
        /// </summary>
        /// <returns>A connection string.</returns>
        public override string Build()
        {
            //Default oracle port
            if (PortNumber == 0)
            {
                // This assigns to the property, so PortNumber stays 1521 after Build. A string
                // parsed without PORT gives 0 and reaches this branch.
                PortNumber = 1521;
            }

            // Host and service name are inserted verbatim; the user and password are quoted where
            // they hold ';' or another special character.
            var repository = string.Format(
                "Data Source=(DESCRIPTION = (ADDRESS = (PROTOCOL = TCP)(HOST = {0})(PORT = {1}))(CONNECT_DATA = (SERVER = DEDICATED) (SERVICE_NAME = {2})));{3};{4};",
                Host, PortNumber, DbName, FormatKeyValuePair("User Id", UserName, false), FormatKeyValuePair("Password", UserPassword, false));

            // Options are appended as 'Key=value;' in a fixed order, with bools written through
            // bool.ToString. For example, Unicode true adds 'Unicode=True;'.
            if (PersistSecurityInfo)
            {
                repository = repository + "Persist Security Info=" + PersistSecurityInfo + ";";
            }

            if (Unicode)
            {
                repository = repository + "Unicode=" + Unicode + ";";
            }

            if (ConnectionLifetime != 0)
            {
                repository = repository + "Connection Lifetime=" + ConnectionLifetime + ";";
            }

            if (!Enlist)
            {
                repository = repository + "Enlist=" + Enlist + ";";
            }

            if (MaxPoolSize != DefaultMaxPoolSize)
            {
                repository = repository + "Max Pool Size=" + MaxPoolSize + ";";
            }

            // Here the minimum pool size starts at 0 (1 in the ODP.NET builder), so any nonzero
            // value is written.
            if (MinPoolSize != 0)
            {
                repository = repository + "Min Pool Size=" + MinPoolSize + ";";
            }

            // Pooling starts at true, so Build writes it only when it is false, as
            // 'Pooling=False;'.
            if (!Pooling)
            {
                repository = repository + "Pooling=" + Pooling + ";";
            }
            return repository;
        }

        /// <summary>
        /// Parse connection string.
        /// </summary>
        /// <param name="connectionString">A connection string.</param>
        public override void Parse(string connectionString)
        {
            // Null and whitespace-only input throw before any property changes.
            if (connectionString == null)
            {
                throw new System.ArgumentNullException("connectionString");
            }
            if (connectionString.Trim().Length == 0)
            {
                throw new System.ArgumentException("Connection string cannot be empty.");
            }

            // Missing host, port or service name patterns reset these to an empty string, 0 and an
            // empty string rather than keeping the earlier values.
            Host = ParseHost(connectionString);
            PortNumber = ParsePortNumber(connectionString);
            DbName = ParseDbName(connectionString);
            UserName = ParseStringParameter(connectionString, "User id") ?? UserName;
            UserPassword = ParseStringParameter(connectionString, "Password") ?? UserPassword;
            // Optional parameters
            PersistSecurityInfo = (ParseBoolParameter(connectionString, "Persist Security Info") ?? PersistSecurityInfo);
            Unicode = (ParseBoolParameter(connectionString, "Unicode") ?? Unicode);
            // For each option, a null from the lookup keeps the current value, so repeated Parse
            // calls only overwrite the keys that are present.
            ConnectionLifetime = (ParseIntegerParameter(connectionString, "Connection Lifetime") ?? ConnectionLifetime);
            Enlist = (ParseBoolParameter(connectionString, "Enlist") ?? Enlist);
            MaxPoolSize = (ParseIntegerParameter(connectionString, "Max Pool Size") ?? MaxPoolSize);
            MinPoolSize = (ParseIntegerParameter(connectionString, "Min Pool Size") ?? MinPoolSize);
            Pooling = (ParseBoolParameter(connectionString, "Pooling") ?? Pooling);
        }

        private static string ParseHost(string connectionString)
        {
            // Takes the first HOST match. The value holds no '=', so parts[1] trimmed of ')',
            // spaces and tabs is the bare host.
            var match = System.Text.RegularExpressions.Regex.Match(connectionString, @"HOST\s*=\s*[\w|.|-]+\s*\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (match.Success)
            {
                var parts = match.Value.Split('=');
                return parts[1].Trim(')', ' ', '\t');
            }
            return string.Empty;
        }

        private static int ParsePortNumber(string connectionString)
        {
            // Digits only. A value too large for an int makes int.Parse throw OverflowException,
            // and no match returns 0.
            var match = System.Text.RegularExpressions.Regex.Match(connectionString, @"PORT\s*=\s*\d+\s*\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (match.Success)
            {
                var parts = match.Value.Split('=');
                return int.Parse(parts[1].Trim(')', ' ', '\t'));
            }
            return 0;
        }

        private static string ParseDbName(string connectionString)
        {
            // Matches service names made of word characters, dots or hyphens; when none is found
            // the result is empty.
            var match = System.Text.RegularExpressions.Regex.Match(connectionString, @"SERVICE_NAME\s*=\s*[\w.-]+\s*\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (match.Success)
            {
                var parts = match.Value.Split('=');
                return parts[1].Trim(')', ' ', '\t');
            }
            return string.Empty;
        }

        /// <summary>
        /// Create new an instance of the <see cref="OracleClientConnectionStringBuilder"/> connection string builder.
        /// </summary>
        /// <returns>The new instance of the <see cref="OracleClientConnectionStringBuilder"/> connection string builder.</returns>
        public override ConnectionStringBuilder CreateNew()
        {
            // The new builder holds only its starting values; it does not copy this one's
            // settings.
            return new OracleClientConnectionStringBuilder();
        }
    }
}
