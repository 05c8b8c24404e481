/*
 * Writes a collected bundle to a chosen path and reports progress, cancellation and outcome
 * through callbacks. When Global.ExistingScoutBundlePath is set, that bundle is copied to the
 * target unless the paths match, and is then masked. Otherwise the code waits for the system info
 * and deduplication tasks and merges their journal into UploadContext.journal. It then writes
 * journal.json into the collection folder, zips the folder, appends header.json and
 * header.upload.json, deletes the folder and masks the archive. The outcome reaches
 * OnSaveBundleSuccess or OnMaskBundleFailure, and cancellation or any exception reaches
 * OnSaveBundleFailure. State is shared through the static UploadContext.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using ScoutUtil.Utils;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.DataMasking;
using ScoutUtil.Utils.TelemetryService;
using ScoutUtil.Utils.ZipFile;


namespace ScoutUI.ViewModels
{
    /// <summary>
    /// Implements IProgress&lt;int&gt; so the zip routine can push progress straight into this
    /// object.
    /// </summary>
    internal class SaveProgressViewModel : BaseViewModel, IProgress<int>
    {
        private readonly string saveFilePath;
        private int _saveProgressValue;

        public string MachineNames { get; set; }
        public string BundleName { get; set; }

        public int SaveProgressValue
        {
            get { return _saveProgressValue; }
            set
            {
                _saveProgressValue = value;
                OnPropertyChanged("SaveProgressValue");
            }
        }
        public DelegateCommand SaveBundleCommand { get; private set; }
        public DelegateCommand CancelSaveCommand { get; private set; }

        /// <summary>
        /// One source per instance. A CancellationTokenSource cannot be reset, so after a cancel
        /// its token stays cancelled for any later save made with this instance.
        /// </summary>
        private readonly CancellationTokenSource cts;

        // Raised when save bundle suceeds or fails
        public Action<SaveBundleSuccessEventArgs> OnSaveBundleSuccess;
        /// <summary>
        /// The owner has to assign this callback and the two below, because the save path invokes
        /// them directly.
        /// </summary>
        public Action<SaveBundleFailureEventArgs> OnSaveBundleFailure;

        public Action<MaskBundleFailureEventArgs> OnMaskBundleFailure;
        /// <summary>
        /// Called from Report when masking is enabled, and also handed to DoDataMasking so masking
        /// can signal progress.
        /// </summary>
        public Action OnMaskBundleProgress;

        public SaveProgressViewModel(string saveFilePath)
        {
            this.saveFilePath = saveFilePath;
            cts = new CancellationTokenSource();

            // Initialize commands
            SaveBundleCommand = new DelegateCommand();
            SaveBundleCommand.ExecuteAction = SendBundle;

            // Initialize Cancel Command
            CancelSaveCommand = new DelegateCommand();
            CancelSaveCommand.ExecuteAction = HandleCancelCommand;

            // Progress starts at zero; the zip routine raises it through Report.
            SaveProgressValue = 0;

            //we set isMaskingInProgress=false as we are writing compressed bundle only.
            UploadContext.isMaskingInProgress = false;
            BundleName = Path.GetFileName(saveFilePath);
            // Joins the collected machine names with commas; machines A and B, for example, give
            // "A,B".
            MachineNames = String.Join(",", UploadContext.CollectedMachines.ToList());
        }

        /// <summary>
        /// Implementing method from IProgress&lt;int&gt;
        /// </summary>
        /// <param name="value"></param>
        public void Report(int value)
        {
            // With masking enabled the numeric value is ignored, and progress is only signalled
            // through the callback.
            if (UploadContext.IsDataMaskingEnabled)
            {
                OnMaskBundleProgress();
            }
            else
            {
                SaveProgressValue = value;
            }
        }

        private void SendBundle(object commandParam)
        {
            // While masking is running the command only logs and returns, so repeated clicks start
            // no second save.
            if (UploadContext.isMaskingInProgress)
            {
                Logging.Info("Data masking is in progress");
                return;
            }
            // Not awaited: SaveBundleAsync catches its own exceptions, and results arrive only
            // through the callbacks.
            SaveBundleAsync(saveFilePath);
        }

        private async Task SaveBundleAsync(string saveFilePath)
        {
            try
            {
                // Clears the target first, because File.Copy without overwrite throws if the
                // destination exists. The existing bundle itself is never deleted when it is also
                // the target.
                if (File.Exists(saveFilePath) && (saveFilePath != Global.ExistingScoutBundlePath))
                {
                    File.Delete(saveFilePath);
                }

                var error = String.Empty;
                if (!String.IsNullOrEmpty(Global.ExistingScoutBundlePath))
                {
                    if (saveFilePath != Global.ExistingScoutBundlePath)
                    {
                        File.Copy(Global.ExistingScoutBundlePath, saveFilePath);
                    }

                    // Masking runs on a thread pool thread; the closure carries its error string
                    // back to the checks below.
                    await Task.Run(() =>
                    {
                        error = UploadContext.DoDataMasking(saveFilePath, false, OnMaskBundleProgress);
                    });

                    if (error != String.Empty)
                    {
                        OnMaskBundleFailure(new MaskBundleFailureEventArgs() { ErrorString = error });
                    }
                    else
                    {
                        OnSaveBundleSuccess(new SaveBundleSuccessEventArgs() { SaveBundlePath = saveFilePath });
                    }
                }
                else
                {
                    // The system info task yields a journal of key/value entries, and
                    // deduplication must finish before the collection folder is zipped.
                    var sysinfoJournal = await UploadContext.sysinfoTask;
                    await UploadContext.DeDuplicatePVSDatabaseTask;

                    // Merge journals
                    foreach (var e in sysinfoJournal)
                    {
                        // On a matching key, the system info entry overwrites the entry already in
                        // the journal.
                        UploadContext.journal[e.Key] = e.Value;
                    }

                    // Collect all collection operations asynchronously
                    await Task.Run(() =>
                    {
                        // journal.json goes into the collection folder before zipping so that it
                        // ends up inside the archive. The zip step then receives cts.Token for
                        // cancellation and this object as its progress sink.
                        using (var fileStream = new FileStream(Path.Combine(UploadContext.collectionFolder, "journal.json"), FileMode.Create))
                        {
                            // Write collected data
                            UploadContext.journal.WriteToStream(fileStream);
                        }

                        // Convert collected data into a zip file
                        ScoutUtil.Utils.ZipFile.ZipFile.CreateFromDirectory(UploadContext.collectionFolder, saveFilePath, CompressionLevel.Optimal, false, cts.Token, this);

                        // Append header information entry to zip file
                        using (var fileStream = new FileStream(saveFilePath, FileMode.Open))
                        {
                            // Open zip file for updates
                            using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Update))
                            {
                                // Write header entry
                                using (var writer = new StreamWriter(archive.CreateEntry("header.json").Open()))
                                {
                                    // Append header to zip file
                                    var headerString = new JavaScriptSerializer().Serialize(UploadHeader.GetUploadHeader());
                                    // The serialized upload header becomes the content of the
                                    // header.json entry, added to the finished zip in update mode.
                                    writer.Write(headerString);
                                }

                                // Write upload parameters entry
                                using (var uploadWriter = new StreamWriter(archive.CreateEntry("header.upload.json").Open()))
                                {
                                    // header.upload.json is written in the same update session, so
                                    // both header entries are committed when the archive and
                                    // stream are disposed.
                                    var uploadParamsString = new JavaScriptSerializer().Serialize(UploadHeader.GetUploadParams(-1L, Path.GetFileName(saveFilePath), null, null));
                                    uploadWriter.Write(uploadParamsString);
                                }
                            }
                        }

                        // Delete Data Directory
                        Directory.Delete(UploadContext.collectionFolder, true);
                        // Masking runs on the finished zip after the collection folder is removed,
                        // still inside the same background task.
                        error = UploadContext.DoDataMasking(saveFilePath, false, OnMaskBundleProgress);
                    });

                    // Any non-empty error string is reported as a masking failure rather than a
                    // save failure.
                    if (error != String.Empty)
                    {
                        OnMaskBundleFailure(new MaskBundleFailureEventArgs() { ErrorString = error });
                    }
                    else
                    {
                        OnSaveBundleSuccess(new SaveBundleSuccessEventArgs() { SaveBundlePath = saveFilePath });
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancelling during zipping reaches this branch, and the owner is told the save
                // failed at this path.
                Logging.Error("Save operation cancelled by user.");

                OnSaveBundleFailure(new SaveBundleFailureEventArgs() { SaveBundlePath = saveFilePath });
            }

            catch (Exception ex)
            {
                while (ex.InnerException != null) { ex = ex.InnerException; };
                // Unwraps to the innermost exception first, so the log and journal show the root
                // cause and not a wrapper.
                Logging.Error("Exception while saving bundle: " + ex.StackTrace);
                UploadContext.journal.AddMessage(this.GetType().Name, "Exception while saving bundle: {0}", ex.Message);

                OnSaveBundleFailure(new SaveBundleFailureEventArgs() { SaveBundlePath = saveFilePath });
            }
        }

        private void HandleCancelCommand(object commandParam)
        {
            // Only signals the token; the save stops where the token is observed and ends in the
            // OperationCanceledException branch.
            cts.Cancel();
        }
    }

    /// <summary>
    /// Payload for OnSaveBundleSuccess, carrying the path of the written bundle.
    /// </summary>
    public class SaveBundleSuccessEventArgs
    {
        public string SaveBundlePath;
    }

    /// <summary>
    /// Payload for OnSaveBundleFailure, raised on cancellation or any exception.
    /// </summary>
    public class SaveBundleFailureEventArgs
    {
        public string SaveBundlePath;
    }

    /// <summary>
    /// Payload for OnMaskBundleFailure, carrying the non-empty error returned by DoDataMasking.
    /// </summary>
    public class MaskBundleFailureEventArgs
    {
        public string ErrorString { get; set; }
    }
}
