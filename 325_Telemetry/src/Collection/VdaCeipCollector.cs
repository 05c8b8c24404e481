/*
 * Copies files into the package under VdaCEIP/, choosing those whose UTC last-write time falls in
 * the context's window. The source folder is read from the registry, with a default under
 * ProgramData. HaveDataAvailable fills in an unset window and writes it back to the context, and
 * Collect reads that window, so HaveDataAvailable must run first; with an unset end, Collect would
 * use DateTime.MinValue and match nothing. A copy that fails with an IOException is tried a second
 * time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;

namespace Telemetry.Collection
{
    [Export(typeof(ICollector))]

    public class VdaCeipCollector : ICollector
    {
        public string ZipEntryName => null;

        private const string VDACEIPDefaultOutputPath = @"%programdata%\Obrotro\VdaCEIP\";
        private const string VDACEIPOutputPathKey = @"HKLM:Software\Obrotro\VdaCeip[OutputFolder]";
        private const string VDACEIPFolderName = "VdaCEIP/";
        private const string CollectorId = "VdaCEIP";

        public CompressionAction CompressionAction => CompressionAction.CreateSubpath;

        public bool HaveDataAvailable(PackageContext context)
        {
            try
            {
                // default(DateTime) equals DateTime.MinValue, so this assignment leaves the start
                // unchanged; only the end of the window is really filled in.
                if (context.VdaCeipFrom == default(DateTime))
                {
                    context.VdaCeipFrom = DateTime.MinValue;
                }
                if (context.VdaCeipUpto == default(DateTime))
                {
                    context.VdaCeipUpto = DateTime.MaxValue;
                }
                // An empty or reversed window, such as both ends equal, reports no data.
                if (context.VdaCeipUpto.CompareTo(context.VdaCeipFrom) <= 0)
                {
                    return false;
                }
                return GetFilesToUpload(context.VdaCeipFrom, context.VdaCeipUpto).Count > 0;
            }
            catch (Exception e)
            {
                context.Journal.AddMessage(CollectorId, "Error accessing VDA CEIP files, skip VDA CEIP collecting: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Checks only the top level of the folder. The window is half-open, so a file written
        /// exactly at upto is excluded.
        /// </summary>
        private List<string> GetFilesToUpload(DateTime from, DateTime upto)
        {
            var result = new List<String>();
            string[] fileNames = Directory.GetFiles(GetVDACEIPCollectionPath(), "*", SearchOption.TopDirectoryOnly);
            foreach (string fileName in fileNames)
            {
                FileInfo theFile = new System.IO.FileInfo(fileName);
                if (theFile.LastWriteTimeUtc >= from && theFile.LastWriteTimeUtc < upto)
                {
                    result.Add(fileName);
                }
            }
            return result;
        }

        private string GetVDACEIPCollectionPath()
        {
            // A present but empty value falls back to the default; environment variables are
            // expanded in either case, so %programdata% becomes the machine's ProgramData folder.
            string ret = RegistryHelpers.GetString(VDACEIPOutputPathKey, VDACEIPDefaultOutputPath);
            if (string.IsNullOrEmpty(ret))
            {
                return Environment.ExpandEnvironmentVariables(VDACEIPDefaultOutputPath);
            }
            else
            {
                return Environment.ExpandEnvironmentVariables(ret);
            }
        }

        public string CollectorID { get { return CollectorId; } }

        /// <summary>
        /// A failure while listing the folder is journaled and ends the collection; per-file
        /// failures are handled in ProcessOneFile.
        /// </summary>
        public void Collect(IPackageWriter packageWriter, PackageContext context)
        {
            try
            {
                var filesToAdd = GetFilesToUpload(context.VdaCeipFrom, context.VdaCeipUpto);
                context.Journal.AddMessage(CollectorId, "Collecting the following files: " + string.Join(", ", filesToAdd));
                foreach (var file in filesToAdd)
                {
                    ProcessOneFile(packageWriter, context, file);
                }
                context.Journal.AddMessage(CollectorId, "Collecting completed.");
            }
            catch (Exception e)
            {
                context.Journal.AddMessage(CollectorId, "An exception occured while collecting: " + e.ToString());
            }
        }

        /// <summary>
        /// Tries the copy at most twice. With retry starting at 2, each IOException subtracts one
        /// and waits a second, so two failures take about two seconds before giving up. Missing
        /// files, missing directories and over-long paths are IOExceptions too, but are checked
        /// first and end the loop at once. Any other exception, and success, also end the loop, and
        /// nothing is logged.
        /// </summary>
        public void ProcessOneFile(IPackageWriter packageWriter, PackageContext context, string ceipFile)
        {
            const int ioRetryCount = 2;
            int retry = ioRetryCount;
            while (retry > 0)
            {
                try
                {
                    AddOneFile(packageWriter, ceipFile);
                }
                catch (Exception e)
                {
                    if (e is FileNotFoundException || e is DirectoryNotFoundException || e is PathTooLongException)
                    {
                        break;
                    }
                    if (e is IOException)
                    {
                        retry--;
                        Thread.Sleep(1000);
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// The entry name is VdaCEIP/ plus the bare file name, without the source folder.
        /// </summary>
        private void AddOneFile(IPackageWriter packageWriter, string ceipFile)
        {
            using (var fileStream = File.OpenRead(ceipFile))
            {
                fileStream.Seek(0, SeekOrigin.Begin);
                packageWriter.WritePackage(VDACEIPFolderName + Path.GetFileName(ceipFile), fileStream);
            }
        }
    }
}
