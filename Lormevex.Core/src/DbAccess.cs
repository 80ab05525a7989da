using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace Lormevex.Core
{
    /// <summary>
    /// Provides basic functions to create and execute database commands using ODBC.
    /// </summary>
    public sealed class DbAccess
    {
        /// <summary>
        /// Trimmed once at construction; every connection this instance creates uses this text.
        /// </summary>
        private readonly string _dbConnectionString;
        /// <summary>
        /// Created lazily by DbConnection and reused by every command; one instance therefore
        /// shares a single connection and is not meant for concurrent use.
        /// </summary>
        private OdbcConnection _dbConnection;

        /// <summary>
        /// Initializes a new instance of the DbAccess class for the specified connection string.
        /// </summary>
        /// <param name="dbConnectionString">A valid ODBC database connection string.</param>
        /// <exception cref="System.ArgumentNullException">You need to specify an ODBC database connection string.</exception>
        /// <exception cref="System.ArgumentException">The connection string cannot be an empty string.</exception>
        public DbAccess(string dbConnectionString)
        {
            // Null and whitespace-only strings are rejected here so the failure does not surface
            // later at Open.
            if (dbConnectionString == null)
                throw new ArgumentNullException("dbConnectionString");

            if (dbConnectionString.Trim().Length == 0)
                throw new ArgumentException("Connection string cannot be empty.");

            _dbConnectionString = dbConnectionString.Trim();
        }

        /// <summary>
        /// Returns the internal db connection object of type <see cref="System.Data.Odbc.OdbcConnection"/>.
        /// </summary>
        public OdbcConnection DbConnection { get { return _dbConnection ?? (_dbConnection = new OdbcConnection(_dbConnectionString)); } }

        #region Methods

        /// <summary>
        /// Opens the ADO.NET Connection to the database.
        /// </summary>
        public DbConnection OpenDbConnection()
        {
            // Opening only when not already open lets a caller open the connection early without
            // causing a second Open on it.
            if (DbConnection.State != ConnectionState.Open)
                DbConnection.Open();
            return DbConnection;
        }

        /// <summary>
        /// Closes the ADO.NET Connection to the database.
        /// </summary>
        public void CloseDbConnection()
        {
            // Closing an already closed connection does not throw, so the Execute methods can
            // always call this from finally.
            DbConnection.Close();
        }

        /// <summary>
        /// Returns a new command object to be used for an operation on the underlying database.
        /// </summary>
        /// <remarks>
        /// You need to dispose the returned OdbcCommand object with the using statement.
        /// </remarks>
        public OdbcCommand CreateCommand()
        {
            // A CommandTimeout of 0 means no time limit, so a long-running script or query waits
            // until the database finishes.
            var command =
                new OdbcCommand
                {
                    Connection = DbConnection,
                    CommandTimeout = 0
                };
            return command;
        }

        /// <summary>
        /// Creates a query parameter object.
        /// </summary>
        /// <param name="parameterName">The name of the parameter.</param>
        /// <param name="dbType">One of the <see cref="OdbcType"/> values.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <exception cref="System.ArgumentNullException">You need to specify the parameter name.</exception>
        /// <exception cref="System.ArgumentException">The parameter name cannot be empty.</exception>
        public OdbcParameter CreateParameter(string parameterName, OdbcType dbType, object value)
        {
            if (parameterName == null)
                throw new ArgumentNullException("parameterName");

            if (parameterName.Trim().Length == 0)
                throw new ArgumentException("Parameter name cannot be empty.");

            // The trimmed name is the one stored, so surrounding spaces never reach the driver.
            parameterName = parameterName.Trim();

            var parameter =
                new OdbcParameter
                    {
                        ParameterName = parameterName,
                        OdbcType = dbType,
                        Value = value,
                        Direction = ParameterDirection.Input
                    };

            return parameter;
        }

        /// <summary>
        /// Executes a scalar query on the underlying database.
        /// </summary>
        /// <param name="configureDbCommand">
        /// The action to configure the data access command.
        /// <para>Use for example cmd => { cmd.CommandText = "SELECT ..."; }.</para>
        /// </param>
        /// <param name="handleResult">
        /// The action to handle the result.
        /// <para>Use for example r => { if (r != DbNull) value = (int) r; }.</para>
        /// </param>
        /// <exception cref="System.ArgumentNullException">You need to specify the method to configure the corresponding db command.</exception>
        public void ExecuteScalar(Action<DbCommand> configureDbCommand, Action<object> handleResult)
        {
            if (configureDbCommand == null)
                throw new ArgumentNullException("configureDbCommand");

            // The finally closes the shared connection even if configuration or execution throws,
            // so each call leaves the connection closed.
            try
            {
                using (var c = CreateCommand())
                {
                    // The command is configured before the connection is opened, so a failing
                    // configure callback throws without opening the connection.
                    configureDbCommand(c);
                    OpenDbConnection();
                    var result = c.ExecuteScalar();
                    // handleResult is optional; the result is simply dropped when it is null.
                    if (handleResult != null)
                        handleResult(result);
                }
            }
            finally
            {
                // This also closes a connection the caller opened before the call.
                CloseDbConnection();
            }
        }

        /// <summary>
        /// Executes a data reader query on the underlying database.
        /// </summary>
        /// <param name="configureDbCommand">
        /// The action to configure the data access command.
        /// <para>Use for example cmd => { cmd.CommandText = "SELECT ..."; }.</para>
        /// </param>
        /// <param name="handleResult">
        /// The action to handle the result; it runs once for each row, with the reader on that row.
        /// <para>Use for example r => { values.Add(r.GetString(3)); }.</para>
        /// </param>
        /// <exception cref="System.ArgumentNullException">You need to specify the method to configure the corresponding db command.</exception>
        public void ExecuteReader(Action<DbCommand> configureDbCommand, Action<DbDataReader> handleResult)
        {
            if (configureDbCommand == null)
                throw new ArgumentNullException("configureDbCommand");

            try
            {
                using (var c = CreateCommand())
                {
                    configureDbCommand(c);
                    OpenDbConnection();
                    using (var r = c.ExecuteReader())
                    {
                        // The callback runs once per row, with the reader positioned on that row;
                        // with no rows it never runs.
                        while (r.Read())
                        {
                            if (handleResult != null)
                                handleResult(r);
                        }
                    }
                }
            }
            finally
            {
                CloseDbConnection();
            }
        }

        /// <summary>
        /// Executes a non-query command on the underlying database.
        /// </summary>
        /// <param name="configureDbCommand">
        /// The action to configure the data access command.
        /// <para>For example, cmd => { cmd.CommandText = "EXECUTE IMMEDIATE 'CREATE...'; }.</para>
        /// </param>
        /// <exception cref="System.ArgumentNullException">You need to specify the method to configure the corresponding db command.</exception>
        public int ExecuteNonQuery(Action<DbCommand> configureDbCommand)
        {
            if (configureDbCommand == null)
                throw new ArgumentNullException("configureDbCommand");

            int result;
            try
            {
                using (var c = CreateCommand())
                {
                    configureDbCommand(c);
                    OpenDbConnection();
                    // Returns the affected-row count reported by the driver; it is read inside the
                    // try so that finally can close the connection before it is returned.
                    result = c.ExecuteNonQuery();
                }
            }
            finally
            {
                CloseDbConnection();
            }
            return result;
        }

        #endregion
    }
}
