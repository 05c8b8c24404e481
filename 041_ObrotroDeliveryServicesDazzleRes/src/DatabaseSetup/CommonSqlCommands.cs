/*
 * Executes SQL for the database setup code on a connection the caller supplies. The helpers that
 * take a connection build their SqlCommand through CreateSqlCommand, trace the SQL and its
 * outcome, and dispose the command before returning. None of them opens or closes the connection,
 * so it must already be open and stays the caller's to manage. List queries hand a ready command
 * and a per-row reader function to PerformQueryWithResults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup
{
    internal class CommonSqlCommands
    {
        internal static int ExecuteNonQuery(SqlConnection connection, string command)
        {
            // An empty string[] binds to the format overload below, so the text passes through
            // string.Format with no arguments. Any brace in the SQL must therefore be doubled, or
            // a FormatException is thrown before anything runs.
            return ExecuteNonQuery(connection, command, new string[0]);
        }

        internal static int ExecuteNonQuery(SqlConnection connection, string command, params SqlParameter[] parameters)
        {
            using (SqlCommand sqlCommand = CreateSqlCommand(connection, command, parameters))
            {
                System.Diagnostics.Trace.TraceInformation("Executing SQL command: '{0}'", command);
                int result = sqlCommand.ExecuteNonQuery();
                System.Diagnostics.Trace.TraceInformation("Command result: {0}", result);
                return result;
            }
        }

        /// <summary>
        /// The arguments are spliced into the SQL text itself rather than sent as SqlParameters.
        /// For example, "DROP DATABASE [{0}]" with "subscriptions_1" becomes that literal
        /// statement, and the command is created with no parameters.
        /// </summary>
        internal static int ExecuteNonQuery(SqlConnection connection, string commandFormat, params string[] commandArgs)
        {
            var command = string.Format(commandFormat, commandArgs);
            using (SqlCommand sqlCommand = CreateSqlCommand(connection, command))
            {
                System.Diagnostics.Trace.TraceInformation("Executing SQL command: '{0}'", command);
                int result = sqlCommand.ExecuteNonQuery();
                System.Diagnostics.Trace.TraceInformation("Command result: {0}", result);
                return result;
            }
        }

        internal static bool QueryReturnsRows(SqlConnection connection, string command, params SqlParameter[] parameters)
        {
            System.Diagnostics.Trace.TraceInformation("QueryReturnsRows called with SQL: '{0}'", command);
            using (SqlCommand sqlCommand = CreateSqlCommand(connection, command, parameters))
            {
                using (SqlDataReader reader = sqlCommand.ExecuteReader())
                {
                    // HasRows is true when at least one row comes back; no row is actually read.
                    var returns = reader.HasRows;
                    System.Diagnostics.Trace.TraceInformation("QueryReturnsRows returns: {0}", returns);
                    return returns;
                }
            }
        }

        internal static List<string> PerformSingleStringColumnQuery(SqlConnection connection, string command, params SqlParameter[] parameters)
        {
            using (SqlCommand sqlCommand = CreateSqlCommand(connection, command, parameters))
            {
                // A NULL in the first column makes GetString throw, so the query must return
                // non-null strings.
                return PerformQueryWithResults(sqlCommand, (reader) => reader.GetString(0));
            }
        }

        internal static List<T> PerformQueryWithResults<T>(SqlCommand sqlCommand, Func<SqlDataReader, T> readerColumnAccessor)
        {
            var resultRows = new List<T>();

            System.Diagnostics.Trace.TraceInformation("Executing result query: '{0}'", sqlCommand.CommandText);
            using (SqlDataReader reader = sqlCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The accessor runs once per row while the reader is positioned on it. Every
                    // row is copied before the reader is disposed, so the list outlives it; the
                    // command itself stays owned by the caller.
                    resultRows.Add(readerColumnAccessor(reader));
                }
            }
            System.Diagnostics.Trace.TraceInformation("Query returned {0} rows", resultRows.Count);
            
            return resultRows;
        }

        internal static SqlCommand CreateSqlCommand(SqlConnection connection, string command, params SqlParameter[] parameters)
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

                return sqlCommand;
            }
            catch (Exception)
            {
                // If adding a parameter throws, for instance one already held by another command's
                // collection, the half-built command is disposed and the exception rethrown. On
                // success the caller owns the command and must dispose it.
                if (sqlCommand != null)
                {
                    sqlCommand.Dispose();
                }

                throw;
            }
        }
    }
}
