namespace Obrotro.DeliveryServices.InstallController.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Microsoft.Win32;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// Finds what holds the installed product's files and folders (under the platform registry's InstallDir),
    /// so that an upgrade can say what blocks it. Without an installed product nothing is in use.
    /// </summary>
    public static class DetectLockedResources
    {
        /// <summary>Calls back with each process that holds a file under the install folder.</summary>
        public static void FindProcessesUsingStoreFrontFiles(Action<Process> processFound, Action<string> tracer)
        {
            var installDir = GetInstallDir(tracer);
            if (installDir != null)
            {
                Win32Api.GetLockingProcesses(installDir).ForEach(processFound);
            }
        }

        /// <summary>The install folder and its subfolders that are in use.</summary>
        public static string[] FindStoreFrontFoldersInUse(Action<string> tracer)
        {
            var installDir = GetInstallDir(tracer);
            return installDir == null
                ? new string[0]
                : FindFoldersInUse(tracer, new[] { installDir }.Concat(Directory.GetDirectories(installDir, "*", SearchOption.AllDirectories)).ToArray());
        }

        /// <summary>
        /// The folders that can't be renamed (renamed and renamed back): the system refuses that while a
        /// process holds the folder (its working folder or a file open in it).
        /// </summary>
        public static string[] FindFoldersInUse(Action<string> tracer, params string[] folders)
        {
            var inUse = new List<string>();
            foreach (var folder in folders.Where(Directory.Exists))
            {
                var probe = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + ".inuse";
                try
                {
                    Directory.Move(folder, probe);
                    Directory.Move(probe, folder);
                }
                catch (Exception ex)
                {
                    tracer(string.Format("[DetectLockedResources::FindFoldersInUse] '{0}' is in use: {1}", folder, ex.Message));
                    inUse.Add(folder);
                }
            }

            return inUse.ToArray();
        }

        public static bool IsMmcProcess(Process process)
        {
            return string.Equals(process.ProcessName, "mmc", StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsPowershellProcess(Process process)
        {
            return new[] { "powershell", "powershell_ise", "pwsh" }.Contains(process.ProcessName, StringComparer.OrdinalIgnoreCase);
        }

        private static string GetInstallDir(Action<string> tracer)
        {
            using (RegistryKey platformKey = StoreFrontRegistry.GetPlatformKey(false))
            {
                var installDir = platformKey == null ? null : StoreFrontRegistry.GetProperty(platformKey, DSRegistry.InstallDirValueName) as string;
                if (string.IsNullOrEmpty(installDir) || !Directory.Exists(installDir))
                {
                    tracer("[DetectLockedResources] No installed product found");
                    return null;
                }

                return installDir;
            }
        }
    }
}
