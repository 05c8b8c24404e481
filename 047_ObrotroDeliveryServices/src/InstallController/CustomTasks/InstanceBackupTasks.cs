namespace Obrotro.DeliveryServices.InstallController.CustomTasks
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Obrotro.DeliveryServices.InstallController.Constants;

    /// <summary>
    /// Defines custom instance backup definitions, this is useful to backup customisations that have been made
    /// outwith of the framework and data directory. This includes files and directories e.t.c.
    /// </summary>
    public static class InstanceBackupTasks
    {
        /// <summary>
        /// Defines all custom instance backup methods
        /// </summary>
        /// <param name="classId">GUID of the class</param>
        /// <returns>Null if no class matches the guid, otherwise object of type <see cref="ClassBackupDefinition"/></returns>
        public static ClassBackupDefinition GetInstanceBackupTasks(Guid classId)
        {
            // Customising Kirk Store
            if (classId == InstallConstants.DesktopApplianceGuid)
            {
                // Paths are relative to the class's data folder, as ClassBackupDefinition
                // documents.
                var definition = new ClassBackupDefinition(classId)
                {
                    Directories = new List<string>()
                    {
                        @"contrib"
                    }
                };

                return definition;
            }

            ////Customising Web Receiver to backup resources folder
            if (classId == InstallConstants.WebReceiverGuid)
            {
                List<string> directories = new List<string>()
                {
                    @"contrib"
                };

                // Appends the extra folders from InstallConstants after "contrib", so the web
                // receiver backup covers both.
                directories.AddRange(InstallConstants.ReceiverX1CustomFolders);

                var definition = new ClassBackupDefinition(classId)
                {
                    Directories = directories
                };

                return definition;
            }

            if (classId == InstallConstants.ResourcesCoreGuid)
            {
                // These customisation files may legitimately be absent, so IgnoreMissingFiles
                // keeps their absence from failing the backup.
                var definition = new ClassBackupDefinition(classId)
                {
                    IgnoreMissingFiles = true,

                    Files = new List<string>()
                    {
                        @"bin\Customization_Enumeration.dll",
                        @"bin\Customization_Enumeration.pdb",
                        @"bin\Customization_SessionEnumeration.dll",
                        @"bin\Customization_SessionEnumeration.pdb",
                        @"bin\Customization_Launch.dll",
                        @"bin\Customization_Launch.pdb",
                        @"bin\Customization_Input.dll",
                        @"bin\Customization_Input.pdb"
                    }
                };

                return definition;
            }

            if (classId == InstallConstants.SubscriptionsStoreServiceGuid)
            {
                var directories = new List<string>();
                // Backup Subscriptions Store Configuration and Files to restore after upgrade
                string storePath = Path.Combine(Environment.ExpandEnvironmentVariables(@"%WINDIR%"), @"ServiceProfiles\NetworkService\AppData\Roaming\Obrotro\SubscriptionsStore");

                var dStore = new DirectoryInfo(storePath);
                // Directory.GetDirectories throws if the store folder does not exist. The entries
                // it returns are absolute paths, unlike the relative ones used by the other
                // classes.
                directories.AddRange(Directory.GetDirectories(storePath, "*.*", SearchOption.TopDirectoryOnly));

                var definition = new ClassBackupDefinition(classId)
                {
                    Directories = directories
                };

                return definition;
            }

            // A null return means the class has no custom backup definition.
            return null;
        }
    }
}
