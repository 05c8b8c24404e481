/*
 * Prepares a support bundle zip for masking and packs the result back up. Extract copies the
 * source zip into an output folder and unpacks it into a Temp subfolder, expanding zips nested at
 * any depth and recording each expanded folder in ExtractedZipFolderList. Callers then read files
 * through GetExtractedFiles and GetManifestXmlPath. Compress re-zips the recorded folders and then
 * the whole Temp tree into the masked zip, and SaveBundle or SaveUploadBundle copies the outputs
 * to their final place and removes working folders. Every output path derives from OutputDirectory
 * plus the source file name, and operations report failure as a message string, empty on success.
 */
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.TelemetryService;
using ScoutUtil.Utils.ZipFile;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace ScoutUtil.Utils.DataMasking.Business
{
    public class ScoutBundle
    {
        /// <summary>
        /// Filled during Extract with each nested zip's folder path, kept longest first; Compress
        /// walks it in that order.
        /// </summary>
        public List<string> ExtractedZipFolderList { get; private set; } = new List<string>();

        private const string originZipSuffix = ".zip";
        private const string replacedZipSuffix = "_masked.zip";
        private const string mergedCsvSuffix = "_merged.csv";
        private const string mergedTxtSuffix = "_merged.txt";
        private const string mappingtablSuffix = "_mapping.json";
        private const string mappingtablCsvSuffix = "_mapping.csv";

        #region properties
        public string SourceZipPath
        {
            get;
        }
        public string OutputDirectory
        {
            get;
        }
        public string TempDirectory
        {
            get
            {
                return Path.Combine(OutputDirectory, "Temp");
            }
        }
        /// <summary>
        /// Source file name without extension; e.g. "C:\in\bundle.zip" gives "bundle", so
        /// TargetZipPath becomes OutputDirectory\bundle_masked.zip and MergedCsvPath becomes
        /// OutputDirectory\bundle_merged.csv.
        /// </summary>
        public string BundleName
        {
            get
            {
                if (!string.IsNullOrEmpty(SourceZipPath))
                {
                    return Path.GetFileNameWithoutExtension(SourceZipPath);
                }
                return "";
            }
        }
        public string OriginZipPath
        {
            get
            {
                return Path.Combine(OutputDirectory, BundleName + originZipSuffix);
            }
        }
        public string TargetZipPath
        {
            get
            {
                return Path.Combine(OutputDirectory, BundleName + replacedZipSuffix);
            }
        }
        public string MergedCsvPath
        {
            get
            {
                return Path.Combine(OutputDirectory, BundleName + mergedCsvSuffix);
            }
        }
        public string MappingTablePath
        {
            get
            {
                return Path.Combine(OutputDirectory, BundleName + mappingtablSuffix);
            }
        }
        public string MappingTableCsvPath
        {
            get
            {
                return Path.Combine(OutputDirectory, BundleName + mappingtablCsvSuffix);
            }
        }
        public string MergedTxtPath
        {
            get
            {
                return Path.Combine(OutputDirectory, BundleName + mergedTxtSuffix);
            }
        }
        public string SavedZipPath { get; set; }
        private string savedMappingTablePath = "";
        /// <summary>
        /// Starts as MappingTablePath and switches to the saved location once SaveBundle has moved
        /// the mapping table, so later saves copy from where the file now is.
        /// </summary>
        public string SavedMappingTablePath
        {
            get
            {
                if (savedMappingTablePath != "")
                {
                    return savedMappingTablePath;
                }
                return MappingTablePath;
            }
        }
        private string savedMappingTableCsvPath = "";
        public string SavedMappingTableCsvPath
        {
            get
            {
                if (savedMappingTableCsvPath != "")
                {
                    return savedMappingTableCsvPath;
                }
                return MappingTableCsvPath;
            }
        }
        /// <summary>
        /// After a save, this is the folder holding the saved zip; before any save, it is the
        /// working OutputDirectory.
        /// </summary>
        public string ResultFolderPath
        {
            get
            {
                if (!string.IsNullOrEmpty(SavedZipPath))
                {
                    return Path.GetDirectoryName(SavedZipPath);
                }
                return OutputDirectory;
            }
        }
        public bool IsExtracted
        {
            get;
            private set;
        }
        #endregion

        #region construct
        public ScoutBundle(string zipPath, string outputDir)
        {
            SourceZipPath = zipPath;
            OutputDirectory = outputDir;
        }
        /// <summary>
        /// Places output in a folder named by the current UTC time down to ten-thousandths of a
        /// second under Global.DataMaskingTempPath, so runs started at different moments get
        /// separate folders.
        /// </summary>
        public ScoutBundle(string zipPath)
            : this(zipPath, Path.Combine(Global.DataMaskingTempPath, DateTime.UtcNow.ToString("yyyy-MM-dd-HHmmss-ffff")))
        {
        }
        #endregion

        #region functional methods
        /// <summary>
        /// Returns an empty string without work when an earlier call succeeded; a failed extraction
        /// leaves IsExtracted false. File.Copy here is outside any try, so if OriginZipPath already
        /// exists the IOException reaches the caller instead of becoming a message.
        /// </summary>
        public string Extract()
        {
            if (IsExtracted)
            {
                return string.Empty;
            }
            if (!Directory.Exists(OutputDirectory))
            {
                Directory.CreateDirectory(OutputDirectory);
            }
            File.Copy(SourceZipPath, OriginZipPath);

            string r = ExtractBundle(OriginZipPath, TempDirectory, ExtractedZipFolderList);
            if (string.IsNullOrEmpty(r))
            {
                IsExtracted = true;
                Logging.Info("Extract Scout bundle successfully");
                return string.Empty;
            }
            return r;
        }
        /// <summary>
        /// Wipes and recreates the destination, unpacks the archive, then scans every file
        /// extracted at any depth. Each .zip found is unpacked into a folder with the same path
        /// minus the extension and then deleted, recursing so zips inside it are handled too. Files
        /// ending in .tar.bz2 are deleted without being unpacked. Example: Temp\logs\a.zip becomes
        /// folder Temp\logs\a, which is added to zipList.
        /// </summary>
        public static string ExtractBundle(string sourceFilePath, string destinationDirectoryPath, List<string> zipList)
        {
            try
            {
                if (!Directory.Exists(sourceFilePath) && !File.Exists(sourceFilePath))
                {
                    Logging.Info("Source path didn't exist: " + sourceFilePath);
                    return "Extract bundle failed.";
                }
                if (Directory.Exists(destinationDirectoryPath))
                {
                    Directory.Delete(destinationDirectoryPath, true);
                }
                Directory.CreateDirectory(destinationDirectoryPath);

                System.IO.Compression.ZipFile.ExtractToDirectory(sourceFilePath, destinationDirectoryPath);

                // The file list is taken once before the loop, so files produced by the recursive
                // calls are not revisited here; the recursion itself covers them.
                foreach (string fileNamePath in Directory.GetFiles(destinationDirectoryPath, "*.*", SearchOption.AllDirectories))
                {
                    if (fileNamePath.EndsWith(originZipSuffix, StringComparison.CurrentCultureIgnoreCase))
                    {
                        string folderName = fileNamePath.Substring(0, fileNamePath.Length - originZipSuffix.Length);
                        zipList.Add(folderName);
                        // Sorting by length and then reversing keeps longer paths first, so a
                        // nested folder always comes before any folder containing it, whose path
                        // is a shorter prefix.
                        zipList.Sort((x, y) => (x.Length).CompareTo(y.Length));
                        zipList.Reverse();
                        ExtractBundle(fileNamePath, folderName, zipList);
                        File.Delete(fileNamePath);
                    }
                    else if (fileNamePath.EndsWith(".tar.bz2"))
                    {
                        File.Delete(fileNamePath);
                    }
                }
            }
            catch (Exception ex)
            {
                return "Extract Zip file failed with exception: " + ex.Message;
            }
            return string.Empty;
        }

        /// <summary>
        /// Zips each recorded folder into a sibling .zip and deletes the folder, stopping at the
        /// first error, then zips the whole Temp tree into TargetZipPath. The list order puts
        /// nested folders ahead of their parents.
        /// </summary>
        public string Compress()
        {
            string err = "";
            foreach (string folderName in ExtractedZipFolderList)
            {
                string sourceFolderName = TempDirectory + folderName;
                err = CompressZipFile(sourceFolderName, sourceFolderName + originZipSuffix);
                if (err != "")
                {
                    return err;
                }
                Directory.Delete(sourceFolderName, true);
            }
            return CompressZipFile(TempDirectory, TargetZipPath);
        }

        /// <summary>
        /// Replaces any archive already at the destination; a missing source folder returns a
        /// message instead of throwing.
        /// </summary>
        public static string CompressZipFile(string sourceDirectoryName, string destinationArchiveFileName)
        {
            try
            {
                if (!Directory.Exists(sourceDirectoryName))
                {
                    return sourceDirectoryName + " does not exist.";
                }
                if (File.Exists(destinationArchiveFileName))
                {
                    File.Delete(destinationArchiveFileName);
                }

                ZipFile.ZipFile.CreateFromDirectory(
                                sourceDirectoryName,
                                destinationArchiveFileName,
                                CompressionLevel.Optimal,
                                false);
            }
            catch (Exception ex)
            {
                return "Compress Zip file failed with exception: " + ex.Message;
            }
            return string.Empty;
        }

        /// <summary>
        /// When parseEventlog is false, drops any path containing "event log" in any case, such as
        /// a file under an "Event Logs" folder.
        /// </summary>
        public string[] GetExtractedFiles(bool parseEventlog)
        {
            var files = Directory.GetFiles(TempDirectory, "*.*", SearchOption.AllDirectories);
            if (!parseEventlog)
            {
                return files.Where(f => !f.ToLower().Contains("event log")).ToArray();
            }
            return files;
        }

        /// <summary>
        /// Returns every Manifest.xml found under Temp, or an empty array, never null.
        /// </summary>
        public string[] GetManifestXmlPath()
        {
            var files = Directory.GetFiles(TempDirectory, "Manifest.xml", SearchOption.AllDirectories);
            if(files.Length != 0)
            {
                Logging.Info("Found manifest file ");
                return files;
            }
            Logging.Info("Cannot find manifest file Manifest.xml");
            return new string[] { };
        }

        /// <summary>
        /// Overwrites path with the masked zip and deletes Temp, leaving the rest of
        /// OutputDirectory in place. SavedZipPath is set before the copy, so it points at
        /// TargetZipPath even if the copy fails.
        /// </summary>
        public string SaveUploadBundle(string path)
        {
            try
            {
                SavedZipPath = TargetZipPath;
                File.Delete(path);
                File.Copy(SavedZipPath, path);
                Directory.Delete(TempDirectory, true);
            }
            catch (System.Exception ex)
            {
                return "Save upload bundle faild with exception: " + ex.Message;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses path only for its folder and file name. For "D:\out\case1.zip" the masked zip goes
        /// to "D:\out\case1_masked.zip", the merged CSV to "D:\out\case1_merged.csv", and the
        /// mapping files to "D:\out\case1_mapping.json" and "D:\out\case1_mapping.csv". The masked
        /// zip is always attempted and the other files only if they exist. Errors are gathered one
        /// per line, so the result is empty only if every move succeeded.
        /// </summary>
        public string SaveBundle(string path)
        {
            string folderName = Path.GetFileNameWithoutExtension(path);
            string folderPath = Path.GetDirectoryName(path);
            var sb = new StringBuilder();
            SavedZipPath = Path.Combine(folderPath, folderName + replacedZipSuffix);
            var err = saveBundleFile(TargetZipPath, folderPath, folderName, replacedZipSuffix);
            if (err != String.Empty)
            {
                sb.AppendLine(err);
            }
            if (File.Exists(MergedCsvPath))
            {
                err = saveBundleFile(MergedCsvPath, folderPath, folderName, mergedCsvSuffix);
                if (err != String.Empty)
                {
                    sb.AppendLine(err);
                }
            }
            if (File.Exists(MergedTxtPath))
            {
                err = saveBundleFile(MergedTxtPath, folderPath, folderName, mergedTxtSuffix);
                if (err != String.Empty)
                {
                    sb.AppendLine(err);
                }
            }
            if (File.Exists(SavedMappingTablePath))
            {
                err = saveBundleFile(SavedMappingTablePath, folderPath, folderName, mappingtablSuffix);
                // Recorded even when the move failed, so later reads look in the new location.
                savedMappingTablePath = Path.Combine(folderPath, folderName + mappingtablSuffix);
                if (err != String.Empty)
                {
                    sb.AppendLine(err);
                }
            }
            if (File.Exists(SavedMappingTableCsvPath))
            {
                err = saveBundleFile(SavedMappingTableCsvPath, folderPath, folderName, mappingtablCsvSuffix);
                savedMappingTableCsvPath = Path.Combine(folderPath, folderName + mappingtablCsvSuffix);
                if (err != String.Empty)
                {
                    sb.AppendLine(err);
                }
            }

            // Removes the whole working folder, including Temp and the copied source zip; this
            // call is outside any try, so a failure throws to the caller.
            Directory.Delete(OutputDirectory, true);
            return sb.ToString();
        }

        /// <summary>
        /// Acts as a replacing move: deletes any file at the target, copies the source there, then
        /// deletes the source. Its message holds the full exception text with stack trace, while
        /// the other methods return only the exception message.
        /// </summary>
        private string saveBundleFile(string sourcePath, string folderPath, string namePrefix, string nameSuffix)
        {
            try
            {
                var savePath = Path.Combine(folderPath, namePrefix + nameSuffix);
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }
                File.Copy(sourcePath, savePath);
                File.Delete(sourcePath);
            }
            catch (System.Exception ex)
            {
                return "Save bundle faild with exception: " + ex.ToString();
            }
            return string.Empty;
        }
        #endregion
    }
}
