/*
 * Manages a directory of ETL trace files named AOTTrace-<host>-<timestamp>.etl. It reads the
 * directory and a size limit from the listener parameters, builds new file names, lists files
 * newest first, picks those younger than a given age, and deletes the oldest once their combined
 * size passes the limit. SetConfiguration should run first, because the other methods read
 * _cacheLocation, which is empty until then or until GetTraceFilesByTime is given a location. Both
 * file order and file age come from the 17-digit local timestamp in each name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Telemetry.Collection;

namespace Telemetry.Tracing
{
    class AotTraceCache
    {
        /// <summary>
        /// Read once per instance and used in both the search pattern and every new file name, so
        /// the methods here only see names that start with this host's prefix.
        /// </summary>
        private string MachineName = Dns.GetHostName();
        private string _cacheLocation = string.Empty;
        /// <summary>
        /// Starts at 100 MB; SetConfiguration can raise it but never lowers it.
        /// </summary>
        private uint _maxTraceSizeInMB = 100;

        private const string filePrefix = "AOTTrace";
        private const string fileExtension = ".etl";

        private const string timestampFormat = "yyyyMMddHHmmssfff";

        /// <summary>
        /// AOT file location
        /// </summary>
        public string TraceLocation
        {
            get
            {
                return _cacheLocation;
            }
        }

        /// <summary>
        /// Gets the MaximumAotTraceSizeInMB
        /// </summary>
        public uint MaxAotTraceSizeInMB
        {
            get
            {
                return _maxTraceSizeInMB;
            }
        }


        /// <summary>
        /// SetConfiguration based on the configuration file
        /// </summary>
        public void SetConfiguration()
        {
            var parameters = ListenerParameterParser.GetTraceParams();

            if (parameters == null)
            {
                //Use default Parameters
                parameters = new TraceListenerParameter();
                string defaultDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\TelemetryService\ObrotroAOT");
                if (!Directory.Exists(defaultDirectory))
                {
                    Directory.CreateDirectory(defaultDirectory);
                }
                parameters.persistDirectory = defaultDirectory;
            }

            _cacheLocation = parameters.persistDirectory;

            if (parameters.maxSizeBytes.HasValue)
            {
                // Integer division drops the remainder. 157,286,400 bytes gives 150, which
                // replaces the 100 MB default; 52,428,800 bytes gives 50, which leaves 100 in
                // place.
                int maxSizeInMb = (parameters.maxSizeBytes / (1024 * 1024)) ?? 0;
                if (maxSizeInMb > _maxTraceSizeInMB)
                {
                    _maxTraceSizeInMB = (uint)maxSizeInMb;
                }
            }

        }

        /// <summary>
        /// Delete Stale Trace Files if trace exceeds max size
        /// </summary>
        public void CleanTraceFiles()
        {
            // Names share the prefix and host, so descending name order puts the newest timestamp
            // first; the loop below therefore keeps the newest files and deletes the older ones.
            var files = new DirectoryInfo(_cacheLocation)
                .GetFiles(filePrefix + "-" + MachineName + "*" + fileExtension)
                .OrderByDescending(f => f.FullName)
                .ToArray();

            if (files == null || files.Length == 0)
            {
                return;
            }

            long currentTraceSize = 0;
            long _maxTraceSize = _maxTraceSizeInMB * 1024 * 1024;

            // The running total counts every file, deleted or not, so once it passes the limit
            // each remaining older file is deleted. With a 100 MB limit and files of 60, 30, 20
            // and 10 MB, the totals run 60, 90, 110, 120 and the last two files are removed.
            foreach (var file in files)
            {
                try
                {
                    currentTraceSize = currentTraceSize + file.Length;
                    if (currentTraceSize > _maxTraceSize)
                    {
                        File.Delete(file.FullName);
                        Trace.WriteLine("File Deleted: " + file.FullName);
                    }
                }
                catch (Exception ex)
                {
                    // A file that cannot be deleted is logged and skipped, and the remaining files
                    // are still processed.
                    Trace.TraceError("Failed to cleanup: " + file.FullName + ex.Message);
                }
            }
        }
        /// <summary>
        /// Get Trace Files For a given time
        /// </summary>
        /// <returns></returns>
        public FileInfo[] GetTraceFilesByTime(double traceDurationSeconds, String aotLocation = null)
        {
            // Zero or negative means no caller limit and falls back to 700000 seconds, about 8.1
            // days.
            TimeSpan _traceDuration = traceDurationSeconds > 0 ? TimeSpan.FromSeconds(traceDurationSeconds) : TimeSpan.FromSeconds(700000);
            List<FileInfo> validFiles = new List<FileInfo>();
            FileInfo[] traceFiles;
            try
            {
                if (!string.IsNullOrEmpty(aotLocation))
                {
                    // The override is stored in the field, so later calls that omit it, and
                    // CleanTraceFiles, keep using this location.
                    this._cacheLocation = aotLocation;
                }

                traceFiles = GetTraceFiles(this._cacheLocation);
            }
            catch (UnauthorizedAccessException ex)
            {
                Trace.WriteLine("Unauthorized Access Exception occurred while accessing Aot log files: " + ex.Message);
                // Only access failures become a null result; other directory errors, such as a
                // missing folder, reach the caller.
                return null;
            }
            foreach (var file in traceFiles)
            {
                try
                {
                    // Takes the 17 digits just before the extension. A name without them yields an
                    // empty string, ParseExact throws, and the catch below skips that file.
                    var dateString = Regex.Match(file.FullName, @"-(\d{17}).etl$").Groups[1].Value;
                    var dateTime = DateTime.ParseExact(dateString, timestampFormat, CultureInfo.InvariantCulture);

                    // Names are stamped with DateTime.Now, so age is measured in local time. A
                    // file stamped two hours ago is kept for a duration of 10800 seconds but not
                    // for 3600.
                    if (DateTime.Now - dateTime < _traceDuration)
                    {
                        validFiles.Add(file);
                        Trace.WriteLine("Added trace file to bundle: " + file.FullName);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Failed to process trace file: " + file.FullName + ex.Message);
                }
            }
            return validFiles.ToArray();
        }

        /// <summary>
        /// Get Valid Trace Files By CacheLocation
        /// </summary>
        /// <returns></returns>
        public FileInfo[] GetTraceFiles(string cacheLocation)
        {
            // Uses the same pattern and newest-first order as CleanTraceFiles, but leaves
            // zero-length files out of the result.
            return new DirectoryInfo(cacheLocation)
                .GetFiles(filePrefix + "-" + MachineName + "*" + fileExtension)
                .OrderByDescending(f => f.FullName)
                .Where(f => f.Length > 0)
                .ToArray();
        }

        /// <summary>
        /// Returns a new file name following the global conventions.
        /// </summary>
        /// <returns></returns>
        public string GetNewAotFileName()
        {
            // Produces AOTTrace-<host>-<yyyyMMddHHmmssfff>.etl in local time; two calls within the
            // same millisecond return the same name.
            return string.Join("-", new[]
            {
                Path.GetFileNameWithoutExtension(filePrefix),
                MachineName,
                DateTime.Now.ToString(timestampFormat)
            })
            + Path.GetExtension(fileExtension);
        }
    }
}
