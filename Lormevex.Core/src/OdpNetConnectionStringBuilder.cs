/*
 * Converts ODP.NET connection settings into one connection string and back. Build always writes a
 * TCP descriptor with host, port and service name, followed by the user and password. It then
 * appends each optional setting only when its value differs from the matching Default constant, so
 * an all-default builder produces no optional keys. Parse reads the descriptor parts with regular
 * expressions and the keyed options through the inherited parameter helpers. For any keyed option
 * that is absent, Parse keeps the property's current value.
 */
using System;

namespace Lormevex.Core
{
    /// <summary>
    /// A connection string builder for ODP.NET.
    /// </summary>
    public sealed class OdpNetConnectionStringBuilder : ConnectionStringBuilder
    {
        public bool Pooling
        {
            get { return _pooling; }
            set { _pooling = value; }
        }

        public int MinPoolSize
        {
            get { return _minPoolSize; }
            set { _minPoolSize = value; }
        }

        public int MaxPoolSize
        {
            get { return _maxPoolSize; }
            set { _maxPoolSize = value; }
        }

        public int ConnectionLifetime
        {
            get { return _connectionLifetime; }
            set { _connectionLifetime = value; }
        }

        public int ConnectionTimeout
        {
            get { return _connectionTimeout; }
            set { _connectionTimeout = value; }
        }

        public int DecrementPoolSize
        {
            get { return _decrementPoolSize; }
            set { _decrementPoolSize = value; }
        }

        public int IncrementPoolSize
        {
            get { return _incrementPoolSize; }
            set { _incrementPoolSize = value; }
        }

        public int StatementCacheSize
        {
            get { return _statementCacheSize; }
            set { _statementCacheSize = value; }
        }

        /// <summary>
        /// Parse reads this, and Build writes it only when it is true.
        /// </summary>
        public bool ValidateConnection
        {
            get { return _validateConnection; }
            set { _validateConnection = value; }
        }

        public bool StatementCachePurge
        {
            get { return _statementCachePurge; }
            set { _statementCachePurge = value; }
        }

        public bool PersistSecurityInfo
        {
            get { return _persistSecurityInfo; }
            set { _persistSecurityInfo = value; }
        }

        public bool MetadataPooling
        {
            get { return _metadataPooling; }
            set { _metadataPooling = value; }
        }

        public bool LoadBalancing
        {
            get { return _loadBalancing; }
            set { _loadBalancing = value; }
        }

        public bool HaEvents
        {
            get { return _haEvents; }
            set { _haEvents = value; }
        }

        public bool Enlist
        {
            get { return _enlist; }
            set { _enlist = value; }
        }

        public string DbaPrivilege
        {
            get { return _dbaPrivilege; }
            set { _dbaPrivilege = value; }
        }

        public override string DbProviderTypeName
        {
            // The factory is named by its full type name; this class returns the string as is and
            // never loads or resolves the type.
            get { return "Oracle.DataAccess.Client.OracleClientFactory"; }
        }

        // Default values are taken from documentation http://docs.oracle.com/cd/E16655_01/win.121/e17732/featConnecting.htm#ODPNT110
        public const bool DefaultPooling = true;
        /// <summary>
        /// Build compares each property against these constants to decide whether to write its key,
        /// so changing a constant changes which values are left out of the output string.
        /// </summary>
        public const int DefaultMinPoolSize = 1;
        public const int DefaultMaxPoolSize = 100;
        public const int DefaultConnectionLifetime = 0;
        public const int DefaultConnectionTimeout = 15;
        public const int DefaultDecrementPoolSize = 1;
        public const int DefaultIncrementPoolSize = 5;
        public const int DefaultStatementCacheSize = 10;
        public const bool DefaultValidateConnection = false;
        public const bool DefaultStatementCachePurge = false;
        public const bool DefaultPersistSecurityInfo = false;
        public const bool DefaultMetadataPooling = true;
        public const bool DefaultLoadBalancing = false;
        public const bool DefaultHaEvents = false;
        public const bool DefaultEnlist = true;

        /// <summary>
        /// Fields with no initializer take their type default (0 or false), which equals the
        /// matching Default constant, so a fresh builder holds every default and its Build output
        /// carries no optional keys.
        /// </summary>
        private bool _pooling = DefaultPooling;
        private int _minPoolSize = DefaultMinPoolSize;
        private int _maxPoolSize = DefaultMaxPoolSize;
        private int _connectionLifetime;
        private int _connectionTimeout = DefaultConnectionTimeout;
        private int _decrementPoolSize = DefaultDecrementPoolSize;
        private bool _enlist = DefaultEnlist;
        private bool _haEvents;
        private int _incrementPoolSize = DefaultIncrementPoolSize;
        private bool _loadBalancing;
        private bool _metadataPooling = DefaultMetadataPooling;
        private bool _persistSecurityInfo;
        private int _statementCacheSize = DefaultStatementCacheSize;
        private bool _statementCachePurge;
        private bool _validateConnection;
        /// <summary>
        /// When this is empty, Build writes no DBA Privilege key.
        /// </summary>
        private string _dbaPrivilege = string.Empty;

