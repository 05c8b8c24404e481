/*
 * Gathers log files for the "sfb" collector from the profiles of the users named in the Collect
 * settings. Each file is written under "SfB/<user folder>/Lync" or "SfB/<user folder>/Rtop".
 * Collect runs the steps in order: InitTargetUserProfiles resolves the users to readable profile
 * folders, InitLyncLogList and InitRtopLogList map each found file to an entry name in
 * _bundleEntries, and WriteLogFile copies each file under that name. The lists and map are
 * instance state shared by these steps. They are cleared at the end of Collect whether or not it
 * succeeded.
 */
namespace Telemetry.Collection
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Security.Principal;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    [Export(typeof(ICollector))]
    public class LyncRtopLogCollector : ICollector
    {
        private const string Sfb2015LogFolder = @"Microsoft\Office\15.0\Lync\Tracing";
        private const string Sfb2016LogFolder = @"Microsoft\Office\16.0\Lync\Tracing";
        private const string LyncLogExtension = "*.UccApilog";
        private const string Temp = "Temp";
        private const string Rtop18Lync13Connector = "HDXRTConnectorLC13";
        private const string Rtop18MediaEngine = @"MediaEngine\MediaEngineDebugLogs";
        private const string Rtop18LyncMonitor = "LyncMonitorDebugLogs";
        private const string Rtop20Connector = "HDXRTConnector";
        private const string LyncDirNameInBundle = "Lync";
        private const string RtopDirNameInBundle = "Rtop";
        public const string CollectorId = "sfb";

        private static readonly string Rtop20LogFolder = string.Empty;

        /// <summary>
        /// Subpaths checked under each profile's collection root for files matching
        /// LyncLogExtension. Folders that do not exist are skipped.
        /// </summary>
        private static readonly string[] LyncLogFolders =
        {
            @"Microsoft\Office\15.0\Lync\Tracing",
            @"Microsoft\Office\16.0\Lync\Tracing"
        };

        /// <summary>
        /// Maps a connector folder name to the subfolders scanned below it. InitRtopLogList
        /// combines root, key and subfolder, e.g. root\HDXRTConnectorLC13\LyncMonitorDebugLogs.
        /// </summary>
        private readonly Dictionary<string, string[]> _rtopLogFolders = new Dictionary<string, string[]>
        {
            {
                Rtop18Lync13Connector,
                new[]
                {
                    @"MediaEngine\MediaEngineDebugLogs",
                    @"LyncMonitorDebugLogs"
                }
            },
            {
                Rtop20Connector,
                new[]
                {
                    Rtop20LogFolder
                }
            }
        };

        private void InitTargetUserProfiles(PackageContext context)
        {
            var targetUsers = CollectorParameterParser.GetRtopLogTargetUsers(context);
            var profilePaths = new List<string>();
            var searcher = new ManagementObjectSearcher("Select sid, localpath From win32_userprofile");
            foreach (ManagementObject userProfile in searcher.Get())
            {
                string sid = userProfile["sid"].ToString();
                string localPath = userProfile["localpath"].ToString();
                var sIdForWindows = new SecurityIdentifier(sid);
                try
                {
                    var username = sIdForWindows.Translate(typeof(NTAccount)).Value;
                    if (targetUsers.Any(x => x.Equals(username, StringComparison.OrdinalIgnoreCase)))
                    {
                        profilePaths.Add(localPath);
                    }
                }
                catch (IdentityNotMappedException ex)
                {
                    // A SID with no account name is written to the console and skipped, so the
                    // scan continues with the next profile.
                    Console.WriteLine(ex.Message);
                }
            }

            foreach (string profile in profilePaths)
            {
                // Folders that are missing or cannot be listed are journaled and left out, so
                // later steps only walk profiles this process can read.
                if (!Directory.Exists(profile))
                {
                    context.Journal.AddMessage(CollectorId, "Folder {0} does not exist!", profile);
                    continue;
                }
                try
                {
                    // The listing is discarded; the call only probes read access and throws
                    // UnauthorizedAccessException when access is denied.
                    Directory.GetFiles(profile);
                    _targetUserProfiles.Add(profile);
                }
                catch (UnauthorizedAccessException)
                {
                    context.Journal.AddMessage(CollectorId, "No permission to read folder {0}!", profile);
                }
            }
        }

        private void InitLyncLogList()
        {
            var availablePaths = new List<string>();
            foreach (var profile in _targetUserProfiles)
            {
                availablePaths.AddRange(
                    LyncLogFolders.Select(folder => Path.Combine(profile, "Obrotro\\TelemetryService\\ObrotroAOT", folder)).Where(Directory.Exists));
            }

            foreach (string path in availablePaths)
            {
                // Only top-level files with the UccApilog extension are taken; subfolders are not
                // searched.
                var files = Directory.EnumerateFiles(path, LyncLogExtension, SearchOption.TopDirectoryOnly);
                _lyncLogList.AddRange(files);

                foreach (string file in files)
                {
                    var parts = file.Split('\\');
                    var userFolderInBundle = parts[2];
                    var fileName = Path.GetFileName(file);
                    var entryName = Path.Combine(ZipEntryName, userFolderInBundle, LyncDirNameInBundle, fileName);

                    entryName = entryName.Replace("\\", "/");
                    // The file path is the key and Dictionary.Add throws on a key already present,
                    // so each path can be mapped only once per run.
                    _bundleEntries.Add(file, entryName);
                }
            }
        }

        private void InitRtopLogList()
        {
            // Candidate log roots are the Temp folder itself and every numerically named subfolder
            // of it, each followed by a "Obrotro" folder.
            var targetTempPaths = _targetUserProfiles.Select(profile => Path.Combine(profile, "Obrotro\\TelemetryService\\ObrotroAOT", "Temp")).ToList();
            var hdxRtPaths = targetTempPaths.Select(f => Path.Combine(f, "Obrotro")).Where(Directory.Exists).ToList();
            var obrotroLogPaths = new List<string>();

            foreach (var targetTemp in targetTempPaths)
            {
                // Keeps subfolders whose last segment is all digits: Temp\2 and Temp\15 pass,
                // Temp\old does not. GetDirectories throws when a Temp folder is missing, which
                // ends the whole run in Collect's catch.
                var regex = new Regex(@"^\d+$");
                var userLfs = Directory.GetDirectories(targetTemp)
                    .Where(
                        dir =>
                            regex.IsMatch(
                                dir.Remove(0, dir.LastIndexOf('\\') + 1)));

                obrotroLogPaths.AddRange(userLfs);
            }

            obrotroLogPaths = obrotroLogPaths.Select(folder => Path.Combine(folder, "Obrotro")).ToList();
            obrotroLogPaths.AddRange(hdxRtPaths);

            var availablePaths = new List<string>();
            foreach (var path in obrotroLogPaths)
            {
                // Every root is tried with every connector entry, and only combined paths that
                // exist are kept.
                foreach (var connectorFolder in _rtopLogFolders)
                {
                    var targetPaths = connectorFolder.Value.Select(subFolder => Path.Combine(path, connectorFolder.Key, subFolder));
                    var filtered = targetPaths.Where(Directory.Exists);
                    availablePaths.AddRange(filtered);
                }
            }

            foreach (var path in availablePaths)
            {
                // Only files one folder level below each connector path are collected. Files
                // directly in it or deeper down are not.
                foreach (var folder in Directory.GetDirectories(path))
                {
                    foreach (var file in Directory.GetFiles(folder))
                    {
                        _rtopLogList.Add(Path.Combine(path, folder, file));
                    }
                }
            }

            foreach (var file in _rtopLogList)
            {
                // The entry keeps the part of the path after the first "AppData\Local\Temp\"
                // marker, placed under "SfB/<third segment>/Rtop" with forward slashes.
                var parts = file.Split(new[] { @"AppData\Local\Temp\" }, StringSplitOptions.None);
                var userFolderInBundle = file.Split('\\')[2];
                var entryName = Path.Combine(ZipEntryName, userFolderInBundle, RtopDirNameInBundle, parts[1]);

                entryName = entryName.Replace("\\", "/");
                _bundleEntries.Add(file, entryName);
            }
        }

        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            context.Journal.AddMessage(CollectorId, "Beginning skype for business log collection.");

            try
            {
                // The order matters: both list builders read _targetUserProfiles, and WriteLogFile
                // looks up names in the _bundleEntries map that they fill.
                InitTargetUserProfiles(context);
                InitLyncLogList();
                InitRtopLogList();

                // Merging the two lists lets one pass write Lync and Rtop files alike.
                _lyncLogList.AddRange(_rtopLogList);

                if (context.isParallel)
                {
                    Parallel.ForEach(_lyncLogList,
                        file =>
                        {
                            WriteLogFile(packageWriter, context, file);
                        });
                }
                else
                {
                    foreach (var file in _lyncLogList)
                    {
                        WriteLogFile(packageWriter, context, file);
                    }
                }

                context.Journal.AddMessage(CollectorId, "Skype for business log collection completed.");
            }
            catch (Exception e)
            {
                context.Journal.AddMessage(CollectorId, "An exception occurred while collecting skype for business logs: {0}", e.ToString());
            }

            // The clearing sits after the try/catch, so a failed run leaves no state behind for
            // the next one.
            _targetUserProfiles.Clear();
            _lyncLogList.Clear();
            _rtopLogList.Clear();
            _bundleEntries.Clear();
        }

        public string CollectorID
        {
            get { return CollectorId; }
        }

        public string ZipEntryName
        {
            get { return "SfB"; }
        }

        public bool HaveDataAvailable(PackageContext context)
        {
            return true;
        }

        /// <summary>
        /// Writes one file under its mapped entry name, opened with FileShare.ReadWrite so a file
        /// another process still has open for writing can be read. I/O, security and access errors
        /// are journaled and the remaining files still go out. Any other exception propagates to
        /// Collect's catch.
        /// </summary>
        public void WriteLogFile(IPackageWriter packageWriter, PackageContext context, String file)
        {
            try
            {
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    packageWriter.WritePackage(_bundleEntries[file], fs);
                    context.Journal.AddMessage(CollectorId, "Added file " + _bundleEntries[file]);
                }
            }
            catch (IOException e)
            {
                context.Journal.AddMessage(CollectorId, "Exception Occurred: {0}", e.Message);
            }
            catch (System.Security.SecurityException e)
            {
                context.Journal.AddMessage(CollectorId, "Exception Occurred: {0}", e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                context.Journal.AddMessage(CollectorId, "Exception Occurred: {0}", e.Message);
            }
        }        

        /// <summary>
        /// Per-run state shared by the Init steps and WriteLogFile: readable profile folders, files
        /// to write, Rtop files before the merge, and each file's entry name.
        /// </summary>
        private readonly List<string> _targetUserProfiles = new List<string>();
        private readonly List<string> _lyncLogList = new List<string>();
        private readonly List<string> _rtopLogList = new List<string>();
        private readonly Dictionary<string, string> _bundleEntries = new Dictionary<string, string>();
    }
}
