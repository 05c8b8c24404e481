namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.InstallController.Configuration;
    using Microsoft.Win32;

    /// <summary>
    /// A Static Class containing utility methods for querying the registry
    /// </summary>
    internal static class RegistryUtils
    {
        /// <summary>
        /// Registry export and import go through regedit.exe instead of the Registry API, so the
        /// result is a .reg file.
        /// </summary>
        private const string RegeditProcessName = "regedit.exe";

        /// <summary>
        /// Returns the .reg file given the registry path, as well as the path the registry key should be exported to
        /// </summary>
        /// <param name="regKey">Registry Path</param>
        /// <param name="backupPath">Path to export the .reg file</param>
        public static void ExportKey(string regKey, string backupPath)
        {
            Process regEditProcess = new Process();
            try
            {
                // The StartInfo set on the first Process object is discarded when the variable is
                // replaced by the result of Process.Start, so it has no effect on the process that
                // actually runs.
                regEditProcess.StartInfo.UseShellExecute = false;
                regEditProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                // exports the registry key
                regEditProcess = Process.Start(RegeditProcessName, String.Format("/e \"{0}\" \"{1}\"", backupPath, regKey));

                //// Ensures the registry has been exported
                if (regEditProcess != null)
                {
                    // Blocks until regedit exits, so the file is complete before the caller uses
                    // it, and there is no timeout.
                    regEditProcess.WaitForExit();
                }
            }
            finally
            {
                if (regEditProcess != null)
                {
                    regEditProcess.Dispose();
                }
            }
        }

        /// <summary>
        /// Imports a Registry Key from the provided .reg file
        /// </summary>
        /// <param name="backupPath">The path that contains the registry file to import</param>
        public static void ImportKey(string backupPath)
        {
            Process regEditProcess = new Process();
            try
            {
                // Imports the previously backed up registry key
                regEditProcess.StartInfo.UseShellExecute = false;
                regEditProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // /s suppresses regedit's confirmation prompt, so the import runs without user
                // interaction.
                regEditProcess = Process.Start(RegeditProcessName, String.Format(@"/s /c ""{0}""", backupPath));

                // Ensures the registry key has been imported
                if (regEditProcess != null)
                {
                    regEditProcess.WaitForExit();
                }
            }
            finally
            {
                if (regEditProcess != null)
                {
                    regEditProcess.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns an install location for the UTIL componenet as detailed in the registry
        /// </summary>
        /// <returns>A string object containing the path to install location</returns>
        /// <exception cref="System.NullReferenceException">Throw when unable to locate the framework path file in the registry.</exception>
        public static string GetFrameworkInstallLocation()
        {
            string installLocation;
            using (RegistryKey platformKey = StoreFrontRegistry.GetPlatformKey(false))
            {
                installLocation = StoreFrontRegistry.GetProperty(platformKey, "InstallDir") as string;
            }

            if (null == installLocation)
            {
                // The message names "DirectoryPath", but the value actually read is "InstallDir".
                throw new NullReferenceException(string.Format("Unable to locate framework install path '{0}' in the registry.", "DirectoryPath"));
            }

            return installLocation;
        }

        /// <summary>
        /// Returns an install location for the all StoreFront components also used for packages as detailed in the registry
        /// </summary>
        /// <returns>A string object containing the packages location</returns>
        /// <exception cref="System.NullReferenceException">Throw when unable to locate the framework path file in the registry.</exception>
        public static string GetPackagesLocation()
        {
            string installLocation;
            using (RegistryKey platformKey = StoreFrontRegistry.GetPlatformKey(false))
            {
                installLocation = StoreFrontRegistry.GetProperty(platformKey, "InstallDir") as string;
            }

            if (null == installLocation)
            {
                throw new NullReferenceException(string.Format("Unable to locate framework install path '{0}' in the registry.", "DirectoryPath"));
            }

            return installLocation;
        }

        /// <summary>
        /// Returns the path to where the database is stored, which is read off the registry.
        /// </summary>
        /// <returns>A string object with the repository path.</returns>
        /// <exception cref="System.NullReferenceException">Throw when unable to locate the repository path file in the registry.</exception>
        public static string GetFrameworkRepositoryPath()
        {
            string frameworkRepositoryPath;
            using (RegistryKey platformKey = StoreFrontRegistry.GetPlatformKey(false))
            {
                // If the FrameworkControllerData subkey is missing, frameworkKey is null and the
                // result depends on how GetProperty handles a null key.
                using (RegistryKey frameworkKey = platformKey.OpenSubKey("FrameworkControllerData", false))
                {
                    frameworkRepositoryPath = StoreFrontRegistry.GetProperty(frameworkKey, "DirectoryPath") as string;
                }
            }

            if (null == frameworkRepositoryPath)
            {
                throw new NullReferenceException(string.Format("Unable to locate framework repository path '{0}' in the registry.", "DirectoryPath"));
            }

            return frameworkRepositoryPath;
        }

        /// <summary>
        /// Reads the lookup Registry values with the underlying values set, which is used for preserving data in the registry
        /// </summary>
        /// <param name="lookup">The lookup of RegistryLookupEntries reflecting the registry keys and their underlying values</param>
        internal static void ReadRegistryValues(PreserveRegistryLookup lookup)
        {
            foreach (PreserveRegistryLookupEntry entry in lookup)
            {
                using (RegistryKey regkey = Registry.LocalMachine.OpenSubKey(entry.RegistryKey))
                {
                    if (regkey != null)
                    {
                        // Reading the registry value
                        entry.Value = StoreFrontRegistry.GetProperty(regkey, entry.Name) as string;
                    }
                }
            }
        }

        /// <summary>
        /// Write the lookup registry values set in the registry, which is used for restoring data in the registry
        /// </summary>
        /// <param name="lookup">Lookup with all the registry values set and the keys with their underlying values</param>
        internal static void WriteRegistryValues(PreserveRegistryLookup lookup)
        {
            // Writes run in lookup order; keys that no longer exist are skipped silently by
            // WriteRegistryValue.
            foreach (PreserveRegistryLookupEntry entry in lookup)
            {
                // Restoring the value in Registry
                WriteRegistryValue(entry.RegistryKey, entry.Name, entry.Value);
            }
        }

        /// <summary>
        /// Write the registry value given in the registry, which is used for restoring data in the registry
        /// </summary>
        /// <param name="registryKey">Regitry Key path</param>
        /// <param name="name">The name of entry that needs to be registry</param>
        /// <param name="registryValue">value of the entry that needs to be written in registry</param>
        internal static void WriteRegistryValue(string registryKey, string name, string registryValue)
        {
            // Opens the key writable and never creates it, so a value under a missing key is
            // dropped.
            using (RegistryKey regkey = Registry.LocalMachine.OpenSubKey(registryKey, true))
            {
                if (regkey != null)
                {
                    // Restoring the value in Registry
                    StoreFrontRegistry.SetProperty(regkey, name, registryValue);
                }
            }
        }
    }
}