        /// <summary>
        /// Builds connection string from all properties.
        /// </summary>
        /// <returns>A connection string.</returns>
        public override string Build()
        {
            //Default oracle port
            if (PortNumber == 0)
            {
                // This assigns to the property itself, so after Build a builder whose port was 0
                // reports 1521. A Parse of a string with no PORT stores 0, which ends up here on
                // the next Build.
                PortNumber = 1521;
            }
            // Host and service name are inserted verbatim; the user and password are quoted where
            // they hold ';' or another special character.
            var repository = string.Format(
                "Data Source=(DESCRIPTION = (ADDRESS = (PROTOCOL = TCP)(HOST = {0})(PORT = {1}))(CONNECT_DATA = (SERVER = DEDICATED) (SERVICE_NAME = {2})));{3};{4};",
                Host, PortNumber, DbName, FormatKeyValuePair("User Id", UserName, false), FormatKeyValuePair("Password", UserPassword, false));

            // Each block below appends 'Key=value;' to the end of the string in a fixed order. For
            // example, ConnectionTimeout 30 together with Pooling false adds 'Connection
            // Timeout=30;' and later 'Pooling=False;', because concatenating a bool uses
            // bool.ToString.
            if (ConnectionLifetime != 0)
            {
                repository = repository + "Connection Lifetime=" + ConnectionLifetime + ";";
            }

            if (ConnectionTimeout != DefaultConnectionTimeout)
            {
                repository = repository + "Connection Timeout=" + ConnectionTimeout + ";";
            }

            if (DecrementPoolSize != DefaultDecrementPoolSize)
            {
                repository = repository + "Decr Pool Size=" + DecrementPoolSize + ";";
            }

            // Enlist defaults to true, so Build writes it only in the false case, as
            // 'Enlist=False;'.
            if (!Enlist)
            {
                repository = repository + "Enlist=" + Enlist + ";";
            }

            if (HaEvents)
            {
                repository = repository + "HA Events=" + HaEvents + ";";
            }

            if (LoadBalancing)
            {
                repository = repository + "Load Balancing=" + LoadBalancing + ";";
            }

            // The pool size checks are independent, so MinPoolSize and MaxPoolSize are written
            // separately and never checked against each other.
            if (IncrementPoolSize != DefaultIncrementPoolSize)
            {
                repository = repository + "Incr Pool Size=" + IncrementPoolSize + ";";
            }

            if (MaxPoolSize != DefaultMaxPoolSize)
            {
                repository = repository + "Max Pool Size=" + MaxPoolSize + ";";
            }

            if (!MetadataPooling)
            {
                repository = repository + "Metadata Pooling=" + MetadataPooling + ";";
            }

            if (MinPoolSize != DefaultMinPoolSize)
            {
                repository = repository + "Min Pool Size=" + MinPoolSize + ";";
            }

            if (PersistSecurityInfo)
            {
                repository = repository + "Persist Security Info=" + PersistSecurityInfo + ";";
            }

            if (!Pooling)
            {
                repository = repository + "Pooling=" + Pooling + ";";
            }

            if (ValidateConnection)
            {
                repository = repository + "Validate Connection=" + ValidateConnection + ";";
            }

            if (StatementCachePurge)
            {
                repository = repository + "Statement Cache Purge=" + StatementCachePurge + ";";
            }

            if (StatementCacheSize != DefaultStatementCacheSize)
            {
                repository = repository + "Statement Cache Size=" + StatementCacheSize + ";";
            }

            // A null DbaPrivilege and an empty one both mean no key; any other value is appended
            // exactly as stored.
            if (!String.IsNullOrEmpty(DbaPrivilege))
            {
                repository = repository + "DBA Privilege=" + DbaPrivilege + ";";
            }
            return repository;
        }

