/*
 * Copies one installer file into a subfolder of the install directory's "Receiver Clients" folder,
 * then records the file's relative path in a framework property. The engine entry point reads the
 * source file, target folder and property name from the engine's property store. It passes them to
 * the private worker and writes the worker's result back under the failure key. That result is
 * null on success and a message otherwise. The worker checks the source, prepares the target,
 * copies with overwrite, then sets and saves the framework property, with the registry closed in
 * its finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.Core;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    public static class CopyInstallerFile
    {
        #region properties
        public const string SourceFilePropertyKey = "CopyInstallerFile.SourceFile";
        public const string TargetFolderPropertyKey = "CopyInstallerFile.TargetFolder";
        public const string FrameworkPropertyNamePropertyKey = "CopyInstallerFile.FrameworkProperty";

        public const string FailurePropertyKey = "CopyInstallerFile.Failure";
        #endregion

        public static void Copy(Engine engine)
        {
            var sourceFile = engine.PropertyStore[SourceFilePropertyKey];
            var targetFolder = engine.PropertyStore[TargetFolderPropertyKey];
            var frameworkProperty = engine.PropertyStore[FrameworkPropertyNamePropertyKey];
            var error = Copy(sourceFile, targetFolder, frameworkProperty);
            engine.PropertyStore[FailurePropertyKey] = error;
        }

        /// <summary>
        /// Example: targetFolder "X" and source "...\a.msi" copy to InstallDir\Receiver
        /// Clients\X\a.msi and set the property to "X\a.msi". Exceptions are caught and returned as
        /// their message, never thrown.
        /// </summary>
        private static string Copy(string source, string targetFolder, string frameworkProperty)
        {
            string reason = null;
            FileInfo sFI = new FileInfo(source);
            // A missing source returns here, before the registry is opened, so the finally block
            // and its Close call are not reached.
            if (!sFI.Exists)
            {
                reason = string.Format("No such file '{0}'", source);
                CxmiLog.Instance.Write(LogCategory.Error, "[CopyInstallerFile::Copy] {0}", reason);
                return reason;
            }
            try
            {
                var dsRegistry = DSRegistry.GetRegistry();
                var entRoot =  dsRegistry.Path.InstallDir;
                DirectoryInfo tDI = new DirectoryInfo(string.Format(@"{0}\Receiver Clients\{1}", entRoot, targetFolder));
                if (!tDI.Exists)
                {
                    CxmiLog.Instance.Write(LogCategory.Info, "[CopyInstallerFile::Copy] Creating folder '{0}'", tDI.FullName);
                    tDI.Create();
                }
                var tFilePath = Path.Combine(tDI.FullName, sFI.Name);
                FileInfo tFI = new FileInfo(tFilePath);
                if (tFI.Exists)
                {
                    CxmiLog.Instance.Write(LogCategory.Warning,
                        "[CopyInstallerFile::Copy] Target file exists, attempting to overwrite '{0}'", tFI.FullName);
                    // The read-only flag is cleared first because overwriting a read-only file
                    // with CopyTo throws UnauthorizedAccessException.
                    if (tFI.IsReadOnly)
                    {
                        CxmiLog.Instance.Write(LogCategory.Warning,
                            "[CopyInstallerFile::Copy] Target file marked readonly, attempting to reset");
                        tFI.IsReadOnly = false;
                    }
                }
                CxmiLog.Instance.Write(LogCategory.Info, "[CopyInstallerFile::Copy] Copying '{0}' to '{1}'", sFI.FullName, tFI.FullName);
                sFI.CopyTo(tFI.FullName, true);
                // FileInfo caches attributes, so Refresh is needed to see the copied file's
                // attributes. The copy keeps the source's read-only flag, which is cleared again
                // here.
                tFI.Refresh();
                if (tFI.IsReadOnly)
                {
                    tFI.IsReadOnly = false;
                }

                var valueToSet = string.Format(@"{0}\{1}", targetFolder, sFI.Name);
                CxmiLog.Instance.Write(LogCategory.Info, "[CopyInstallerFile::Copy] Setting framework property '{0}' to '{1}'", frameworkProperty, valueToSet);
                dsRegistry.FrameworkController.SetFrameworkProperty(frameworkProperty, valueToSet);
                dsRegistry.FrameworkController.Save();
            }
            catch (Exception e)
            {
                CxmiLog.Instance.Write(LogCategory.Error, "[CopyInstallerFile::Copy] Exception caught attempting to copy '{0}' to '{1}':{2}{3}{4}{5}",
                    source, targetFolder, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
                // Only the message is returned to the caller; the full stack trace goes only to
                // the log.
                reason = e.Message;
            }
            finally
            {
                // Close runs both after success and after a caught exception.
                DSRegistry.Close();
            }

            return reason;
        }
    }
}
