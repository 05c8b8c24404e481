/*
 * Returns localised installer messages from the Resources table. The formatting methods insert the
 * given database name or connection string into the resource text with string.Format, and a null
 * argument shows as empty. FailedToConnectToDatabase places the whole connection string in the
 * message.
 */
using Obrotro.DeliveryServices.DazzleResources.Installer.Properties;

namespace Obrotro.DeliveryServices.DazzleResources.Installer
{
    public static class DazzleResourcesAdminLocaliser
    {
        public static string NoSuitableDatabaseInstalled()
        {
            return Resources.NoSuitableDatabaseInstalled;
        }

        public static string NoUnusedDatabaseNameFound()
        {
            return Resources.NoUnusedDatabaseNameFound;
        }

        public static string DatabaseNameAlreadyExists(string databaseName)
        {
            return string.Format(Resources.DatabaseNameAlreadyExists, databaseName ?? string.Empty);
        }

        public static string FailedToConnectToDatabase(string connectionString)
        {
            return string.Format(Resources.FailedToConnectToDatabase, connectionString ?? string.Empty);
        }

        public static string FailedToCloseConnections(string databaseName)
        {
            return string.Format(Resources.FailedToCloseConnections, databaseName ?? string.Empty);
        }
    }
}
