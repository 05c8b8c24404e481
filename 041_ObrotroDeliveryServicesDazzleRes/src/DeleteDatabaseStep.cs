/*
 * Deployment step that removes the recorded subscription database during retract. Execute deletes
 * the database and its folder through DatabaseUtilities, and a failure there does not escape the
 * step. The failure is traced, and when no compatible SQL Server instance remains, the folder is
 * cleared directly on disk. Rollback cannot restore anything and only traces.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Installer
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    using Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup;
    using Obrotro.DeliveryServices.Framework.Deployment;

    public class DeleteDatabaseStep : DeploymentStep
    {
        public DeleteDatabaseStep(DatabaseData databaseData)
        {
            DatabaseData = databaseData;
        }

        private DatabaseData DatabaseData { get; set; }

        public override void Execute(IDictionary<string, object> parameters)
        {
            Trace.WriteLine("DeleteDatabaseStep:Execute starts...");
            // With a null DatabaseData the step does nothing beyond tracing.
            if (this.DatabaseData != null)
            {
                try
                {
                    DatabaseUtilities.DeleteDatabaseAndFolder(this.DatabaseData);
                }
                catch (System.Exception ex)
                {
                    // The folder is removed by hand only when no compatible SQL Server instance is
                    // found. If a server exists, the failure is only logged and the files stay. If
                    // this check itself throws, that exception leaves the step.
                    if (SqlServerUtilities.GetCompatibleSqlServerInstances().Count == 0)
                    {
                        // SQL server could have been uninstalled accidentally prior to service uninstall.
                        // In this case we try to delete the database folder manually.
                        DeleteDatabaseFolder(DatabaseData.FolderName);
                    }

                    Trace.WriteLine("Failed to delete database, ignoring error:");
                    Trace.WriteLine(ex);
                }
            }

            Trace.WriteLine("DeleteDatabaseStep:Execute ends");
        }

        /// <summary>
        /// Deletes the database folder if it exists
        /// </summary>
        /// <param name="folderName">Folder path</param>
        private static void DeleteDatabaseFolder(string folderName)
        {
            // A null, empty or nonexistent path is ignored.
            if (string.IsNullOrEmpty(folderName)
                || !Directory.Exists(folderName))
            {
                return;
            }

            Trace.WriteLine("Attempting to delete database folder '{0}'", folderName);
            var folder = new DirectoryInfo(folderName);

            // Delete all the files from the given folder
            foreach (var file in folder.GetFiles())
            {
                // Each file gets its own try, so one locked file does not stop the rest from being
                // deleted.
                try
                {
                    file.Delete();
                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine("Failed to delete file '{0}'");
                    Trace.WriteLine(ex);
                }
            }

            // delete the folder
            try
            {
                // The recursive delete also removes subfolders and anything the file loop left
                // behind; a failure is traced, not thrown.
                folder.Delete(true);
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine("Failed to delete folder '{0}'");
                Trace.WriteLine(ex);
            }

            if (!folder.Exists)
            {
                Trace.WriteLine("Database folder deleted");
            }
            else
            {
                Trace.WriteLine("Failed to delete database folder");
            }
        }

        public override void RollBack()
        {
            Trace.WriteLine("DeleteDatabaseStep:Rollback Unable to restore database");
        }
    }
}
