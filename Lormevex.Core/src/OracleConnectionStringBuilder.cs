/*
 * Builds and reads Oracle ODBC strings of the shape
 * "Driver={...};dbq=host:port/name;Uid=...;Pwd=...;". Parse reads the dbq value three times, once
 * each for host, port and database name. When dbq lacks a port, PortNumber becomes 1521; when dbq
 * is present but lacks the "host:port/name" shape, the name becomes "XE".
 */
using System;
using System.Linq;
using System.Linq;
using System.Data.SqlClient;
using System.Data.OleDb;
using Lormevex.Core;
using System.Windows;

namespace Lormevex.Core
{
    public sealed class OracleConnectionStringBuilder : ConnectionStringBuilder
    {
        public const string DbProviderNameValue = "ORACLE";

        public override string DbProviderName
        {
            get { return DbProviderNameValue; }
        }

        public override string ProductName
        {
            get { return DbProviderNameValue; }
        }

        /// <summary>
        /// Build writes defaults back into the properties: port 0 becomes 1521. With
        /// HasElevatedPrivileges the password gains " AS SYSDBA" unless it already holds "SYSDBA"
        /// in any case, which also keeps a second call from adding it twice. For example, driver
        /// "Oracle in XE", host "db1", port 0, name "XE", user "app" and password "pw" give
        /// "Driver={Oracle in XE};dbq=db1:1521/XE;Uid=app;Pwd=pw;".
        /// </summary>
        public override string Build()
        {
            if (0 == PortNumber)
            {
                PortNumber = 1521;
            }

            if (HasElevatedPrivileges && !UserPassword.ToUpper().Contains("SYSDBA"))
            {
                UserPassword += " AS SYSDBA";
            }

            // Only Uid and Pwd are quoted; the driver, host and name go in as they are.
            var connectionString = string.Format("Driver={{{0}}};dbq={1}:{2}/{3};{4};{5};", Driver, Host, PortNumber, DbName,
                FormatKeyValuePair("Uid", UserName, true), FormatKeyValuePair("Pwd", UserPassword, true));

            return connectionString;
        }

        public override void Parse(string connectionString)
        {
            if (null == connectionString)
            {
                throw new ArgumentNullException("connectionString");
            }
            if (0 == connectionString.Trim().Length)
            {
                throw new ArgumentException("Connection string cannot be empty.");
            }

            Driver = ParseDriverName(connectionString) ?? Driver;
            Host = ParseHost(connectionString) ?? Host;
            // PortNumber has no fallback to its old value: a string without a port in dbq sets it
            // to 1521.
            PortNumber = ParsePortNumber(connectionString);
            DbName = ParseDbName(connectionString) ?? DbName;
            UserName = ParseStringParameter(connectionString, "Uid") ?? UserName;
            UserPassword = ParseStringParameter(connectionString, "Pwd") ?? UserPassword;
        }

        /// <summary>
        /// Returns the text before the first ':', or the whole dbq value when it has no ':'.
        /// </summary>
        private static string ParseHost(string connectionString)
        {
            string tokenValue = ParseStringParameter(connectionString, "dbq");
            if (null == tokenValue)
            {
                return null;
            }
            string[] serverTokens = tokenValue.Split(':');

            return serverTokens.FirstOrDefault();
        }

        /// <summary>
        /// "db1:1522/XE" gives 1522, while a non-numeric port such as "db1:abc/XE" makes int.Parse
        /// throw FormatException.
        /// </summary>
        private static int ParsePortNumber(string connectionString)
        {
            string tokenValue = ParseStringParameter(connectionString, "dbq");
            if (null == tokenValue)
            {
                return 1521;
            }
            string[] serverTokens = tokenValue.Split(':');
            if (serverTokens.Length > 1)
            {
                string[] dbTokens = serverTokens[1].Split('/');
                if (dbTokens.Length > 0)
                {
                    return int.Parse(dbTokens[0]);
                }
            }

            return 1521;
        }

        /// <summary>
        /// Reads the name only from the "host:port/name" shape; with dbq present but no ':' or no
        /// '/' after it, the result is "XE".
        /// </summary>
        private static string ParseDbName(string connectionString)
        {
            string tokenValue = ParseStringParameter(connectionString, "dbq");
            if (null == tokenValue)
            {
                return null;
            }
            string[] serverTokens = tokenValue.Split(':');
            if (serverTokens.Length > 1)
            {
                string[] dbTokens = serverTokens[1].Split('/');
                if (dbTokens.Length > 1)
                {
                    return dbTokens[1];
                }
            }

            return "XE";
        }

        public override ConnectionStringBuilder CreateNew()
        {
            return new OracleConnectionStringBuilder();
        }
    }
}
