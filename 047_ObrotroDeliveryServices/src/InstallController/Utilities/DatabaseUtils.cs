namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    using System;
    using System.Data.SqlClient;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Provides database util methods.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveDefaultConstructors", Justification = "NOT NEEDED")]
    internal class DatabaseUtils
    {
        /// <summary>
        /// The default form is for a full SQL Server instance reached over the local address.
        /// </summary>
        private const string LocalSqlServerConnectionString = "Integrated Security=SSPI;Server={0};Address=(local);Database={1}";
        /// <summary>
        /// The fallback form names a local named instance, .\&lt;server&gt;, which is how SQL
        /// Server Express is usually addressed.
        /// </summary>
        private const string LocalSqlServerExpressConnectionString = @"Integrated Security=SSPI;Server=.\{0};Database={1}";

        /// <summary>
        /// Offlines the database.
        /// </summary>
        /// <param name="serverName">The server name.</param>
        /// <param name="databaseName">The database name.</param>
        public static void OfflineDatabase(string serverName, string databaseName) 
        {
            // Each operation opens its own connection to master, because a database cannot be
            // taken offline or attached while connected to it.
            using (var connection = OpenMasterConnection(serverName)) 
            {
                if (DatabaseExists(connection, databaseName))
                {
                    // ROLLBACK IMMEDIATE ends other sessions at once, rolling back their open
                    // transactions, rather than waiting for them; a missing database is ignored.
                    ExecuteNonQuery(connection, "USE [master]\r\nALTER DATABASE [{0}] SET OFFLINE WITH ROLLBACK IMMEDIATE", EscapeIdentifier(databaseName));
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Attaches the database.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="dataFile">The data file.</param>
        /// <param name="logFile">The log file.</param>
        public static void AttachDatabase(string serverName, string databaseName, string dataFile, string logFile) 
        {
            using (var connection = OpenMasterConnection(serverName)) 
            {
                if (!DatabaseExists(connection, databaseName)) 
                { 
                    // The database is attached only if no database of that name exists yet, so
                    // running it again does nothing; the values are put into quoted literals after
                    // quote doubling.
                    ExecuteNonQuery(connection, "USE [master]\r\nEXEC sp_attach_db '{0}', '{1}', '{2}';", EscapeLiteral(databaseName), EscapeLiteral(dataFile), EscapeLiteral(logFile));
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Onlines the database.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="databaseName">Name of the database.</param>
        public static void OnlineDatabase(string serverName, string databaseName) 
        {
            using (var connection = OpenMasterConnection(serverName)) 
            {
                if (DatabaseExists(connection, databaseName))
                {
                    // SET ONLINE is skipped when the name is not in sys.databases, mirroring the
                    // offline step.
                    ExecuteNonQuery(connection, "USE [master]\r\nALTER DATABASE [{0}] SET ONLINE", EscapeIdentifier(databaseName));
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Escapes a value for use inside a bracketed SQL identifier.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeIdentifier(string value)
        {
            // Doubling a closing bracket keeps a name such as a]b inside [...] as [a]]b].
            return value == null ? null : value.Replace("]", "]]");
        }

        /// <summary>
        /// Escapes a value for use inside a quoted SQL string literal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeLiteral(string value)
        {
            // Doubling a single quote keeps a value such as O'Neil inside '...' as 'O''Neil'.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Executes the non query.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="commandFormat">The command format.</param>
        /// <param name="commandArgs">The command args.</param>
        /// <returns> The non query.</returns>
        private static int ExecuteNonQuery(SqlConnection connection, string commandFormat, params string[] commandArgs)
        {
            // The arguments are inlined with string.Format, so each caller has to escape them
            // first for their position, as identifier or as literal.
            var command = string.Format(commandFormat, commandArgs);

            using (var sqlcommand = CreateSqlCommand(connection, command)) 
            {
                return sqlcommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Determines whether [is database exists] [the specified connection].
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="dbName">Name of the db.</param>
        /// <returns> <c>true</c> if [is database exists] [the specified connection]; otherwise, <c>false</c> .</returns>
        private static bool DatabaseExists(SqlConnection connection, string dbName)
        {
            // The name check is parameterised, so it needs no escaping, unlike the statements
            // built by ExecuteNonQuery.
            return QueryReturnsRows(connection, "USE [master]\r\nSELECT name FROM sys.databases WHERE name = @DATABASE_NAME", new SqlParameter("@DATABASE_NAME", dbName));
        }

        /// <summary>
        /// Queries the returns rows.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>
        ///   <c>true</c> if [query returns rows] [the specified connection]; otherwise, <c>false</c>.
        /// </returns>
        private static bool QueryReturnsRows(SqlConnection connection, string command, params SqlParameter[] parameters)
        {
            using (var sqlcommand = CreateSqlCommand(connection, command, parameters))
            {
                using (var sqlDataReader = sqlcommand.ExecuteReader())
                {
                    // Only whether a row exists matters; the data is never read.
                    return sqlDataReader.HasRows;
                }
            }
        }

        /// <summary>
        /// Creates the SQL command.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>the SqlCommand.</returns>
        private static SqlCommand CreateSqlCommand(SqlConnection connection, string command, params SqlParameter[] parameters)
        {
            SqlCommand sqlCommand = null;

            try
            {
                sqlCommand = new SqlCommand(command, connection);

                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        sqlCommand.Parameters.Add(parameter);
                    }
                }

                // On success, ownership of the command passes to the caller, which disposes it
                // with using.
                return sqlCommand;
            }
            catch (Exception)
            {
                if (sqlCommand != null)
                {
                    sqlCommand.Dispose();
                }

                throw;
            }
        }

        /// <summary>
        /// Opens the master connection.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <returns> The open master connection.</returns>
        private static SqlConnection OpenMasterConnection(string serverName)
        {
            bool isSqlServerExpress;

            return OpenMasterConnection(serverName, out isSqlServerExpress);
        }

        /// <summary>
        /// Tries to get an opened connection to the master database. If provided with a server name, it will first try to connect with extra security suddle, if that fails it treats it as a sql server express instance
        /// </summary>
        /// <param name="serverName">Name of the server.</param>      
        /// <param name="isSqlServerExpress">true if Sql server express, false otherwise.</param> 
        /// <returns> The open master connection.</returns>
        private static SqlConnection OpenMasterConnection(string serverName, out bool isSqlServerExpress)
        {
            isSqlServerExpress = false;
            Exception exception;
            // The first attempt uses the full-instance form; only if that cannot be opened is the
            // Express form tried.
            var connectionString = GetConnectionString(serverName, "master", false);
            var masterConnection = TryOpenConnection(connectionString, out exception);

            if (masterConnection == null)
            {
                connectionString = GetConnectionString(serverName, "master", true);
                isSqlServerExpress = true;
                // If both attempts fail, null is returned and the first error is lost; callers
                // then fail when they use the null connection inside using.
                masterConnection = TryOpenConnection(connectionString, out exception);
            }

            return masterConnection;
        }
        /// <summary>
        /// Tries the open connection.
        /// </summary>
        /// <param name="connectString">The connection string.</param>
        /// <param name="exception">The exception.</param>
        /// <returns>The connection.</returns>
        private static SqlConnection TryOpenConnection(string connectString, out Exception exception)
        {
            exception = null;
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(connectString);

                connection.Open();

                return connection;
            }    
            catch (Exception e)
            {
                if (connection != null)
                {
                    connection.Dispose();
                }

                exception = e;

                return null;
            }
        }
        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="isSqlServerExpress">if set to <c>true</c> [is SQL server express].</param>
        /// <returns> The complete connection string.</returns>
        private static string GetConnectionString(string serverName, string databaseName, bool isSqlServerExpress)
        {
            var connectionFormatString = isSqlServerExpress ? LocalSqlServerExpressConnectionString : LocalSqlServerConnectionString;

            return string.Format(connectionFormatString, serverName, databaseName);
        }
    }
}
