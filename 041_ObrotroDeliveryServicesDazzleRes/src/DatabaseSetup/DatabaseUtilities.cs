namespace Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup
{
    using System;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Drops a recorded subscription database on its server and removes its folder.
    /// </summary>
    public static class DatabaseUtilities
    {
        private const string CloseConnectionsSql =
            "DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@name) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE'; EXEC (@sql)";

        private const string DropDatabaseSql =
            "DECLARE @sql nvarchar(max) = N'DROP DATABASE ' + QUOTENAME(@name); EXEC (@sql)";

        public static void DeleteDatabaseAndFolder(DatabaseData databaseData)
        {
            // The database itself can't be dropped from a connection to it, so this connects to master.
            var builder = new SqlConnectionStringBuilder(databaseData.ConnectionString) { InitialCatalog = "master" };
            using (var connection = new SqlConnection(builder.ConnectionString))
            {
                try
                {
                    connection.Open();
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(DazzleResourcesAdminLocaliser.FailedToConnectToDatabase(databaseData.ConnectionString), ex);
                }

                try
                {
                    CommonSqlCommands.ExecuteNonQuery(connection, CloseConnectionsSql, new SqlParameter("@name", databaseData.DatabaseName));
                }
                catch (SqlException ex)
                {
                    Trace.WriteLine(DazzleResourcesAdminLocaliser.FailedToCloseConnections(databaseData.DatabaseName));
                    Trace.WriteLine(ex);
                }

                CommonSqlCommands.ExecuteNonQuery(connection, DropDatabaseSql, new SqlParameter("@name", databaseData.DatabaseName));
            }

            if (!string.IsNullOrEmpty(databaseData.FolderName) && Directory.Exists(databaseData.FolderName))
            {
                Directory.Delete(databaseData.FolderName, true);
            }
        }
    }
}
