/*
 * Walks a FolderDTO metadata tree in step with a directory tree on disk to install, check or
 * remove a feature's files. The copy path recreates each listed folder under the application
 * folder and copies each listed file from the template folder. It appends every copied file and
 * newly created folder to the caller's collections, so those items can be traced or rolled back.
 * The check path deletes nothing: it confirms that every listed file present on disk can be opened
 * exclusively. The delete path removes listed files, then child folders, then the folder itself.
 * Check and delete match manifest names to disk entries case-insensitively through the two map
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Framework.Utilities.Exceptions;
using FileDTO = Obrotro.DeliveryServices.Framework.Install.Metadata.FileDTO;
using FolderDTO = Obrotro.DeliveryServices.Framework.Install.Metadata.FolderDTO;

namespace Obrotro.DeliveryServices.Framework.Install.Metadata
{
    /// <summary>
    /// Extension methods over FolderDTO, where each node's Files and Folders arrays name what
    /// belongs at that level and either array may be null.
    /// </summary>
    public static class FolderDTOExtensions
    {
        /// <summary>
        /// Same as the overload below with overwrite set to false, so any listed file already
        /// present at the destination stops the copy.
        /// </summary>
        public static void CopyTemplateFiles(this FolderDTO templateFiles, DirectoryInfo templateFolder, DirectoryInfo applicationPath, ICollection<string> copiedFiles, ICollection<string> createdFolders)
        {
            TraceLine("CopyTemplateFiles Attempting to install files and folders for feature to {0}", applicationPath);
            try
            {
                RecurseCopy(templateFolder, applicationPath, templateFiles, copiedFiles, createdFolders, false);
                TraceLine("CopyTemplateFiles completed");
            }
            catch (Exception e)
            {
                TraceLine("CopyTemplateFiles failed: {0}", e);
                // Every failure, including the FileOverwriteException raised for an existing file,
                // reaches the caller as the inner exception of a TemplateFileCopyException. Files
                // copied and folders created before the failure stay on disk and remain in
                // copiedFiles and createdFolders.
                throw new TemplateFileCopyException(e);
            }
        }

        /// <summary>
        /// With overwrite true, existing destination files are replaced instead of raising
        /// FileOverwriteException.
        /// </summary>
        public static void CopyTemplateFiles(this FolderDTO templateFiles, DirectoryInfo templateFolder, DirectoryInfo applicationPath, ICollection<string> copiedFiles, ICollection<string> createdFolders, bool overwrite)
        {
            TraceLine("CopyTemplateFiles Attempting to install files and folders for feature to {0}", applicationPath);
            try
            {
                RecurseCopy(templateFolder, applicationPath, templateFiles, copiedFiles, createdFolders, overwrite);
                TraceLine("CopyTemplateFiles completed");
            }
            catch (Exception e)
            {
                TraceLine("CopyTemplateFiles failed: {0}", e);
                throw new TemplateFileCopyException(e);
            }
        }

        /// <summary>
        /// Removes the various items listed inside the folder metadata specified. If the
        /// contents of a folder cannot be removed and throwExceptions is set to false, a 
        /// warning will be logged but no exception thrown. 
        /// </summary>
        /// <param name="templateFiles">Metadata</param>
        /// <param name="applicationPath">The folder to remove</param>
        /// <param name="throwExceptions">overall behavior regarding exceptions</param>
        public static void RemoveFeatureFiles(this FolderDTO templateFiles, string applicationPath, bool throwExceptions)
        {
            TraceLine("RemoveFeatureFiles called for folder '{0}' throwExceptions({1})", applicationPath, throwExceptions);

            // The folder is not checked for existence here; RecurseDelete handles a missing or
            // unreadable folder according to throwExceptions.
            var dir = new DirectoryInfo(applicationPath);
            RecurseDelete(dir, templateFiles, throwExceptions);

            TraceLine("RemoveFeatureFiles completed");
        }

        /// <summary>
        /// Throws CannotGetExclusiveAccessException for the first listed file that cannot be opened
        /// exclusively, before anything is removed.
        /// </summary>
        public static void CheckFeatureFilesCanBeDeleted(this FolderDTO templateFiles, string applicationPath)
        {
            TraceLine("CheckFeatureFilesCanBeDeleted called for folder '{0}'", applicationPath);
            var dir = new DirectoryInfo(applicationPath);
            CheckFeatureFilesCanBeDeleted(dir, templateFiles);
            TraceLine("CheckFeatureFilesCanBeDeleted completed");
        }

        /// <summary>
        /// Traverses the folder metadata tree copying each item (either a file or a folder) from a source location to a corresponding
        /// location under a target folder.
        /// </summary>
        /// <param name="source">Folder which everything is copied from</param>
        /// <param name="target">Folder which everything is copied to</param>
        /// <param name="folder">The folder to iterate over and enact any required changes</param>
        /// <param name="copiedFiles">List with files successfully copied</param>
        /// <param name="createdFolders">List with folders created</param>
        private static void RecurseCopy(DirectoryInfo source, DirectoryInfo target, FolderDTO folder, ICollection<string> copiedFiles, ICollection<string> createdFolders, bool overwrite)
        {
            // Files at this level are handled before subfolders, so each entry in createdFolders
            // appears before any folder created beneath it.
            if (folder.Files != null)
            {
                foreach (FileDTO projectFile in folder.Files)
                {
                    var sourceFile = Path.Combine(source.FullName, projectFile.Name);
                    var destFile = Path.Combine(target.FullName, projectFile.Name);
                    // Example: with overwrite false, a missing destination is copied and an
                    // existing one throws, ending the whole walk; with overwrite true, both cases
                    // copy.
                    if (!File.Exists(destFile) || overwrite)
                    {
                        TraceLine("Attemping copy from '{0}' to '{1}'", sourceFile, destFile);
                        // Passing true is required for the overwrite case, since the existence
                        // decision was already made by the test above.
                        File.Copy(sourceFile, destFile, true);
                        // The copied file is made writeable before it is recorded, so it can later
                        // be replaced or deleted.
                        FileUtilities.SetWriteable(destFile);
                        copiedFiles.Add(destFile);
                    }
                    else
                    {
                        var errorMessage = String.Format("File '{0}' already exists (attempted to copy from '{1}')", destFile, sourceFile);
                        throw new FileOverwriteException(errorMessage) { SourceFile = sourceFile, TargetFile = destFile };
                    }
                }
            }

            if (folder.Folders != null)
            {
                foreach (FolderDTO templateFolder in folder.Folders)
                {
                    // does the source location exist?
                    var sourceFolder = new DirectoryInfo(Path.Combine(source.FullName, templateFolder.Name));
                    // A missing source folder is only traced, and recursion continues. The target
                    // folder is still created, but any file listed beneath it then fails in
                    // File.Copy because its source path does not exist.
                    if (!sourceFolder.Exists)
                    {
                        TraceLine("Metadata folder found with no matching template source folder '{0}'", sourceFolder);
                    }

                    // does the destination location exist?
                    var targetFolder = new DirectoryInfo(Path.Combine(target.FullName, templateFolder.Name));
                    if (!targetFolder.Exists)
                    {
                        TraceLine("Creating currently non existant folder '{0}'", targetFolder.FullName);
                        targetFolder.Create();
                        // Only folders created by this walk are recorded; target folders that
                        // already existed are left out of createdFolders.
                        createdFolders.Add(targetFolder.FullName);
                    }

                    // recurse into next folder
                    RecurseCopy(sourceFolder, targetFolder, templateFolder, copiedFiles, createdFolders, overwrite);
                }
            }
        }

        private static void CheckFeatureFilesCanBeDeleted(DirectoryInfo folder, FolderDTO manifestFolder)
        {
            try
            {
                // Refresh discards cached state so Exists reflects the disk now. A missing folder
                // means there is nothing to delete, so it passes the check.
                folder.Refresh();
                if (!folder.Exists)
                {
                    TraceLine("CheckFeatureFilesCanBeDeleted called for missing folder '{0}', ignoring", folder.FullName);
                    return;
                }

                TraceLine("CheckFeatureFilesCanBeDeleted called for folder '{0}'", folder.FullName);

                if (manifestFolder.Files != null)
                {
                    // ********* IMPORTANT - WE ARE IGNORING CASE FOR THESE FOLDER/FILE NAMES ********* 
                    Dictionary<string, FileInfo> files = FolderDTOExtensions.MakeShortNameToFileInfoMap(folder);
                    TraceLine("Manifest folder has {0} files.", manifestFolder.Files.Length);
                    foreach (FileDTO file in manifestFolder.Files)
                    {
                        FileInfo fi;
                        // Manifest files not found on disk are skipped without comment; only files
                        // that exist are tested.
                        if (files.TryGetValue(file.Name, out fi))
                        {
                            // test the file can be marked for removal
                            TraceLine("Checking exclusive access can be acquired for file '{0}'", fi.FullName);
                            if (!FileUtilities.CanGetExclusiveAccess(fi.FullName))
                            {
                                TraceLine("Exclusive access cannot be acquired for file '{0}'", fi.FullName);
                                // Locking processes are looked up for the containing folder, not
                                // the single file, so the list may name processes that hold other
                                // files in that folder.
                                List<Process> lockingProcessesObj = Win32Api.GetLockingProcesses(new string[] { folder.FullName });
                                if (lockingProcessesObj.Count > 0)
                                {
                                    TraceLine("************************List of locking processes********************************");
                                    TraceLine("The files under the folder:'{0}' are being held by the following processes:", folder.FullName);
                                    for (int i = 0; i < lockingProcessesObj.Count; i++)
                                    {
                                        string processName = lockingProcessesObj[i].ProcessName;
                                        string processPath = lockingProcessesObj[i].MainModule.FileName;
                                        string processWindowTitle = String.IsNullOrEmpty(lockingProcessesObj[i].MainWindowTitle) ? "No Title" : lockingProcessesObj[i].MainWindowTitle;
                                        int processId = lockingProcessesObj[i].Id;
                                        int processSessionId = lockingProcessesObj[i].SessionId;

                                        Trace.WriteLine(String.Format("Process details:Name:{0},File Path:{1},Title:{2},Process Id:{3},Session Id:{4}", processName, processPath, processWindowTitle, processId, processSessionId));
                                    
                                    }
                                    TraceLine("To ensure a smooth uninstallation/upgrade, please shut down the above processes and re-run the installer.");
                                    TraceLine("*****************************************************************************");
                                }
                                // The exception is thrown whether or not any locking process was
                                // found, and it ends the check at the first file that cannot be
                                // locked.
                                throw new CannotGetExclusiveAccessException { FileName = fi.FullName };
                            }
                            TraceLine("Exclusive access can be acquired for file '{0}'", fi.FullName);
                        }
                    }
                }

                if (manifestFolder.Folders != null)
                {
                    // ********* IMPORTANT - WE ARE IGNORING CASE FOR THESE FOLDER/FILE NAMES ********* 
                    Dictionary<string, DirectoryInfo> folders = FolderDTOExtensions.MakeShortNameToDirectoryInfoMap(folder);
                    foreach (FolderDTO manifestChildFolder in manifestFolder.Folders)
                    {
                        DirectoryInfo di;
                        if (folders.TryGetValue(manifestChildFolder.Name, out di))
                        {
                            CheckFeatureFilesCanBeDeleted(di, manifestChildFolder);
                        }
                    }
                }
            }
            catch (CannotGetExclusiveAccessException)
            {
                // Rethrown unchanged so the FileName set at the deepest level survives, instead of
                // being rewrapped by the catch below at every level of recursion.
                throw;
            }
            catch (Exception e)
            {
                // Other errors, such as failing to list the folder, are wrapped once with the
                // folder where they occurred. Outer recursion levels then pass the result through
                // the clause above.
                throw new CannotGetExclusiveAccessException(String.Empty, e) { FolderName = folder.FullName };
            }
        }

        /// <summary>
        /// Files are deleted before child folders, and child folders before the folder itself, so a
        /// folder holding only manifest items is empty by the time its own deletion is decided.
        /// </summary>
        private static void RecurseDelete(DirectoryInfo folder, FolderDTO manifestFolder, bool throwExceptions)
        {
            try
            {
                folder.Refresh();
                TraceLine("RecurseDelete called for folder '{0}'", folder.FullName);

                if (manifestFolder.Files != null)
                {
                    // ********* IMPORTANT - WE ARE IGNORING CASE FOR THESE FOLDER/FILE NAMES ********* 
                    Dictionary<string, FileInfo> files = FolderDTOExtensions.MakeShortNameToFileInfoMap(folder);
                    TraceLine("Manifest folder has {0} files.", manifestFolder.Files.Length);
                    foreach (FileDTO file in manifestFolder.Files)
                    {
                        FileInfo fi;
                        if (files.TryGetValue(file.Name, out fi))
                        {
                            try
                            {
                                TraceLine("Attempting to delete file '{0}'", fi.FullName);
                                FileUtilities.SafeDelete(fi.FullName);
                            }
                            catch (Exception e)
                            {
                                TraceLine("Failed to delete file '{0}' due to exception {1}", fi.FullName, e);
                                // With throwExceptions false, a failed file delete is logged and
                                // the loop moves on to the next file. With true, the outer catch
                                // logs it again and rethrows.
                                if (throwExceptions)
                                {
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            TraceLine("Manifest lists file called '{0}' which does not appear to be on disk! Skipping.", file.Name);
                        }
                    }
                }

                TraceLine("RecurseDelete files removal stage complete for '{0}'", folder.FullName);

                TraceLine("RecurseDelete folder removal stage for '{0}'", folder.FullName);
                if (manifestFolder.Folders != null)
                {
                    // ********* IMPORTANT - WE ARE IGNORING CASE FOR THESE FOLDER/FILE NAMES ********* 
                    TraceLine("RecurseDelete is removing {0} folders listed in manifest", manifestFolder.Folders.Length);
                    Dictionary<string, DirectoryInfo> folders = FolderDTOExtensions.MakeShortNameToDirectoryInfoMap(folder);
                    foreach (FolderDTO manifestChildFolder in manifestFolder.Folders)
                    {
                        DirectoryInfo di;
                        // Listed child folders missing from disk are skipped. Unlisted child
                        // folders are never entered, but they still count as content in the test
                        // below.
                        if (folders.TryGetValue(manifestChildFolder.Name, out di))
                        {
                            RecurseDelete(di, manifestChildFolder, throwExceptions);
                        }
                    }
                }

                // Example: a folder left holding one unlisted file is kept when Replicate is
                // false. When Replicate is true, it is deleted along with that file, because the
                // recursive delete below removes everything.
                if (FileUtilities.DoesFolderContainAnything(folder.FullName) && !manifestFolder.Replicate)
                {
                    TraceLine("Folder or files exist under '{0}' NOT deleting folder.", folder.FullName);
                    FileUtilities.TraceFolderContents(folder.FullName);
                }
                else
                {
                    try
                    {
                        TraceLine("Deleting folder on disk '{0}'", folder.FullName);
                        if (manifestFolder.Replicate)
                        {
                            folder.Delete(true);
                        }
                        else
                        {
                            // The non-recursive delete is reached only when Replicate is false, so
                            // the folder was found empty by the test above.
                            folder.Delete();
                        }

                        // Returning only after the folder has gone from disk lets the parent's
                        // emptiness test see it as absent.
                        FileUtilities.WaitForFolderToDisappear(folder);
                    }
                    catch (Exception e)
                    {
                        TraceLine("Failed to delete folder '{0}' due to exception {1}", folder.FullName, e);
                        FileUtilities.TraceFolderContents(folder.FullName);
                        if (throwExceptions)
                        {
                            throw;
                        }
                    }
                }

                TraceLine("RecurseDelete folder removal complete for '{0}'", folder.FullName);
            }
            catch (Exception e)
            {
                TraceLine("RecurseDelete for folder '{0}' caught exception: {1}", folder.FullName, e);
                if (throwExceptions)
                {
                    throw;
                }
            }
        }

        private static Dictionary<string, FileInfo> MakeShortNameToFileInfoMap(DirectoryInfo folder)
        {
            FileInfo[] currentFiles = folder.GetFiles();
            // Lookups ignore case, so a manifest entry named "Web.config" matches "web.config" on
            // disk. Two disk names differing only in case make Add throw ArgumentException.
            var files = new Dictionary<string, FileInfo>(StringComparer.InvariantCultureIgnoreCase);
            foreach (FileInfo fileInfo in currentFiles)
            {
                files.Add(fileInfo.Name, fileInfo);
            }

            return files;
        }

        private static Dictionary<string, DirectoryInfo> MakeShortNameToDirectoryInfoMap(DirectoryInfo folder)
        {
            var folders = new Dictionary<string, DirectoryInfo>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var directoryInfo in folder.GetDirectories())
            {
                folders.Add(directoryInfo.Name, directoryInfo);
            }

            return folders;
        }

        /// <summary>
        /// Every message goes through String.Format even when no arguments are passed, so a literal
        /// brace in a format string must be doubled.
        /// </summary>
        private static void TraceLine(string format, params object[] args)
        {
            Trace.WriteLine(String.Format(format, args));
        }
    }
}
