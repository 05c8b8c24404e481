/*
 * Holds the static state for one collection and upload session, shared by the whole process. Reset
 * starts a session: it stamps the time and id, creates a random temp folder with a site subfolder,
 * and then starts system-info collection on a background task that writes into that folder.
 * DoDataMasking masks a collected zip and saves the masked bundle, flagging isMaskingInProgress
 * while it runs. Because every member is static, a second Reset replaces all the session state,
 * including sysinfoTask.
 */
using ScoutUtil.Models;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.DataMasking.Business;
using ScoutUtil.Utils.Schedule;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Telemetry;
using Telemetry.HeaderGeneration;
using Telemetry.Journal;

namespace ScoutUtil.Utils.TelemetryService
{
    public static class UploadContext
    {
        public static CollectionJournal journal { get; set; }
        public static UserInput userInput { get; set; }
        public static string collectionId { get; set; }
        public static string collectionFolder { get; set; }
        public static string RalveVanSite { get; set; }
        public static DateTime initialTime { get; set; }
        public static HashSet<string> CollectedMachines { get; set; }
        
        public static List<RowCDFData> SelectedMachines { get; set; }
        public static UploadSchedule userSelectedSchedule { get; set; }
        public static string uploadToken { get; set; }
        public static int uploadType { get; set; }
        public static CDFTraceType CdfResultType { get; set; }
        public static CredentialType credentialType { get; set; }
        public static Task<CollectionJournal> sysinfoTask { get; set; }
        public static Task DeDuplicatePVSDatabaseTask { get; set; }
        public static ConcurrentSet<string> CDFFailedMachines { get; set; }

        public static bool isMaskingInProgress { get; set; }
        /// <summary>
        /// Derived from whether DataMaskingArguments is set. Assigning false clears the arguments;
        /// assigning true changes nothing, so to enable masking you set DataMaskingArguments
        /// itself.
        /// </summary>
        public static bool IsDataMaskingEnabled
        {
            get => DataMaskingArguments != null;
            set
            {
                if (value == false)
                {
                    DataMaskingArguments = null;
                }
            }
        }
        public static ScoutBundle MaskedBundle { get; set; }
        public static Arguments DataMaskingArguments { get; set; }
        /// <summary>
        /// Returns an empty string when masking is off. Otherwise it returns the masker's error
        /// text, an error for a missing output zip, an exception message, or the result of the save
        /// call; it never throws.
        /// </summary>
        public static string DoDataMasking(string sourceZipPath, bool isUpload, Action progress)
        {
            try
            {
                if (DataMaskingArguments == null)
                {
                    return string.Empty;
                }

                Logging.Info("DataMasking is enabled.");
                Logging.Info($"Start masking for {sourceZipPath}");

                isMaskingInProgress = true;
                // This writes to the shared arguments object, so the path stays there after the
                // call.
                DataMaskingArguments.ZipFilePath = sourceZipPath;

                var dContext = new DataMasking.DataContext(DataMaskingArguments, progress);
                var error = DataMasking.Worker.Mask(dContext);
                if (error != string.Empty)
                {
                    Logging.Error("Error(s) occured when masking files.");
                    return error;
                }
                MaskedBundle = dContext.Bundle;

                if (File.Exists(MaskedBundle.TargetZipPath) == false)
                {
                    error = "Masked zip file is not generated";
                    Logging.Error(error);
                    // For an upload, the unmasked source zip is deleted when no masked zip was
                    // produced.
                    if (isUpload)
                    {
                        File.Delete(sourceZipPath);
                    }
                    return error;
                }

                if (isUpload)
                {
                    error = MaskedBundle.SaveUploadBundle(sourceZipPath);
                }
                else
                {
                    error = MaskedBundle.SaveBundle(sourceZipPath);
                }

                return error;
            }
            catch (Exception ex)
            {
                Logging.Error("Data masking fails with exception: " + ex.Message);
                return ex.Message;
            }
            finally
            {
                // Runs on every exit, including errors and exceptions, so the flag cannot be left
                // set.
                isMaskingInProgress = false;
            }
        }
        /// <summary>
        /// Call order matters. initialTime is set first so that DefaultBundleName, used by the
        /// background collection, carries this session's time. collectionFolder is assigned and
        /// created before the task starts, because the package writer writes into it.
        /// </summary>
        public static void Reset()
        {
            initialTime = DateTime.UtcNow;
            journal = new CollectionJournal();
            userInput = new UserInput();
            userSelectedSchedule = new UploadSchedule();
            collectionId = Guid.NewGuid().ToString();
            CollectedMachines = new HashSet<string>();
            // Gives a fresh, random-named folder under the user's temp path, one per session.
            collectionFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            SelectedMachines = null;
            CDFFailedMachines = new ConcurrentSet<string>();
            CreateTemporaryDirectory();
            sysinfoTask = Task.Run(() => CollectSysInfo());
        }

        private static void CreateTemporaryDirectory()
        {
            string siteName = EnvironmentDetector.GetSiteName();
            // A blank site name falls back to the folder name "RalveVanSite".
            RalveVanSite = string.IsNullOrWhiteSpace(siteName) ? "RalveVanSite" : siteName;
            Directory.CreateDirectory(collectionFolder);
            Directory.CreateDirectory(Path.Combine(collectionFolder, RalveVanSite));
        }

        /// <summary>
        /// Builds a package context from the "params" part of the default upload parameters. These
        /// carry the default bundle name and no size, sr or desc.
        /// </summary>
        private static CollectionJournal CollectSysInfo()
        {
            try
            {
                var context = PackageContext.createContextFromSavedFile
                    (
                        UploadHeader.GetUploadParams()["params"]
                    );

                //reset journal log
                context.Journal = new CollectionJournal();
                context.CollectType = CollectTypeEnum.CallHome;
                context.Header = new Header();
                // Copies the version, upload time and credential type entries into the context
                // header.
                foreach (var pair in UploadHeader.GetUploadHeader())
                {
                    context.Header[pair.Key] = pair.Value;
                }

                // Write files
                var collector = new Telemetry.Collection.SysinfoCollector();
                collector.Collect(SysinfoCollectorAdaptor.FileSystemPackageWriter.Instance, context);

                return context.Journal;
            }
            catch (Exception e)
            {
                // On any failure it logs and returns an empty journal, so awaiting sysinfoTask
                // does not fault.
                Logging.Error($"CollectSysInfo exception: {e.StackTrace}", e);
            }

            return new CollectionJournal();
        }

        /// <summary>
        /// For example, machine "VDA01" with IssueDetected gives "VDA01_cdf_yes.etl"; an unlisted
        /// trace type leaves the tag empty and gives "VDA01_cdf_.etl".
        /// </summary>
        public static string CDFFileNameWithTag(string machineName, CDFTraceType CdfResultType)
        {
            string traceTag;
            switch (CdfResultType)
            {
                case CDFTraceType.IssueDetected:
                    traceTag = "yes";
                    break;
                case CDFTraceType.NoIssueDetected:
                    traceTag = "no";
                    break;
                case CDFTraceType.NotSure:
                    traceTag = "working";
                    break;
                default:
                    traceTag = "";
                    break;
            }
            return machineName + "_cdf_" + traceTag + ".etl";
        }
    }
    
    /// <summary>
    /// Holds the user-entered upload fields; Reset replaces it with an empty instance.
    /// </summary>
    public class UserInput
    {
        public string userName;
        public string passWord;
        public string description;
        public string serviceRequest;
        public string uploadName;

        public UserInput()
        {
        }
    }
}
