using System;
using System.Data.Odbc;
using Lormevex.Core;

namespace Lormevex.Tests
{
    /// <summary>
    /// A fresh database of its own, made by the console's install on the local PostgreSQL (which
    /// takes SQL Server's place; stubs/database-server/start runs it), and dropped at the end.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Server = "-provider mssqlserver -driver \"PostgreSQL Unicode\" -host localhost";
        public const string AdminPassword = "adminpw";
        const string AppPassword = "apppw";
        const string Odbc = "Driver={{PostgreSQL Unicode}};Server=localhost;Database={0};Uid={1};Pwd={2};";

        public readonly string DbName, AppUser, Admin, InstallOutput;

        public DatabaseFixture()
        {
            var id = Guid.NewGuid().ToString("N").Substring(0, 10);
            DbName = "lxt" + id;
            AppUser = "lxa" + id;
            Admin = "lxadmin" + id;
            InstallOutput = ConsoleRunner.Run(string.Format(
                "install {0} -db {1} -user postgres -password postgres -appuser {2} -appassword {3} -adminuser {4} -adminpassword {5}",
                Server, DbName, AppUser, AppPassword, Admin, AdminPassword), "exit");
        }

        /// <summary>The console line that logs in as the given user (the admin by default).</summary>
        public string Login(string user = null, string password = AdminPassword)
        {
            return string.Format("login {0} -db {1} -user {2} -password {3}", Server, DbName, user ?? Admin, password);
        }

        /// <summary>The console line that removes the metadata, as the application user.</summary>
        public string Uninstall
        {
            get { return string.Format("uninstall {0} -db {1} -user {2} -password {3}", Server, DbName, AppUser, AppPassword); }
        }

        /// <summary>A domain of the core, logged in as the given user (the admin by default).</summary>
        public Domain Connect(string user = null, string password = AdminPassword)
        {
            return Domain.Build(new DomainConfiguration
            {
                DbProviderName = "MSSQLSERVER",
                DbConnectionString = string.Format(Odbc, DbName, user ?? Admin, password)
            });
        }

        public void Dispose()
        {
            ConsoleRunner.Run(Uninstall, "exit");
            using (var connection = new OdbcConnection(string.Format(Odbc, "postgres", "postgres", "postgres")))
            {
                connection.Open();
                foreach (var sql in new[] { "drop database if exists " + DbName + " with (force)", "drop role if exists " + AppUser })
                    using (var command = new OdbcCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }
    }
}
