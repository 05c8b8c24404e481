/*
 * Folder tasks for the install engine, plus helpers that list folders and files and one that
 * writes a JSON error record. Each engine-facing method reads paths from the property store and
 * calls a private worker that returns null on success or a failure message. It then stores that
 * message under the failure key and "1" or "0" under the result key. SetDSErrorInfo collects an
 * exit code, log file, message and install mode from the property store. It writes them as JSON
 * beside the log file. Locked-folder detection is handed to a replaceable helper held in a static
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.Cxmi.Common;
using Obrotro.Cxmi.Core;

namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    public static class FilesystemFolder
    {
        #region properties
        public const string SourcePropertyKey = "FilesystemFolder.Source";
        public const string TargetPropertyKey = "FilesystemFolder.Target";

        public const string ResultPropertyKey = "FilesystemFolder.Result";
        public const string FailurePropertyKey = "FilesystemFolder.Failure";
        public const string SuccessPropertyValue = "1";
        public const string FailurePropertyValue = "0";
        #endregion

        /// <summary>
        /// Static and shared by every caller, so assigning a helper through the property changes
        /// what every later GetLockedFolders call uses.
        /// </summary>
        private static IFileystemFolderHelper fileystemFolderHelper = new FilesystemFolderHelper();

        /// <summary>
        /// helper for Folder related operations
        /// to extend or overwrite default behaviour
        /// </summary>
        public static IFileystemFolderHelper FileystemFolderHelper
        {
            get
            {
                return fileystemFolderHelper;
            }

            set
            {
                fileystemFolderHelper = value;
            }
        }


        #region Exists
        public static void Exists(Engine engine)
        {
            var source = engine.PropertyStore[SourcePropertyKey];
            // Only the result key is written here; the failure key is left untouched.
            // Directory.Exists also returns false when the path cannot be checked, not only when
            // it is absent.
            var result = System.IO.Directory.Exists(source) ? SuccessPropertyValue : FailurePropertyValue;
            engine.PropertyStore[ResultPropertyKey] = result;
        }
        #endregion

        #region rename
        public static void Rename(Engine engine)
        {
            var source = engine.PropertyStore[SourcePropertyKey];
            var target = engine.PropertyStore[TargetPropertyKey];
            var failure = Rename(source, target);
            engine.PropertyStore[FailurePropertyKey] = failure;
            // Result is derived only from the worker's message: null gives "1", anything else
            // gives "0".
            engine.PropertyStore[ResultPropertyKey] = (failure == null) ? SuccessPropertyValue : FailurePropertyValue;
        }

        /// <summary>
        /// Fails without touching disk if the source is missing or the target already exists.
        /// MoveTo errors, such as a move across volumes, are caught and returned as their message.
        /// </summary>
        private static string Rename(string source, string target)
        {
            string reason = null;
            var sourceDI = new DirectoryInfo(source);
            var targetDI = new DirectoryInfo(target);
            if (sourceDI.Exists == false)
            {
                reason = string.Format("No such folder '{0}'", source);
                CxmiLog.Instance.Write(LogCategory.Error, "[FilesystemFolder::Rename] {0}", reason);
                return reason;
            }
            if (targetDI.Exists == true)
            {
                reason = string.Format("Target folder already exists '{0}'", target);
                CxmiLog.Instance.Write(LogCategory.Error, "[FilesystemFolder::Rename] '{0}'", reason);
                return reason;
            }
            try
            {
                CxmiLog.Instance.Write(LogCategory.Info, "[FilesystemFolder::Rename] Renaming '{0}' to '{1}'", sourceDI.FullName, targetDI.FullName);
                sourceDI.MoveTo(targetDI.FullName);
            }
            catch (Exception e)
            {
                CxmiLog.Instance.Write(LogCategory.Error, "[FilesystemFolder::Rename] Exception caught attempting to rename '{0}' to '{1}':{2}{3}{4}{5}",
                    source, target, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
                reason = e.Message;
            }
            return reason;
        }
        #endregion

        #region save
        /// <summary>
        /// Only builds the record; no text is parsed.
        /// </summary>
        private static ErrorSF Parse(string message, string errorCode, string logFile, string installMode)
        {
            return new ErrorSF
            {
                Message = message,
                Code = errorCode,
                ErrorLogFile = logFile,
                InstallMode = installMode,
            };
        }
        /// <summary>
        /// The output path is the log file with its extension swapped, for example
        /// "C:\logs\setup.log" becomes "C:\logs\setup.json". The default "None" becomes "None.json"
        /// in the current directory. Null fields are omitted. Write errors are printed and logged
        /// as a warning, never rethrown.
        /// </summary>
        private static void Save(ErrorSF error)
        {
            try
            {
                var serializer = new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore,
                };
                var filePath = Path.ChangeExtension(error.ErrorLogFile, "json");
                using (var sw = new StreamWriter(filePath))
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    serializer.Serialize(writer, error);
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1);
                CxmiLog.Instance.Write(LogCategory.Warning, e1.Message);
            }
        }
        /// <summary>
        /// Any exception inside is logged as a warning, so this task always completes. It never
        /// writes results back to the property store.
        /// </summary>
        public static void SetDSErrorInfo(Engine engine)
        {
            CxmiLog.Instance.Write(LogCategory.Info, "SetDSErrorInfo Started...");
            try
            {
                // install mode, default is install, if upgrade one of these 
                // properties will be found
                // And finally default error properties will be found
                string logfile = "None";
                string mode = "Install";
                string exitCode = "1001";
                string malmsg = engine.PropertyStore["Strings.XenAppServerRolesDidNotInstall"];
                if (engine.PropertyStore.ContainsKey("ExitCode"))
                {
                    exitCode = engine.PropertyStore["ExitCode"];
                }
                CxmiLog.Instance.Write(LogCategory.Info, "ExitCode = {0}", exitCode);
                if (engine.PropertyStore.ContainsKey("MsiActions.MsiLogFilePath"))
                {
                    logfile = engine.PropertyStore["MsiActions.MsiLogFilePath"];
                }
                // With no MSI log path, the failure is treated as preinstall. The log comes from
                // the command-line argument and the message from the generic "Failure" key, while
                // the exit code stays "1001" unless "ExitCode" was set.
                if (logfile.Equals("None"))
                {
                    if (engine.PropertyStore.ContainsKey("CommandLineArgs.logfile"))
                    {
                        logfile = engine.PropertyStore["CommandLineArgs.logfile"];
                    }
                    if (engine.PropertyStore.ContainsKey("Failure"))
                    {
                        malmsg = engine.PropertyStore["Failure"];
                    }
                    mode = "preinstall";
                }
                else
                {

                    // In the MSI branch the MSI return code overrides any "ExitCode" value.
                    if (engine.PropertyStore.ContainsKey("MsiActions.MsiReturnCode"))
                    {
                        exitCode = engine.PropertyStore["MsiActions.MsiReturnCode"];
                    }
                    if (engine.PropertyStore.ContainsKey("MsiActions.MsiLogFilePath"))
                    {
                        logfile = engine.PropertyStore["MsiActions.MsiLogFilePath"];
                    }
                    else if (engine.PropertyStore.ContainsKey("CommandLineArgs.logfile"))
                    {
                        logfile = engine.PropertyStore["CommandLineArgs.logfile"];
                    }
                    if (engine.PropertyStore.ContainsKey("MsiActions.Failure"))
                    {
                        malmsg = engine.PropertyStore["MsiActions.Failure"];
                    }
                    if (engine.PropertyStore.ContainsKey("MsiActions.MsiInstallMode"))
                    {
                        mode = engine.PropertyStore["MsiActions.MsiInstallMode"];
                    }
                    // The comparison is case-insensitive through ToUpper. For an upgrade the
                    // upgrade string replaces any MSI failure message read above.
                    if (mode.ToUpper().Equals("UPGRADE"))
                    {
                        malmsg = engine.PropertyStore["Strings.ErrorOnUpgrade"];
                    }

                }
                CxmiLog.Instance.Write(LogCategory.Info, "Failure = {0}", malmsg);
                CxmiLog.Instance.Write(LogCategory.Info, "Logfile = {0}", logfile);
                CxmiLog.Instance.Write(LogCategory.Info, "MsiReturnCode = {0}", exitCode);
                CxmiLog.Instance.Write(LogCategory.Info, "install mode = {0}", mode);
                var error = Parse(malmsg, exitCode, logfile, mode);
                Save(error);
            }
            catch (Exception e)
            {
                CxmiLog.Instance.Write(LogCategory.Warning, "failure during setting  error info, exc = {0}", e.Message);
            }
            CxmiLog.Instance.Write(LogCategory.Info, "SetDSErrorInfo Completed.");
        }

        #endregion

        #region delete
        /// <summary>
        /// Deletes the folder named by the target key, recursively.
        /// </summary>
        public static void Delete(Engine engine)
        {
            var target = engine.PropertyStore[TargetPropertyKey];
            var failure = Delete(target);
            engine.PropertyStore[FailurePropertyKey] = failure;
            engine.PropertyStore[ResultPropertyKey] = (failure == null) ? SuccessPropertyValue : FailurePropertyValue;
        }
        private static string Delete(string target)
        {
            string reason = null;
            var targetDI = new DirectoryInfo(target);
            // A folder that is already absent counts as success: null is returned, so Result
            // becomes "1".
            if (targetDI.Exists == false)
            {
                CxmiLog.Instance.Write(LogCategory.Info, "[FilesystemFolder::Delete] Target folder not found, no action: '{0}'", target);
                return reason;
            }
            try
            {
                CxmiLog.Instance.Write(LogCategory.Info, "[FilesystemFolder::Delete] Deleting with recursion '{0}'", targetDI.FullName);
                targetDI.Delete(true);
            }
            catch (Exception e)
            {
                CxmiLog.Instance.Write(LogCategory.Error, "[FilesystemFolder::Delete] Exception caught attempting to delete '{0}':{1}{2}{3}{4}",
                    target, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
                reason = e.Message;
            }
            return reason;
        }
        #endregion

        #region parent
        /// <summary>
        /// The path is read from the target key, not the source key. On failure the result key is
        /// set to null rather than "0".
        /// </summary>
        public static void GetParent(Engine engine)
        {
            var source = engine.PropertyStore[TargetPropertyKey];
            CxmiLog.Instance.Write(LogCategory.Info, "[FilesystemFolder::GetParent] Source path: '{0}'", source);
            string parent;
            var failure = GetParent(source, out parent);
            engine.PropertyStore[FailurePropertyKey] = failure;
            if (failure != null)
            {
                engine.PropertyStore[ResultPropertyKey] = null;
                CxmiLog.Instance.Write(LogCategory.Error, "[FilesystemFolder::GetParent] {0}", failure);
                return;
            }
            engine.PropertyStore[ResultPropertyKey] = parent;
            CxmiLog.Instance.Write(LogCategory.Info, "[FilesystemFolder::GetParent] Parent: '{0}'", parent);
        }
        /// <summary>
        /// Traces: "C:\" equals its root and is returned unchanged. "C:\Data\Sub\" is trimmed to
        /// "C:\Data\Sub", giving "C:\Data". Any exception becomes a failure message with result set
        /// to null.
        /// </summary>
        private static string GetParent(string sourcePath, out string result)
        {
            try
            {
                if (sourcePath.Equals(Path.GetPathRoot(sourcePath), StringComparison.OrdinalIgnoreCase))
                {
                    result = sourcePath;
                }
                else
                {
                    var trimmed = sourcePath.TrimEnd(Path.DirectorySeparatorChar);
                    // Catches input like "C:\\" whose trimmed form "C:" is a bare drive. The
                    // separator is put back, giving "C:\" instead of asking GetParent for a
                    // drive-relative path.
                    if (trimmed.EndsWith(Path.VolumeSeparatorChar.ToString()))
                    {
                        result = trimmed + Path.DirectorySeparatorChar;
                    }
                    else
                    {
                        result = Directory.GetParent(trimmed).FullName;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                var failure = string.Format("Exception caught attempting to get parent of '{0}':{1}{2}{3}{4}",
                    sourcePath, Environment.NewLine, e.Message, Environment.NewLine, e.StackTrace);
                result = null;
                return failure;
            }
        }
        #endregion

        #region Get all folders
        /// <summary>
        /// Each existing path is included as given, followed by the full paths of all its
        /// descendants. Paths that do not exist are skipped silently.
        /// </summary>
        public static string[] GetAllFolders(Action<string> tracer, params string[] paths)
        {
            tracer(string.Format("[FilesystemFolder::GetAllFolders] Locating folders under: {0}", paths.ToArrayString(",")));
            List<string> dir = new List<string>();
            foreach (string path in paths)
            {
                if (Directory.Exists(path))
                {
                    DirectoryInfo di = new DirectoryInfo(path);
                    dir.Add(path);
                    dir.AddRange(di.GetDirectories("*.*", SearchOption.AllDirectories).Select(d => d.FullName));
                }
            }
            // Distinct drops only exact-string duplicates, as from overlapping roots like "C:\A"
            // and "C:\A\B". Paths that differ only in case or form are kept.
            return dir.Distinct().ToArray();
        }
        #endregion
        #region Get all Files
        /// <summary>
        /// Unlike GetAllFolders, there is no tracing and no de-duplication, so overlapping roots
        /// list the same file more than once.
        /// </summary>
        public static string[] GetAllFiles(params string[] folderPaths)
        {
            List<string> files = new List<string>();
            foreach (string path in folderPaths)
            {
                if (Directory.Exists(path))
                {
                    DirectoryInfo di = new DirectoryInfo(path);
                    files.AddRange(di.GetFiles("*.*", SearchOption.AllDirectories).Select(file => file.FullName));
                }
            }
            return files.ToArray();
        }
        #endregion

        /// <summary>
        /// Forwards to whichever helper is currently assigned to FileystemFolderHelper.
        /// </summary>
        public static string[] GetLockedFolders(Action<string> tracer, string [] paths)
        {
            return FileystemFolderHelper.GetLockedFolders(tracer,paths);
        }
    }
}
