/*
 * Two plain carriers for database details. DatabaseScriptData is a settable bag of script path,
 * database name and file names, while DatabaseData fixes server, database, folder and connection
 * string at construction. DatabaseData is what the feature instance records and rebuilds, and what
 * it hands to DeleteDatabaseStep.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup
{
    public class DatabaseScriptData
    {
        public string ScriptPath { get; set; }

        public string DatabaseName { get; set; }

        public string DataFileName { get; set; }

        public string LogFileName { get; set; }
    }

    public class DatabaseData
    {
        public DatabaseData(string serverName, string databaseName, string folderName, string connectionString)
        {
            this.ServerName = serverName;
            this.DatabaseName = databaseName;
            this.FolderName = folderName;
            this.ConnectionString = connectionString;
        }

        public string ServerName { get; private set; }

        public string DatabaseName { get; private set; }

        public string FolderName { get; private set; }

        public string ConnectionString { get; private set; }
    }
}
