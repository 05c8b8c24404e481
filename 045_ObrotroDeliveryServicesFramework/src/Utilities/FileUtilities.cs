using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Microsoft.Win32.SafeHandles;

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    /// <summary>
    /// File Utilities class.
    /// </summary>
    /// <remarks>We want File operations to be resilient (retry on failure) but still faithful to the underlying implementation.</remarks>
    public static class FileUtilities
    {
        /// <summary>
        /// The number of times we will retry to acquire exclusive access before giving up.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Managed intentionally")]
        public const int ExclusiveAccessRetriesCount = 10;
        /// <summary>
        /// The duration that we will sleep between subsequent retries of the Exclusive Access check.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields", Justification = "Managed intentionally")]
        public const int ExclusiveAccessRetryInterval = 100; // milliseconds



        /// <summary>
        /// Traces folder content.
        /// </summary>
        /// <param name="folderName">The folder to trace.</param>
        public static void TraceFolderContents(string folderName)
        {
            // Trace out the folder contents.
            TraceLine("Contents of folder '{0}':", folderName);

            // Any failure while listing, such as a missing folder or denied access, is traced
            // rather than thrown, so this method never fails its caller.
            try
            {
                DirectoryInfo folderInfo = new DirectoryInfo(folderName);

                // Only the top level is listed; subfolders are named but their contents are not
                // traced.
                foreach (FileInfo fileInfo in folderInfo.GetFiles())
                {
                    TraceLine("  File '{0}' exists.", fileInfo.Name);
                }

                foreach (DirectoryInfo dirInfo in folderInfo.GetDirectories())
                {
                    TraceLine("  Subfolder '{0}' exists.", dirInfo.Name);
                }

                TraceLine("End of folder contents");
            }
            catch (Exception ex)
            {
                TraceLine("Unable to list folder contents: {0}", ex);
            }
        }

        /// <summary>
        /// Checks to see if a folder is empty.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <returns>Whether the folder contains anything.</returns>
        public static bool DoesFolderContainAnything(string folderName)
        {
            DirectoryInfo folderInfo = new DirectoryInfo(folderName);

            // A missing folder makes IsEmpty throw DirectoryNotFoundException rather than return
            // false.
            return !folderInfo.IsEmpty();
        }

        /// <summary>
        /// Checks whether a folder is empty.
        /// </summary>
        /// <param name="directory">Name of the folder.</param>
        /// <returns>Whether the folder contains anything.</returns>
        public static bool IsEmpty(this DirectoryInfo directory)
        {
            // Subfolders are checked first, so a folder holding only empty subfolders still counts
            // as not empty.
            return directory.GetDirectories().Length == 0 &&
                   directory.GetFiles().Length == 0;
        }

        /// <summary>
        /// Safely deletes a file. Does nothing if the file does not exist.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public static void SafeDelete(string fileName)
        {
            // Between this check and the delete the file can vanish or be recreated; the delete
            // does not retry.
            if (File.Exists(fileName))
            {

                // Remove the read-only flag so that the file can be deleted.
                SetWriteable(fileName);

                // Now we can safely delete the file.
                File.Delete(fileName);
            }
            else
            {
                TraceLine("No need to delete file '{0}' as it does not exist.", fileName);
            }
        }
        /// <summary>
        /// Makes a file writable.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public static void SetWriteable(string fileName)
        {
            FileAttributes attributes = File.GetAttributes(fileName);
            // Only the ReadOnly bit is cleared; every other attribute such as Hidden or System is
            // written back unchanged.
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                TraceLine("Removing readonly flag from '{0}'", fileName);
                attributes = attributes & ~FileAttributes.ReadOnly;
                File.SetAttributes(fileName, attributes);
            }
        }

        /// <summary>
        /// Gets the file version given a file path.
        /// </summary>
        /// <param name="path">The path for the file.</param>
        /// <returns>The file version.</returns>
        public static Version GetFileVersion(string path)
        {
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
            // Built from the numeric file-version parts, not the product version or the version
            // string, so text suffixes are ignored. A file with no version resource gives 0.0.0.0.
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }

        /// <summary>
        /// Determines if the current user can obtain an exclusive access handle to the folder and all its children.
        /// </summary>
        /// <param name="folder">the folder</param>
        /// <param name="lockedFilePath">The locked file (or the folder itself, if any child folders are locked)</param>
        /// <returns>True if the user can obtain an exclusive handle to all the files.</returns>
        public static bool CanGetExclusiveAccess(DirectoryInfo folder, out string lockedFilePath)
        {
            lockedFilePath = null;
            // Files at each level are checked before recursing, and the first locked file stops
            // the whole walk.
            foreach (FileInfo fileInfo in folder.GetFiles())
            {
                if (!CanGetExclusiveAccess(fileInfo.FullName))
                {
                    lockedFilePath = fileInfo.FullName;
                    return false;
                }                
            }
            foreach (DirectoryInfo directoryInfo in folder.GetDirectories())
            {
                // The recursive call sets lockedFilePath to the locked file it found deep in the
                // tree, not to this folder.
                if (!CanGetExclusiveAccess(directoryInfo, out lockedFilePath))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines if the currently logged on user can open the file in exclusive mode.
        /// </summary>
        /// <param name="fileName">the full path to the file</param>
        /// <returns>True if the user can obtain read/write access exclusively.</returns>
        public static bool CanGetExclusiveAccess(string fileName)
        {
            // One first try plus up to 10 retries gives at most 11 attempts.
            int numTries = ExclusiveAccessRetriesCount;

            // first attempt
            bool gotAccess = TryCanGetExclusiveAccess(fileName);
            int duration = ExclusiveAccessRetryInterval; // milliseconds

            // probably has someone else has it opened - spin and retry to block until available.
            while (!gotAccess && numTries-- > 0)
            {
                TraceLine("Retrying exclusive access to {0}", fileName);

                System.Threading.Thread.Sleep(duration);
                gotAccess = TryCanGetExclusiveAccess(fileName);

                // Sleeps run 100, 200, 400 and so on up to 51200 ms, about 102 seconds in all
                // before giving up.
                duration *= 2;  // Exponential backoff
            } // while

            return gotAccess;
        }

        /// <summary>
        /// Try to get a write exclusive handle on the file. (no retries)
        /// </summary>
        /// <param name="fileName">the full path to the file</param>
        /// <returns>true iff we could get exclusive access</returns>
        static bool TryCanGetExclusiveAccess(string fileName)
        {

            // Asking for read/write access with no sharing fails while any other handle is open.
            // It also fails when the file does not exist, so a missing file reads as locked.
            using (SafeFileHandle handle = Win32Api.CreateFile(
                fileName,
                FileAccess.ReadWrite,
                FileShare.None, //exclusive
                0, // default
                FileMode.Open, // the file must exist
                0u, // default
                IntPtr.Zero))
            {
                // the exclusive open will fail.
                return (!handle.IsInvalid);
            }
        }

        internal static void DeleteWithRetry(string dirName)
        {
            DeleteWithRetry(new DirectoryInfo(dirName));
        }

        internal static void DeleteWithRetry(DirectoryInfo dirInfo)
        {
            IOException lastIOException = null;

            // Delete the folder if it exists in case there is a folder with the same name which hasn't been deleted yet.
            if (dirInfo.Exists)
            {
                // The loop counts from 5 down to 0, giving up to 6 attempts with a fixed 100 ms
                // sleep after each failure.
                const int retries = 5;

                // Contents can be locked even though listing works
                for (int ctr = retries; ctr >= 0; ctr--)
                {
                    try
                    {
                        // A recursive delete can remove some children before it fails on a locked
                        // one, so each retry starts from a smaller tree.
                        dirInfo.Delete(true);
                        // A later success clears the earlier failure, so only the last attempt
                        // decides whether this throws.
                        lastIOException = null;
                    }
                    catch (IOException ex)
                    {
                        lastIOException = ex;
                        TraceLine("Exception {0} attempting to delete folder '{1}', retrying", ex.Message, dirInfo.FullName);
                        System.Threading.Thread.Sleep(ExclusiveAccessRetryInterval);
                    }
                    // Refresh is needed because DirectoryInfo caches Exists, and the stale value
                    // would never show the deletion.
                    dirInfo.Refresh();
                    if (!dirInfo.Exists)
                    {
                        break;
                    }
                }
            }
            // The folder is not checked again after the loop; only a failed last attempt throws. A
            // missing folder is not an error. Other exception types, such as access denied, are
            // not caught here and surface at once.
            if (lastIOException != null)
            {
                // The path is added to the message because the inner IOException does not always
                // name the folder.
                throw new IOException(String.Format("{0}: {1}", lastIOException.Message, dirInfo.FullName), lastIOException);
            }
        }
        
        /// <summary>
        /// Waits for folder to delete on last IO hanlde close.
        /// </summary>
        /// <param name="folderPath">The folder path which will be deleted.</param>
        public static void WaitForFolderToDisappear(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                // Null and empty are both rejected with ArgumentOutOfRangeException, unlike the
                // DirectoryInfo overload, which throws ArgumentNullException.
                throw new ArgumentOutOfRangeException("folderPath");
            }
            WaitForFolderToDisappear(new DirectoryInfo(folderPath));
        }

        /// <summary>
        /// Waits for folder to delete on last IO hanlde close.
        /// </summary>
        /// <param name="folder">The folder path which will be deleted.</param>
        public static void WaitForFolderToDisappear(System.IO.DirectoryInfo folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            // we will wait a max of 10 seconds for the folder to disappear
            for (int i = 0; i < 20; i++)
            {
                folder.Refresh();
                if (!folder.Exists)
                {
                    break;
                }

                Trace.WriteLine(string.Format("[FileUtilities::WaitForFolderToDisappear] Waiting {0} ms for folder \"{1}\" to disappear after being marked for deletion.", 500, folder.FullName));
                System.Threading.Thread.Sleep(500);                
            }         
            folder.Refresh();
            if (folder.Exists)
            {
                Trace.WriteLine(string.Format("[FileUtilities::WaitForFolderToDisappear] The folder \"{0}\" has been marked for deletion but appears to still have handles locking it preventing its removal.", folder.FullName));
            }
            else
            {
                Trace.WriteLine(string.Format("[FileUtilities::WaitForFolderToDisappear] The folder \"{0}\" has been deleted.", folder.FullName));
            }
        }
        /// <summary>
        /// A shim around Trace.WriteLine for formatted trace lines.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">The arguments.</param>
        static void TraceLine([Localizable(false)] string format, params object[] args)
        {
            // With no args this still runs String.Format, so a message containing braces throws
            // FormatException.
            Trace.WriteLine(String.Format(format, args));
        }
    }
}
