/*
 * Clears the read-only attribute on files under an instance's customization folders.
 * ProcessInstance resolves the instance's DeployFolder and picks its immediate subdirectories
 * named contrib, custom, customweb or plugins, in any letter case. It then visits every file
 * beneath them at any depth. A failed attribute change is logged as a warning and processing
 * continues. A missing or invalid DeployFolder ends processing with an error log.
 */
namespace Obrotro.DeliveryServices.Install.Trolley.Tasks.WebReceiverCustomFiles
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Cxmi.Common;

    public class WebReceiverCustomFileReadOnlyAttributeRemover
    {
        /// <summary>
        /// Case-insensitive, so a folder named Custom or PLUGINS matches; only direct children of
        /// DeployFolder are compared.
        /// </summary>
        private static readonly HashSet<string> BackupDirectories = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "contrib", "custom", "customweb", "plugins" };

        public void ProcessInstance(WebReceiverInstance instance)
        {
            CxmiLog.Instance.Write(LogCategory.Info, "[WebReceiverCustomFileReadOnlyAttributeRemover] Processing instance '{0}'", instance);

            DirectoryInfo directory;
            if (!TryGetDeployFolder(instance, out directory))
            {
                return;
            }

            // Exceptions from listing directories or files are not caught here and reach the
            // caller.
            var backupDirs = directory.GetDirectories().Where(dir => BackupDirectories.Contains(dir.Name));
            foreach (var backupDir in backupDirs)
            {
                foreach (var file in backupDir.GetFiles("*.*", SearchOption.AllDirectories))
                {
                    RemoveReadOnlyAttributeIfPresent(file);
                }
            }

            CxmiLog.Instance.Write(LogCategory.Info, "Completed processing instance '{0}'", instance);
        }

        private void RemoveReadOnlyAttributeIfPresent(FileInfo file)
        {
            // Only read-only files are changed; other files are left as they are.
            if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                CxmiLog.Instance.Write(LogCategory.Info, "[WebReceiverCustomFileReadOnlyAttributeRemover] File '{0}' is readonly; attempting to remove attribute.", file.FullName);
                try
                {
                    // Clears just the ReadOnly bit, so ReadOnly|Archive becomes Archive.
                    file.Attributes = file.Attributes & ~FileAttributes.ReadOnly;
                }
                catch (Exception ex)
                {
                    CxmiLog.Instance.Write(LogCategory.Warning, "[WebReceiverCustomFileReadOnlyAttributeRemover] Failed to remove readonly attribute on file '{0}'. This may cause an upgrade failure later. Exception: {1}", file.FullName, ex);
                }
            }
        }

        private bool TryGetDeployFolder(WebReceiverInstance instance, out DirectoryInfo directoryInfo)
        {
            directoryInfo = null;
            try
            {
                // The DirectoryInfo constructor throws for a null, empty or malformed path; that
                // is logged and reported as false.
                directoryInfo = new DirectoryInfo(instance.DeployFolder);
            }
            catch (Exception ex)
            {
                CxmiLog.Instance.Write(LogCategory.Error, "[WebReceiverCustomFileReadOnlyAttributeRemover] Exception thrown while attempting to get directory info for instance '{0}': {1}", instance, ex);
                return false;
            }

            if (!directoryInfo.Exists)
            {
                CxmiLog.Instance.Write(LogCategory.Error, "[WebReceiverCustomFileReadOnlyAttributeRemover] Error while attempting to get directory info for instance '{0}': DeployFolder directory does not exist", instance);
                return false;
            }

            return true;
        }
    }
}
