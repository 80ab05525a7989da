/*
 * Holds the settings of one database connection (driver, host, port, database name, user, password
 * and an elevated-privileges flag) and gives subclasses shared helpers to turn them into and out
 * of an ODBC-style "key=value;" string. Each subclass writes Build and Parse on top of the regex
 * helpers here. Each helper finds one key in the string and returns null when the key is absent,
 * and Parse then falls back to the current property value. The string setters reject null, so
 * these properties always hold a non-null value. CreateNew gives a blank instance of the same
 * subclass, and GetInstaller looks up an installer by ProductName.
 */
using System;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Data.OleDb;
using Lormevex.Core;
using System.Windows;

namespace Lormevex.Core
{
    public abstract class ConnectionStringBuilder
    {
        public abstract string DbProviderName { get; }
        public abstract string ProductName { get; }

        private string _driver = string.Empty;
        public string Driver
        {
            get
            {
                return _driver;
            }
            set
            {
                // Null is refused here and in the other string setters, which lets Parse use ?? to
                // keep the old value instead of storing null.
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }
                _driver = value;
            }
        }

        private string _dbName = string.Empty;
        public string DbName
        {
            get
            {
                return _dbName;
            }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }
                _dbName = value;
            }
        }

        /// <summary>
        /// Defaults to the local machine name, so a builder that was never set or parsed points at
        /// this computer.
        /// </summary>
        private string _serverLocation = Environment.MachineName;
        public string Host
        {
            get
            {
                return _serverLocation;
            }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }
                _serverLocation = value;
            }
        }

        /// <summary>
        /// There is no range check, and zero stands for "not set": the Oracle Build replaces it
        /// with 1521 and the SQL Server Build leaves the port out.
        /// </summary>
        private int _portNumber;
        public int PortNumber
        {
            get
            {
                return _portNumber;
            }
            set
            {
                _portNumber = value;
            }
        }

        private string _userName = string.Empty;
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }
                _userName = value;
            }
        }

        private string _userPassword = string.Empty;
        public string UserPassword
        {
            get
            {
                return _userPassword;
            }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }
                _userPassword = value;
            }
        }

        protected ConnectionStringBuilder()
        {
        }

        public abstract string Build();
        public abstract void Parse(string connectionString);

        /// <summary>
        /// Read by the Oracle Build, which then appends " AS SYSDBA" to the password.
        /// </summary>
        public bool HasElevatedPrivileges { get; set; }

        /// <summary>
        /// Returns null when no braced Driver value is present, so "Driver=Oracle;" without braces
        /// gives null.
        /// </summary>
        protected static string ParseDriverName(string connectionString)
        {
            if (null == connectionString)
            {
                throw new ArgumentNullException("connectionString");
            }

            // The value must sit in braces and may hold any character but '}' and '=', so
            // "Driver={Oracle in XE};" yields "Oracle in XE".
            var match = Regex.Match(connectionString, @"Driver\s*=\s*{[^}=]+}\s*;?", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                // Splitting on '=' is enough here because the pattern bars '=' inside the braces,
                // so tokens[1] holds the whole value.
                string[] tokens = match.Value.Split('=');
                string value = tokens[1].Trim(';', ' ', '\t');
                return value.Trim('}', '{');
            }
            
            return null;
        }

        protected static string ParseStringParameter(string connectionString, string parameterName)
        {
            if (null == connectionString)
            {
                throw new ArgumentNullException("connectionString");
            }
            if (null == parameterName)
            {
                throw new ArgumentNullException("parameterName");
            }
            if (0 == parameterName.Trim().Length)
            {
                throw new ArgumentException("Parameter name cannot be empty.");
            }

            // A space in the name matches any whitespace run. The name is not escaped, so regex
            // characters in it act as pattern syntax. The match is not anchored, so "Pwd" could
            // also hit a key ending in "Pwd".
            // A value in braces, as ODBC quotes one holding ';', is read whole.
            var match = Regex.Match(connectionString, string.Format(@"{0}\s*=\s*(\{{(?:[^}}]|\}}\}})*\}}|[^;]+)\s*;?", parameterName.Replace(" ", @"\s+")), RegexOptions.IgnoreCase);
            if (match.Success)
            {
                // Splitting only at the first '=' keeps any '=' inside the value, so "Pwd=a=b;"
                // gives "a=b".
                string[] tokens = match.Value.Split(new[] { '=' }, 2);
                // Trimming drops the ';' the pattern took and any spaces or tabs at either edge,
                // so "Pwd= a ;" gives "a".
                string value = tokens[1].Trim(';', ' ', '\t');
                // "Pwd={a;b}}c}" gives "a;b}c": the braces go and a doubled '}' is made single.
                return value.Length > 1 && value[0] == '{' && value[value.Length - 1] == '}'
                    ? value.Substring(1, value.Length - 2).Replace("}}", "}")
                    : value;
            }
            
            return null;
        }

        /// <summary>
        /// Matches only a run of digits after '=', so "Port = 1521;" gives 1521, while "Port=abc"
        /// or "Port=-1" gives null. A digit run past the int range makes int.Parse throw
        /// OverflowException.
        /// </summary>
        protected static int? ParseIntegerParameter(string connectionString, string parameterName)
        {
            if (null == connectionString)
            {
                throw new ArgumentNullException("connectionString");
            }
            if (null == parameterName)
            {
                throw new ArgumentNullException("parameterName");
            }

            var match = Regex.Match(connectionString, string.Format(@"{0}\s*=\s*\d+\s*;?", parameterName.Replace(" ", @"\s+")), RegexOptions.IgnoreCase);
            if (match.Success)
            {
                string[] tokens = match.Value.Split('=');
                return int.Parse(tokens[1].Trim(';', ' ', '\t'));
            }
            
            return null;
        }

        /// <summary>
        /// Returns true for "true" or "yes" and false for "false" or "no", in any letter case; any
        /// other value or a missing key gives null.
        /// </summary>
        protected static bool? ParseBoolParameter(string connectionString, string parameterName)
        {
            if (null == connectionString)
            {
                throw new ArgumentNullException("connectionString");
            }
            if (null == parameterName)
            {
                throw new ArgumentNullException("parameterName");
            }

            var match = Regex.Match(connectionString, string.Format(@"{0}\s*=\s*(true|false|yes|no)\s*;?", parameterName.Replace(" ", @"\s+")), RegexOptions.IgnoreCase);
            if (match.Success)
            {
                string[] tokens = match.Value.Split('=');
                string value = tokens[1].Trim(';', ' ', '\t');

                return string.Equals("true", value, StringComparison.OrdinalIgnoreCase)
                    || string.Equals("yes", value, StringComparison.OrdinalIgnoreCase);
            }

            return null;
        }

        /// <summary>
        /// Gives "key=value", quoting a value that holds ';' or another special character so that it
        /// stays one value: ODBC rules wrap it in braces, the others in quotes.
        /// </summary>
        protected static string FormatKeyValuePair(string key, string value, bool useOdbcRules)
        {
            var pair = new System.Text.StringBuilder();
            System.Data.Common.DbConnectionStringBuilder.AppendKeyValuePair(pair, key, value, useOdbcRules);
            return pair.ToString();
        }

        /// <summary>
        /// Each subclass returns a new instance of itself with default settings, and
        /// ConnectionStringBuilders hands these out so callers never get its stored instances.
        /// </summary>
        public abstract ConnectionStringBuilder CreateNew();

        /// <summary>
        /// Looks up by ProductName, not DbProviderName; the two differ for SQL Server.
        /// </summary>
        public Installer GetInstaller()
        {
            return Installers.GetInstaller(ProductName);
        }
    }
}
