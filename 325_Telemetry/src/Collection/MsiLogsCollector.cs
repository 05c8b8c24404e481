/*
 * Gathers installer diagnostics into the package in a fixed order. It always exports the
 * MetaInstall registry tree as a CSV entry first. It then copies the failed installer logs listed
 * in a registry value, the non-empty *.log files in a Microsoft folder beside the installer log,
 * and recent *.log files from a folder under the Windows Temp directory. Both file lists are built
 * once in the constructor, and HaveDataAvailable and Collect share them, so they reflect the
 * registry and disk at construction time. Unreadable files are journaled, traced and skipped, and
 * after the failed logs are copied Collect deletes the registry value that listed them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using Telemetry.ScoutCollector;

namespace Telemetry.Collection
{
    [Export(typeof(ICollector))]
    public class MsiLogsCollector : ICollector
    {
        public string ZipEntryName => "msi.json";

        #region Constants

        /// <summary>
        /// Registry key exported recursively by WriteMetaInstallReg; it uses the HKLM:\ form, while
        /// the keys below use HKLM:Path[ValueName] to address a single value.
        /// </summary>
        private const string MetaInstallRegKey = @"HKLM:\Software\Obrotro\MetaInstall";
        private const string MetaInstallerExitCodePathKey = @"HKLM:Software\Obrotro\MetaInstall[MetaInstallerExitCode]";
        /// <summary>
        /// Multi-string value listing failed log file paths; GetValidMsiFailedLogFiles reads it,
        /// and DeleteMsiLogRegistryEntries removes it after those files are copied.
        /// </summary>
        private const string MetaInstallerFailedLogsPathKey = @"HKLM:Software\Obrotro\MetaInstall[FailedLogs]";
        /// <summary>
        /// Marker value set to 1 when deleting the failed-logs value throws, and deleted together
        /// with it on a successful pass.
        /// </summary>
        private const string FailedToDeleteMsiLogsRegistriesPathKey = @"HKLM:Software\Obrotro\Telemetry[FailedToDeleteMetainstallRegValues]";
        /// <summary>
        /// Top folder inside the package for every file this collector writes; the Microsoft and
        /// StoreFront subfolders below repeat this name as a literal rather than using the
        /// constant.
        /// </summary>
        private const string MSILogsDirectory = "MSI Logs";
        /// <summary>
        /// Matched case-insensitively as a substring of the failed-log paths to find the installer
        /// log whose directory holds the Microsoft subfolder.
        /// </summary>
        private const string XDInstallerLogFileName = "RalveVan Installation.log";
        private const string MetaInstallRegistryFileName = "HKLM-Software-Obrotro-MetaInstall.csv";

        #endregion

        #region Global vars
        /// <summary>
        /// Distinct, non-empty paths from the failed-logs registry value; fixed for the object's
        /// lifetime once the constructor has run.
        /// </summary>
        private readonly List<string> _validMsiFailedLogFiles;
        /// <summary>
        /// Full paths of non-empty, recently written *.log files found at construction.
        /// </summary>
        private readonly List<string> _validStoreFrontLogFiles;
        public string CollectorID => "msi";
        #endregion

        #region Constructor
        /// <summary>
        /// Both scans run here and nowhere else, so a collector created before an install finishes
        /// will not see logs written afterwards.
        /// </summary>
        public MsiLogsCollector()
        {
            _validMsiFailedLogFiles = GetValidMsiFailedLogFiles();
            _validStoreFrontLogFiles = GetValidStoreFrontLogFiles();
        }

        // Below constructor is used by unit tests
        public MsiLogsCollector(List<string> validMsiFailedLogFiles, List<string> validStoreFrontLogFiles) : this()
        {
            // Chaining to this() runs both registry and disk scans first; these assignments then
            // replace their results with the supplied lists.
            _validMsiFailedLogFiles = validMsiFailedLogFiles;
            _validStoreFrontLogFiles = validStoreFrontLogFiles;
        }
        #endregion

        #region ICollector

        /// <summary>
        /// Writes the registry export unconditionally, then copies each file group only when its
        /// list is non-empty. The failed-logs registry value is deleted after both the failed logs
        /// and the Microsoft logs have been attempted, even if some individual copies failed.
        /// </summary>
        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            context.Journal.AddMessage(CollectorID, "Starting collection of MetaInstaller and StoreFront Msi logs");

            // The export goes into memory first; the writer uses a 1024-character buffer and is
            // created with leaveOpen true, and the in-memory stream is then handed to the package
            // writer as one entry.
            using (var writeStream = new MemoryStream())
            using (var writer = new StreamWriter(writeStream, new UTF8Encoding(), 1024, true))
            {
                WriteMetaInstallReg(writer, context);

                try
                {
                    // Rewinds to the start so the package writer reads the export from its first
                    // byte rather than from the position where writing stopped.
                    writeStream.Seek(0, SeekOrigin.Begin);
                    // Path.Combine joins with a backslash, giving MSI Logs\ followed by
                    // MetaInstallRegistryFileName, whereas the log copies below build their entry
                    // names with forward slashes.
                    packageWriter.WritePackage(Path.Combine(MSILogsDirectory, MetaInstallRegistryFileName), writeStream);
                }
                catch (Exception ex)
                {
                    // A failed registry write is journaled and traced but does not stop the log
                    // copying below.
                    context.Journal.AddMessage(CollectorID, "Error Writing MetaInstall registry keys: " + ex.Message);
                    System.Diagnostics.Trace.TraceError("Error Writing MetaInstall registry keys: " + ex.Message);
                }
            }

            if (_validMsiFailedLogFiles.Count > 0)
            {
                // Copy MSI specific logfiles first
                CopyMSIFailureLogs(packageWriter, context);
                // Copy Microsoft *.log files as part of the MSI Logs folder
                CopyMicrosoftLogs(packageWriter, context);
                // Deletion happens only inside this branch, so when the failed-logs value is
                // missing or holds no usable paths it is left untouched.
                DeleteMsiLogRegistryEntries(context);
            }

            if (_validStoreFrontLogFiles.Count > 0)
            {
                CopyStoreFrontMsiLogs(packageWriter, context);
            }

            context.Journal.AddMessage(CollectorID, "Collection completed.");
        }

        /// <summary>
        /// Virtual, so a subclass can replace the export; a ScoutUtils built from the context reads
        /// MetaInstallRegKey with recurse set and writes the result into the caller's writer.
        /// </summary>
        public virtual void WriteMetaInstallReg(StreamWriter writer, PackageContext context)
        {
            var utils = new ScoutUtils(context);
            //In this case we are calling GetRegistryValue to make an Export of the registedit file for MetaInstall without need of if{Version}.
            utils.GetRegistryValue(MetaInstallRegKey, writer, recurse: true);
        }

        /// <summary>
        /// The exit code is read and journaled only for the record; the return value depends solely
        /// on the two lists built at construction, and is true when either list holds a file.
        /// </summary>
        public bool HaveDataAvailable(PackageContext context)
        {
            int metaInstallExitCode = RegistryHelpers.GetInt(MetaInstallerExitCodePathKey);
            context.Journal.AddMessage(CollectorID, "MetaInstaller Exit Code: " + metaInstallExitCode);

            if (_validMsiFailedLogFiles.Count == 0)
            {
                context.Journal.AddMessage(CollectorID, "MSI Failure logs registry key is empty or doesn't contain valid log files");
            }
            if (_validStoreFrontLogFiles.Count == 0)
            {
                context.Journal.AddMessage(CollectorID,
                    "StoreFront logs folder doesn't exist or doesn't contain valid or newer log files");
            }

            return _validMsiFailedLogFiles.Count > 0 || _validStoreFrontLogFiles.Count > 0;
        }

        #endregion

        /// <summary>
        /// Reads the multi-string value and drops null, empty and duplicate entries; Distinct
        /// compares strings with case, so C:\a\x.log and C:\A\x.log both stay. A missing value
        /// gives an empty list.
        /// </summary>
        public List<string> GetValidMsiFailedLogFiles()
        {
            var msiLogFiles = new List<string>();
            var msiLogFilePaths = RegistryHelpers.Get<string[]>(MetaInstallerFailedLogsPathKey);
            if (msiLogFilePaths != null)
            {
                msiLogFiles.AddRange(msiLogFilePaths.Where(x => !String.IsNullOrEmpty(x)).Distinct());
            }
            return msiLogFiles;
        }

        /// <summary>
        /// Lists *.log files directly in the folder, keeping those with at least one byte whose
        /// last write is younger than Configuration.Current.StoreFrontLogsAgeLimit days. With a
        /// limit of 7, a file written 3 days ago is kept and one written 8 days ago is not. An
        /// absent folder gives an empty list.
        /// </summary>
        public List<string> GetValidStoreFrontLogFiles()
        {
            var storeFrontLogs = new List<string>();
            string storeFrontLogsFolder = GetSFLogsFolder();
            if (Directory.Exists(storeFrontLogsFolder))
            {
                var storeFrontLogsAgeLimit = TimeSpan.FromDays(Configuration.Current.StoreFrontLogsAgeLimit);
                var directory = new DirectoryInfo(storeFrontLogsFolder);
                storeFrontLogs.AddRange(directory.GetFiles("*.log").Where(file =>  file.Length > 0 && DateTime.Now - file.LastWriteTime < storeFrontLogsAgeLimit).Distinct().Select(x => x.FullName));
            }
            return storeFrontLogs;
        }

        /// <summary>
        /// Copies each failed-log path into MSI Logs/ under its file name, renaming clashes; each
        /// file has its own try, so one unreadable path does not stop the rest.
        /// </summary>
        private void CopyMSIFailureLogs(IPackageWriter packageWriter, PackageContext context)
        {
            // One counter serves all clashes rather than one per name. For example, three paths
            // ending in setup.log followed by two ending in app.log yield setup.log, setup-1.log,
            // setup-2.log, app.log and app-3.log.
            int duplicateLogFileCounter = 1;
            // File names within the MSI logs folder must be unique. Otherwise, a duplicate name exception will be thrown.
            // When a duplicate name file is found, it will be added to the zip bundle with a file name appended with an incremental number:
            // <<name>>-<<number>>.extension. Example: metainstaller-1.log, metainstaller-2.log, etc....
            var existingMSILogFileNames = new HashSet<string>();
            foreach (var msiLogFilePath in _validMsiFailedLogFiles)
            {
                try
                {
                    var curLogFileName = new FileInfo(msiLogFilePath).Name;
                    // Names are compared lowercased, so Setup.LOG clashes with setup.log.
                    if (existingMSILogFileNames.Contains(curLogFileName.ToLower()))
                    {
                        // The new name is built from the full path and keeps the original
                        // extension.
                        curLogFileName = Path.GetFileNameWithoutExtension(msiLogFilePath) + "-" + duplicateLogFileCounter + Path.GetExtension(msiLogFilePath);
                        duplicateLogFileCounter++;
                    }

                    using (FileStream logFileStream = new FileStream(msiLogFilePath, FileMode.Open, FileAccess.Read))
                    {
                        packageWriter.WritePackage(string.Format("{0}/{1}", MSILogsDirectory, curLogFileName), logFileStream);
                        // A name is recorded only after a successful write, so if the first file
                        // with a given name fails to open, the next path with that name keeps the
                        // plain name.
                        existingMSILogFileNames.Add(curLogFileName.ToLower());
                        context.Journal.AddMessage(CollectorID, "MSI Log file path: {0}, File Name: {1}", msiLogFilePath, curLogFileName);
                    }
                }
                catch (FileNotFoundException fileNotFoundException)
                {
                    // FileNotFoundException derives from IOException, so this handler must stay
                    // ahead of the IOException handler to be reached.
                    context.Journal.AddMessage(CollectorID, "MSI Failure log file {0} not found: {1}", msiLogFilePath,
                        fileNotFoundException.ToString());
                    System.Diagnostics.Trace.TraceError("MSI Failure log file {0} not found: {1}", msiLogFilePath, fileNotFoundException.Message);
                }
                catch (IOException IOEx)
                {
                    context.Journal.AddMessage(CollectorID, "MSI Failure log file {0}, Exception: {1}", msiLogFilePath,
                        IOEx.ToString());
                    System.Diagnostics.Trace.TraceError("MSI Failure log file {0}, Exception: {1}", msiLogFilePath, IOEx.ToString());
                }
                catch (Exception ex)
                {
                    context.Journal.AddMessage(CollectorID, "Error while saving MSI failure log file {0} to bundle: {1}", msiLogFilePath, ex.ToString());
                    System.Diagnostics.Trace.TraceError("Error while saving MSI failure log file {0} to bundle: {1}", msiLogFilePath, ex.Message);
                }
            }
        }
        
        // We need to copy any Microsoft *.log files from Microsoft folder in the XD Installer log path
        // so that they can be used later for Identifying rule triggers.
        private void CopyMicrosoftLogs(IPackageWriter packageWriter, PackageContext context)
        {
            try
            {
                // FirstOrDefault returns null when no path contains the installer log name;
                // File.Exists(null) is false, so that case falls through to the else branch.
                string xdMetainstallerLog = _validMsiFailedLogFiles.FirstOrDefault(x => x.ToLower().Contains(XDInstallerLogFileName.ToLower()));
                if (File.Exists(xdMetainstallerLog))
                {
                    // The Microsoft folder is looked for beside the installer log; for example, an
                    // installer log in D:\logs gives D:\logs\Microsoft.
                    string logsPathFromXDInstallerLogsPath = new FileInfo(xdMetainstallerLog).DirectoryName + @"\Microsoft";
                    if (Directory.Exists(logsPathFromXDInstallerLogsPath))
                    {
                        WriteLogsToPackage(logsPathFromXDInstallerLogsPath, packageWriter, context);
                    }
                    else
                    {
                        context.Journal.AddMessage(CollectorID, "Microsoft logs folder {0} doesn't exist",
                            logsPathFromXDInstallerLogsPath);
                    }
                }
                else
                {
                    context.Journal.AddMessage(CollectorID, "Microsoft logs: XD MetaInstaller log file doesn't exist");
                }
            }
            catch (Exception e)
            {
                // Any failure here, including one while listing the folder, is only journaled, not
                // traced, and ends the Microsoft log copy.
                context.Journal.AddMessage(CollectorID, "Exception while copying Microsoft logs. Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Copies the directory's non-empty *.log files, top level only, into MSI Logs/Microsoft/
        /// under their own names; files within one directory already have distinct names, so no
        /// renaming step is needed.
        /// </summary>
        private void WriteLogsToPackage(string msLogsPath, IPackageWriter packageWriter, PackageContext context)
        {
            var directory = new DirectoryInfo(msLogsPath);
            foreach (var fileOfPath in directory.GetFiles("*.log").Where(f => f.Length > 0).Select(x => x.FullName))
            {
                try
                {
                    var fileName = new FileInfo(fileOfPath).Name;
                    using (FileStream logFileStream = new FileStream(fileOfPath, FileMode.Open, FileAccess.Read))
                    {
                        packageWriter.WritePackage(@"MSI Logs/Microsoft/" + fileName, logFileStream);
                        context.Journal.AddMessage(CollectorID, "Microsoft Log file: " + fileOfPath);
                    }
                }
                catch (FileNotFoundException fileNotFoundException)
                {
                    context.Journal.AddMessage(CollectorID, "Microsoft log file {0} not found: {1}", fileOfPath,
                        fileNotFoundException.ToString());
                    System.Diagnostics.Trace.TraceError("Microsoft log file {0} not found: {1}", fileOfPath, fileNotFoundException.Message);
                }
                catch (IOException IOEx)
                {
                    context.Journal.AddMessage(CollectorID, "Microsoft log file {0}, Exception: {1}", fileOfPath,
                        IOEx.ToString());
                    System.Diagnostics.Trace.TraceError("Microsoft log file {0}, Exception: {1}", fileOfPath, IOEx.ToString());
                }
                catch (Exception ex)
                {
                    context.Journal.AddMessage(CollectorID, "Error while saving Microsoft log file {0} to bundle: {1}", fileOfPath,
                        ex.ToString());
                    System.Diagnostics.Trace.TraceError("Error while saving Microsoft log file {0} to bundle: {1}", fileOfPath,
                        ex.Message);
                }
            }
        }

        /// <summary>
        /// Copies each listed file into MSI Logs/StoreFront/ by name, journaling and tracing
        /// failures per file; files are reopened here, so one removed since construction is caught
        /// as FileNotFoundException.
        /// </summary>
        private void CopyStoreFrontMsiLogs(IPackageWriter packageWriter, PackageContext context)
        {
            foreach (var logFile in _validStoreFrontLogFiles)
            {
                try
                {
                    var fileName = new FileInfo(logFile).Name;
                    using (FileStream logFileStream = new FileStream(logFile, FileMode.Open, FileAccess.Read))
                    {
                        packageWriter.WritePackage(@"MSI Logs/StoreFront/" + fileName, logFileStream);
                        context.Journal.AddMessage(CollectorID, "StoreFront Log file: " + logFile);
                    }
                }
                catch (FileNotFoundException fileNotFoundException)
                {
                    context.Journal.AddMessage(CollectorID, "StoreFront log file {0} not found: {1}", logFile,
                        fileNotFoundException.ToString());
                    System.Diagnostics.Trace.TraceError("StoreFront log file {0} not found: {1}", logFile, fileNotFoundException.Message);
                }
                catch (IOException IOEx)
                {
                    context.Journal.AddMessage(CollectorID, "StoreFront log file {0}, Exception: {1}", logFile,
                        IOEx.ToString());
                    System.Diagnostics.Trace.TraceError("StoreFront log file {0}, Exception: {1}", logFile, IOEx.ToString());
                }
                catch (Exception e)
                {
                    context.Journal.AddMessage(CollectorID, "Error while saving StoreFront log file {0} to bundle: {1}", logFile, e.ToString());
                    System.Diagnostics.Trace.TraceError("Error while saving StoreFront log file {0} to bundle: {1}", logFile, e.Message);
                }
            }
        }

        /// <summary>
        /// DoNotVerify returns the Windows folder path without checking that it exists, so the
        /// result, such as C:\Windows\Temp\..., may be absent; GetValidStoreFrontLogFiles checks
        /// for that.
        /// </summary>
        private string GetSFLogsFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows,
                Environment.SpecialFolderOption.DoNotVerify), @"Temp\StoreFront");
        }

        /// <summary>
        /// Deletes the failed-logs value and then the failure marker. If either delete throws, the
        /// marker is set to 1 so the failed cleanup stays visible in the registry. A throw on the
        /// first delete means the second is never attempted.
        /// </summary>
        private void DeleteMsiLogRegistryEntries(PackageContext context)
        {
            try
            {
                // Delete explicitly since this registry entry value can contain more than 32767 characters which is causing issue with RegistryHelpers.SafeRegistryDelete
                RegistryHelpers.DeleteValue(MetaInstallerFailedLogsPathKey, throwOnMissingValue: false);
                RegistryHelpers.DeleteValue(FailedToDeleteMsiLogsRegistriesPathKey, throwOnMissingValue: false);
            }
            catch (Exception e)
            {
                context.Journal.AddMessage(CollectorID,
                    "Exception while deleting MSI failure logs registry keys. Exception: " + e.Message);
                // This write sits outside any try, so an exception here propagates out of
                // DeleteMsiLogRegistryEntries and out of Collect.
                RegistryHelpers.Set(FailedToDeleteMsiLogsRegistriesPathKey, 1);
            }
        }
    }
}