        /// <summary>
        /// Parse connection string.
        /// </summary>
        /// <param name="connectionString">A connection string.</param>
        public override void Parse(string connectionString)
        {
            // A null or whitespace-only string is rejected before any property is assigned, so a
            // failed check leaves the builder unchanged.
            if (connectionString == null)
            {
                throw new System.ArgumentNullException("connectionString");
            }
            if (connectionString.Trim().Length == 0)
            {
                throw new System.ArgumentException("Connection string cannot be empty.");
            }

            // Host, port and service name are overwritten every time. When a pattern is missing
            // they become an empty string, 0 and an empty string. The keyed parameters below
            // instead fall back to their current value through ??.
            Host = ParseHost(connectionString);
            PortNumber = ParsePortNumber(connectionString);
            DbName = ParseDbName(connectionString);
            UserName = ParseStringParameter(connectionString, "User id") ?? UserName;
            UserPassword = ParseStringParameter(connectionString, "Password") ?? UserPassword;
            // Optional parameters
            ConnectionLifetime = (ParseIntegerParameter(connectionString, "Connection Lifetime") ?? ConnectionLifetime);
            // Each option keeps its present value when the lookup yields null. Parsing a string
            // without a key therefore keeps the value set earlier on the same builder; it does not
            // reset it to the default.
            ConnectionTimeout = (ParseIntegerParameter(connectionString, "Connection Timeout") ?? ConnectionTimeout);
            DecrementPoolSize = (ParseIntegerParameter(connectionString, "Decr Pool Size") ?? DecrementPoolSize);
            Enlist = (ParseBoolParameter(connectionString, "Enlist") ?? Enlist);
            HaEvents = (ParseBoolParameter(connectionString, "HA Events") ?? HaEvents);
            LoadBalancing = (ParseBoolParameter(connectionString, "Load Balancing") ?? LoadBalancing);
            IncrementPoolSize = (ParseIntegerParameter(connectionString, "Incr Pool Size") ?? IncrementPoolSize);
            MaxPoolSize = (ParseIntegerParameter(connectionString, "Max Pool Size") ?? MaxPoolSize);
            MetadataPooling = (ParseBoolParameter(connectionString, "Metadata Pooling") ?? MetadataPooling);
            MinPoolSize = (ParseIntegerParameter(connectionString, "Min Pool Size") ?? MinPoolSize);
            PersistSecurityInfo = (ParseBoolParameter(connectionString, "Persist Security Info") ?? PersistSecurityInfo);
            Pooling = (ParseBoolParameter(connectionString, "Pooling") ?? Pooling);
            StatementCachePurge = (ParseBoolParameter(connectionString, "Statement Cache Purge") ?? StatementCachePurge);
            StatementCacheSize = (ParseIntegerParameter(connectionString, "Statement Cache Size") ?? StatementCacheSize);
            ValidateConnection = (ParseBoolParameter(connectionString, "Validate Connection") ?? ValidateConnection);
            // The DBA privilege is read as a string, and the current value is kept when the lookup
            // yields null.
            DbaPrivilege = ParseStringParameter(connectionString, "DBA Privilege") ?? DbaPrivilege;
        }

        private static string ParseHost(string connectionString)
        {
            // Only the first HOST occurrence is used. For example, 'HOST = srv-01)' matches. The
            // character class has no '=', so Split('=') yields exactly two parts; parts[1] is '
            // srv-01)' and the trim leaves 'srv-01'.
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
            // Only digits may follow the equals sign, so 'PORT = 1521 )' gives 1521. A digit run
            // too long for an int makes int.Parse throw OverflowException.
            var match = System.Text.RegularExpressions.Regex.Match(connectionString, @"PORT\s*=\s*\d+\s*\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (match.Success)
            {
                var parts = match.Value.Split('=');
                return int.Parse(parts[1].Trim(')', ' ', '\t'));
            }
            // A missing port gives 0 here, and Build later replaces it with 1521.
            return 0;
        }

        private static string ParseDbName(string connectionString)
        {
            // Word characters, dots and hyphens are allowed in the service name.
            var match = System.Text.RegularExpressions.Regex.Match(connectionString, @"SERVICE_NAME\s*=\s*[\w.-]+\s*\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (match.Success)
            {
                // The matched value cannot contain '=', so the split has two parts. 'SERVICE_NAME
                // = sales.db)' yields 'sales.db'.
                var parts = match.Value.Split('=');
                return parts[1].Trim(')', ' ', '\t');
            }
            return string.Empty;
        }

        /// <summary>
        /// Create new an instance of the <see cref="OdpNetConnectionStringBuilder"/> connection string builder.
        /// </summary>
        /// <returns>The new instance of the <see cref="OdpNetConnectionStringBuilder"/> connection string builder.</returns>
        public override ConnectionStringBuilder CreateNew()
        {
            // The new instance starts from the field defaults; it does not copy any setting from
            // this builder.
            return new OdpNetConnectionStringBuilder();
        }
    }
}
