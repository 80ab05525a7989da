/*
 * Builds and reads SQL Server ODBC strings of the form
 * "Driver={...};Server=host[,port];Database=...;Uid=...;Pwd=...;". The driver defaults to the
 * provider name, and the port lives inside the Server value after a comma.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using Lormevex.Core;
using System.Windows;

namespace Lormevex.Core
{
    public sealed class SqlServerConnectionStringBuilder : ConnectionStringBuilder
    {
        public const string DbProviderNameValue = "MSSQLSERVER";

        public SqlServerConnectionStringBuilder()
        {
            Driver = DbProviderNameValue;
        }

        public override string DbProviderName
        {
            get { return DbProviderNameValue; }
        }

        public override string ProductName
        {
            get { return "SQLSERVER"; }
        }

        /// <summary>
        /// Port 0 leaves the comma out: host "db1" with port 1433 gives "Server=db1,1433", and with
        /// port 0 gives "Server=db1". An empty DbName leaves an empty segment, ";;".
        /// </summary>
        public override string Build()
        {
            var connectionString = string.Format("Driver={{{0}}};Server={1};{2};{3};{4};",
                Driver, Host + (0 != PortNumber ? "," + PortNumber : string.Empty), 
                !string.IsNullOrEmpty(DbName) ? "Database=" + DbName : string.Empty,
                FormatKeyValuePair("Uid", UserName, true), FormatKeyValuePair("Pwd", UserPassword, true));

            return connectionString;
        }

        /// <summary>
        /// Unlike the Oracle Parse, this accepts an empty string; nothing matches, so every
        /// property except PortNumber keeps its value.
        /// </summary>
        public override void Parse(string connectionString)
        {
            if (null == connectionString)
            {
                throw new ArgumentNullException("connectionString");
            }

            Driver = ParseDriverName(connectionString) ?? Driver;
            Host = ParseStringParameter(connectionString, "Server") ?? Host;
            // Server is kept whole, port included, so PortNumber goes to 0 to keep Build from
            // adding a second port: "Server=db1,1433" gives Host "db1,1433".
            PortNumber = 0;
            DbName = ParseStringParameter(connectionString, "Database") ?? DbName;
            UserName = ParseStringParameter(connectionString, "Uid") ?? UserName;
            UserPassword = ParseStringParameter(connectionString, "Pwd") ?? UserPassword;
        }

        public override ConnectionStringBuilder CreateNew()
        {
            return new SqlServerConnectionStringBuilder();
        }
    }
}
