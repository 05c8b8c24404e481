/*
 * Loads the SQL templates embedded in the assembly and fills their numbered placeholders with
 * string.Format. Database creation supplies the database name, data file path and log file path as
 * {0}, {1} and {2}. Schema creation supplies only the name as {0}.
 */
using System;
using System.IO;
using System.Reflection;

namespace Obrotro.DeliveryServices.DazzleResources.Installer.ScriptTemplates
{
    public static class TemplateScriptsAccessor
    {
        private const string CreateDatabaseTemplateLocation = "Obrotro.DeliveryServices.DazzleResources.Installer.ScriptTemplates.CreateDatabaseTemplateScript.sql";
        private const string CreateSchemaTemplateLocation = "Obrotro.DeliveryServices.DazzleResources.Installer.ScriptTemplates.CreateSubscriptionSchemaTemplateScript.sql";

        public static string GetDatabaseCreationSql(string databaseName, string dataFilePath, string logFilePath)
        {
            // An empty name is rejected, while empty paths pass the null checks and reach the
            // script unchanged.
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentOutOfRangeException("databaseName");
            }

            if (dataFilePath == null)
            {
                throw new ArgumentNullException("dataFilePath");
            }

            if (logFilePath == null)
            {
                throw new ArgumentNullException("logFilePath");
            }

            var script = GetResourceString(CreateDatabaseTemplateLocation);
            // Values are inserted as plain text without quoting, and any literal brace in the
            // template must be doubled for Format to succeed.
            return string.Format(script, databaseName, dataFilePath, logFilePath);
        }

        public static string GetSchemaCreationSql(string databaseName)
        {
            if (string.IsNullOrEmpty(databaseName))
            {
                throw new ArgumentOutOfRangeException("databaseName");
            }

            var script = GetResourceString(CreateSchemaTemplateLocation);
            return string.Format(script, databaseName);
        }

        private static string GetResourceString(string location)
        {
            using (var sr = new StreamReader(GetResourceStream(location)))
            {
                return sr.ReadToEnd();
            }
        }
        
        private static Stream GetResourceStream(string location)
        {
            // A missing resource name gives a null stream, which makes the StreamReader
            // constructor throw ArgumentNullException.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(location);
        }

    }
}
