/*
 * Base class for cmdlets that work on subscription CSV files. It accepts either a store object or
 * a store name, plus a file path. The path is turned into an absolute path against the PowerShell
 * session's current location. Reading is lazy: each line becomes a SubscriptionInfoWithUserName
 * item, with progress reported along the way. A bad subscription status throws and stops the read,
 * while an empty property only writes a warning and the read goes on.
 */
namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.StoreFront.SubscriptionsStore.Properties;

    public class SubscriptionStoreFileOperationBase : SubscriptionStoreCmdletBase
    {
        private const string StoreServiceToProcessSubscriptionsFor = "Store service to process subscriptions for";
        private const string PathOfCsvFile = "Path of csv file";
        protected const string Noun = "StoreSubscriptions";
        private const int ReportProgressFrequency = 1000;
        protected const string StoreObjectParameterSetName = "StoreObjectSet";
        protected const string StoreNameParameterSetName = "StoreNameSet";
        private string filePath;

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = StoreObjectParameterSetName, HelpMessage = StoreServiceToProcessSubscriptionsFor)]
        [ValidateNotNull]
        public Obrotro.StoreFront.Model.Store.StoreService StoreService { get; set; }

        [Parameter(Position = 1, Mandatory = true, ParameterSetName = StoreObjectParameterSetName, HelpMessage = PathOfCsvFile)]
        [Parameter(Position = 1, Mandatory = true, ParameterSetName = StoreNameParameterSetName, HelpMessage = PathOfCsvFile)]
        public string FilePath
        {
            get
            {
                return this.filePath;
            }

            set
            {
                // The path is resolved when the parameter is bound, so a relative path follows the
                // session's location (for example after Set-Location) rather than the process
                // directory.
                this.filePath = ResolveRelativePathWithCorrectCurrentDirectory(value);
            }
        }

        protected SubscriptionStoreFileOperationBase()
            : base()
        {
            // DefaultChunkSize and ChunkSize come from the base class; the constructor only sets
            // the default value.
            this.ChunkSize = DefaultChunkSize;
        }

        /// <summary>
        /// This is an iterator, so the file is opened on the first enumeration and closed when
        /// enumeration ends or is disposed. Items are parsed one line at a time and are not held
        /// together in memory.
        /// </summary>
        protected IEnumerable<SubscriptionInfoWithUserName> ReadSubscriptionsFromFile(string fileSystemPath)
        {
            long fileSize = new FileInfo(fileSystemPath).Length;
            using (var reader = new StreamReader(fileSystemPath))
            {
                int reportProgressCounter = 0;  
                                
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    SubscriptionInfoWithUserName item = SubscriptionInfoWithUserName.Deserialize(
                        line,
                        this.ReportInvalidSubscriptionStatus,
                        this.ReportEmptyProperty);

                    // Lines that deserialize to null are skipped and do not count toward progress.
                    if (item != null)
                    {
                        // The post-increment compares the old value, so with a frequency of 1000
                        // progress is reported on the 1001st valid item, and after that once every
                        // 1001 items.
                        if (reportProgressCounter++ == ReportProgressFrequency)
                        {
                            reportProgressCounter = 0;
                            // StreamReader reads ahead into a buffer, so the stream position and
                            // this percentage can run ahead of the line just parsed.
                            this.ReportProgress((int)((double)reader.BaseStream.Position / fileSize * 100));
                        }

                        yield return item;
                    }
                }
            }
        }

        private static string ResolveRelativePathWithCorrectCurrentDirectory(string path)
        {
            string previousCurrentDirectory = Directory.GetCurrentDirectory();
            try
            {
                string runspaceFsPath = new SessionState().Path.CurrentFileSystemLocation.Path;
                // The current directory is process-wide, so it is switched only long enough for
                // GetFullPath and always restored in the finally block.
                Directory.SetCurrentDirectory(runspaceFsPath);

                string fullPath = Path.GetFullPath(path);
                return fullPath;
            }
            finally
            {
                Directory.SetCurrentDirectory(previousCurrentDirectory);
            }
        }

        protected void ReportInvalidSubscriptionStatus(string subscriptionId)
        {
            // Throwing here aborts the enumeration that is in progress.
            throw new Exception(string.Format(Resources.InvalidSubscriptionStatus, subscriptionId));
        }

        protected void ReportEmptyProperty(string subscriptionId, string propertyName)
        {
            this.WriteWarning(string.Format(Resources.PropertyHasNoValue, subscriptionId, propertyName));
        }
    }
}
