/*
 * Carries out the subscription work behind the import, export, restore and upgrade operations by
 * calling the local subscriptions management service over a named pipe. Each public operation
 * first resolves a Store, either by friendly name or by site id and virtual path. It does this by
 * walking the framework's feature instances up to a DazzleResources instance and its web
 * application, whose ServiceRef names the Store to the service. A new client proxy is opened for
 * each operation and disposed at its end. Import sends entries in chunks, export reads keys and
 * then fetches entries by key in chunks, and upgrade streams database entries into import.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.SubscriptionsManagement.Client;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.SubscriptionsStore.Properties;
using Guid = System.Guid;
using Resources = Obrotro.StoreFront.SubscriptionsStore.Properties.Resources;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport
{
    /// <summary>
    /// Class that encapsulates the common subscription store related operations for import, export and restore.
    /// </summary>
    public class SubscriptionsController
    {
        /// <summary>
        /// GetServiceClient uses this address for every operation. A net.pipe address on localhost
        /// only reaches a service on the same machine.
        /// </summary>
        public const string SubscriptionsManagementServiceEndpointAddress = @"net.pipe://localhost/Obrotro/SubscriptionsManagement";
        /// <summary>
        /// 1 &lt;&lt; 30 is 1,073,741,824 bytes, the largest single message the streamed binding
        /// accepts.
        /// </summary>
        public const long MaxReceivedMessageSize = 1L << 30;     // 1GB
        /// <summary>
        /// Upgrade reports progress once every 201 entries. The counter is compared before it is
        /// incremented, so it must pass through 0 to 200 before each report.
        /// </summary>
        private const int UpdateReportingFrequency = 200;             // expressed in number of subscriptions read

        #region Import methods
        /// <summary>
        /// Import subscriptions from sources and replace existing entries.
        /// </summary>
        /// <param name="storeName">Store friendly name</param>
        /// <param name="subscriptions">Subscriptions to be imported</param>
        public void ImportSubscriptions(string storeName, IEnumerable<SubscriptionInfoWithUserName> subscriptions,
            int chunkSize)
        {
            // The Store is resolved before the proxy is opened, so an unknown name throws
            // StoreNotFoundException without connecting to the service.
            string serviceRef = FindStoreInfoForStore(storeName).ServiceRef;
            using (var serviceClient = GetServiceClient())
            {
                // One proxy serves every chunk, and each chunk is a single
                // AddOrUpdateSubscriptions call. An exception partway through leaves the earlier
                // chunks already stored.
                foreach (var subscriptionList in subscriptions.ChunkToArrays(chunkSize))
                {
                    serviceClient.AddOrUpdateSubscriptions(serviceRef, subscriptionList);
                }
            }
        }

        /// <summary>
        /// Import subscriptions from sources and replace existing entries.
        /// </summary>
        /// <param name="storeService">StoreService</param>
        /// <param name="subscriptions">Subscriptions to be imported</param>
        public void ImportSubscriptions(StoreService storeService, IEnumerable<SubscriptionInfoWithUserName> subscriptions,
            int chunkSize)
        {
            // Works like the name-based overload, except that the Store is matched by site id and
            // virtual path.
            string serviceRef = FindStoreInfoForStore(storeService).ServiceRef;
            using (var serviceClient = GetServiceClient())
            {
                foreach (var subscriptionList in subscriptions.ChunkToArrays(chunkSize))
                {
                    serviceClient.AddOrUpdateSubscriptions(serviceRef, subscriptionList);
                }
            }
        }
        #endregion

        #region Export method
        /// <summary>
        /// Export subscriptions from a Store to a file.
        /// </summary>
        /// <param name="storeName">Store friendly name</param>
        /// <param name="export">Callback to return a stream containing the subscriptions to be exported.</param>
        /// <param name="reportProgressAction">Optional callback to report export progress.</param>
        /// <param name="chunkSize">Chunk size for backend subscription read</param>
        /// <param name="updatedSince">If set returns only the subscriptions that were updated at or after given time</param>
        public void ExportSubscriptions(string storeName, Action<SubscriptionInfoWithUserName> export,
            Action<int> reportProgressAction, int chunkSize, DateTime? updatedSince = null)
        {
            // An empty name is also rejected with ArgumentNullException, before any lookup is
            // made.
            if (string.IsNullOrEmpty(storeName))
            {
                throw new ArgumentNullException("storeName");
            }
            if (export == null)
            {
                throw new ArgumentNullException("export");
            }

            string serviceRef = FindStoreInfoForStore(storeName).ServiceRef;
            ExecuteExport(export, reportProgressAction, chunkSize, updatedSince, serviceRef);
        }

        /// <summary>
        /// Export subscriptions from a Store to a file.
        /// </summary>
        /// <param name="storeService">StoreService</param>
        /// <param name="export">Callback to return a stream containing the subscriptions to be exported.</param>
        /// <param name="reportProgressAction">Optional callback to report export progress.</param>
        /// <param name="chunkSize">Chunk size for backend subscription read</param>
        /// <param name="updatedSince">If set returns only the new subscriptions that were updated at or after given time</param>
        public void ExportSubscriptions(StoreService storeService, Action<SubscriptionInfoWithUserName> export,
            Action<int> reportProgressAction, int chunkSize, DateTime? updatedSince = null)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }
            if (export == null)
            {
                throw new ArgumentNullException("export");
            }

            string serviceRef = FindStoreInfoForStore(storeService).ServiceRef;
            ExecuteExport(export, reportProgressAction, chunkSize, updatedSince, serviceRef);
        }

        /// <summary>
        /// Reads all matching keys first, then fetches the entries by key in groups of chunkSize
        /// and hands each entry to export. Progress is reported after each full group as keys read
        /// over total keys, and 100 is reported once at the end. The final partial group adds no
        /// value of its own, so 250 keys with chunkSize 100 report 40, 80 and then 100.
        /// </summary>
        private static void ExecuteExport(Action<SubscriptionInfoWithUserName> export, Action<int> reportProgressAction,
            int chunkSize, DateTime? updatedSince, string serviceRef)
        {
            using (var serviceClient = GetServiceClient())
            {
                // The count only decides whether to go on. The percentages below use the number of
                // keys actually read.
                int totalSubscriptions = updatedSince == null
                    ? serviceClient.GetSubscriptionsCount(serviceRef)
                    : serviceClient.GetUpdatedSubscriptionsCount(serviceRef, updatedSince.Value);
                if (totalSubscriptions == 0)
                {
                    Trace.WriteLine("There are no entries to export.");
                    return;
                }

                // The key list can be empty even when the count was not. In that case nothing is
                // exported and no progress is reported.
                var allSubscriptionKeys = GetSubscriptionKeys(serviceRef, serviceClient, updatedSince);
                if (allSubscriptionKeys.Count == 0)
                {
                    return;
                }

                int totalSubscriptionKeysRead = 0;
                // A negative chunkSize makes this List constructor throw
                // ArgumentOutOfRangeException. With zero, the Count check below never matches, so
                // every key ends up in the single final request.
                var nextSubscriptionKeysToRead = new List<string>(chunkSize);
                foreach (var currentSubscriptionKey in allSubscriptionKeys)
                {
                    nextSubscriptionKeysToRead.Add(currentSubscriptionKey);
                    if (nextSubscriptionKeysToRead.Count == chunkSize)
                    {
                        var subscriptions = serviceClient.GetSubscriptionsByKeys(serviceRef,
                            nextSubscriptionKeysToRead);
                        // Counts keys requested, not entries returned, so the percentage follows
                        // the keys even if the service returns fewer entries.
                        totalSubscriptionKeysRead += chunkSize;

                        if (reportProgressAction != null)
                        {
                            // The result is truncated to an integer: 100 of 300 keys gives 33.
                            reportProgressAction((int) (totalSubscriptionKeysRead/
                                                        (double) (allSubscriptionKeys.Count)*100));
                        }

                        foreach (var subscription in subscriptions)
                        {
                            export(subscription);
                        }

                        // Clearing starts the next group in the same list, keeping its capacity.
                        nextSubscriptionKeysToRead.Clear();
                    }
                }

                // Keys left over, fewer than chunkSize, are fetched in one last request.
                if (nextSubscriptionKeysToRead.Count > 0)
                {
                    var subscriptions = serviceClient.GetSubscriptionsByKeys(serviceRef,
                        nextSubscriptionKeysToRead);

                    foreach (var subscription in subscriptions)
                    {
                        export(subscription);
                    }
                }

                if (reportProgressAction != null)
                {
                    // This is reported even when the last group was partial, so a caller sees 100
                    // whenever anything was exported.
                    reportProgressAction(100);
                }
            }
        }

        //Get the list of all lines in the stream and returns the list
        private static List<string> GetSubscriptionKeys(string serviceRef, SubscriptionsManagementClientProxy serviceClient,
            DateTime? updatedSince)
        {
            // The service returns the keys as a text stream, one key per line. The whole list is
            // built in memory before any entry is fetched, and blank lines are kept as empty keys.
            using (var stream = updatedSince == null
                ? serviceClient.GetAllSubscriptionsKeys(serviceRef)
                : serviceClient.GetUpdatedSubscriptionsKeys(serviceRef, updatedSince.Value))
            {
                var subscriptionKeys = new List<string>();
                using (var streamReader = new StreamReader(stream))
                {
                    while (!streamReader.EndOfStream)
                    {
                        string currentLine = streamReader.ReadLine();
                        if (currentLine != null)
                        {
                            subscriptionKeys.Add(currentLine);
                        }
                    }
                }
                return subscriptionKeys;
            }
        }
        #endregion

        #region Restore method

        /// <summary>
        /// Mark all subscriptions for given Store as deleted.
        /// </summary>
        /// <param name="storeName">Store friendly name</param>
        public void MarkSubscriptionsDeleted(string storeName)
        {
            // Every entry of the Store is marked in one service call. Restore relies on this
            // running before the new entries are added.
            string serviceRef = FindStoreInfoForStore(storeName).ServiceRef;
            using (var serviceClient = GetServiceClient())
            {
                serviceClient.MarkSubscriptionsDeleted(serviceRef);
            }
        }

        /// <summary>
        /// Mark all subscriptions for given Store as deleted.
        /// </summary>
        /// <param name="storeService">StoreService</param>
        public void MarkSubscriptionsDeleted(StoreService storeService)
        {
            string serviceRef = FindStoreInfoForStore(storeService).ServiceRef;
            using (var serviceClient = GetServiceClient())
            {
                serviceClient.MarkSubscriptionsDeleted(serviceRef);
            }
        }

        #endregion

        #region Upgrade
        /// <summary>
        /// Upgrade subscriptions from the database to the subscriptions service.
        /// </summary>
        /// <param name="storeName">Store friendly name</param>
        /// <param name="reportProgressAction">Optional callback to report upgrade progress.</param>
        /// <param name="alreadyUpgradedConfirmationAction">
        /// Callback invoked when the Store has already been marked as updated. Return true to override the existing
        /// state and proceed to try updating subscriptions. Can be null.
        /// </param>
        /// <param name="chunkSize">chunkSize for import</param>
        public UpgradeResult UpgradeSubscriptions(string storeName, Action<int> reportProgressAction,
            Func<bool> alreadyUpgradedConfirmationAction, int chunkSize)
        {
            // Upgrade reads entries from the database that this DazzleResources instance points to
            // and imports them into the service for the same Store.
            var dazzleResourcesUpdateInstance = FindStoreInfoForStore(storeName).DazzleResourcesInstance;
            // Stops early only when the Store is already updated, a callback exists and the
            // callback declines. With no callback, an already updated Store is upgraded again.
            if (!UpdateStatus.NeedsUpdate(dazzleResourcesUpdateInstance)
                && alreadyUpgradedConfirmationAction != null
                && !alreadyUpgradedConfirmationAction())
            {
                return UpgradeResult.AlreadyMigrated;
            }

            string connectionString;
            // Both connection settings come from the instance's Data dictionary. A missing key
            // returns a result code instead of throwing.
            if (!dazzleResourcesUpdateInstance.Data.TryGetValue("ConnectionString", out connectionString))
            {
                return UpgradeResult.NoConnectionStringFound;
            }

            string providerName;
            if (!dazzleResourcesUpdateInstance.Data.TryGetValue("ProviderName", out providerName))
            {
                return UpgradeResult.NoProviderNameFound;
            }

            AdoSubscriptionsManager subscriptionsManager;
            int totalSubscriptions;
            try
            {
                // Only the manager's construction is guarded. A failure here is rethrown as
                // DatabaseConnectionException, with the password masked in the message and the
                // original kept as the inner exception. Errors from the count or the import below
                // propagate unchanged.
                subscriptionsManager = new AdoSubscriptionsManager(new CryptoServiceProviderRandomIdGenerator(),
                    connectionString, providerName);
            }
            catch (Exception exception)
            {
                string failureMessage = string.Format(Resources.DatabaseConnectionFailed,
                    storeName, HidePassword(connectionString), providerName);
                Trace.WriteLine("[UpgradeSubscriptions] " + failureMessage);
                throw new DatabaseConnectionException(failureMessage, exception);
            }
            // The count is used only for the trace message and as the denominator of the progress
            // percentages.
            totalSubscriptions = subscriptionsManager.GetSubscriptionsCount();
            if (totalSubscriptions == 0)
            {
                Trace.WriteLine(string.Format("[UpgradeSubscriptions] There are no existing subscriptions to be added to Store {0}",
                    storeName));
            }
            else
            {
                Trace.WriteLine(string.Format("[UpgradeSubscriptions] There are {0} subscriptions to be added to Store {1}",
                    totalSubscriptions,
                    storeName));
                // Entries stream through the progress wrapper into ImportSubscriptions. Reading
                // from the database, reporting progress and sending chunks therefore interleave as
                // the sequence is enumerated.
                ImportSubscriptions(storeName,
                    UpgradeSubscriptionsWithProgressReporting(subscriptionsManager.ExportUsersSubscriptions(),
                        totalSubscriptions, reportProgressAction), chunkSize);
            }
            // Also reached when there were no entries, so an empty database still marks the Store
            // updated. An exception during import skips this line and leaves the status unchanged.
            UpdateStatus.MarkUpdated(storeName);
            return UpgradeResult.Migrated;
        }

        private static string HidePassword(string connectionString)
        {
            // Matches password= or pwd=, ignoring case, up to the next semicolon. "Server=db;Pwd =
            // x1;" becomes "Server=db;Pwd=*****;", and a null connection string yields an empty
            // string.
            return Regex.Replace(connectionString ?? string.Empty, @"(?i)\b(password|pwd)\s*=\s*[^;]*", "$1=*****");
        }

        /// <summary>
        /// A lazy iterator: nothing runs until ImportSubscriptions enumerates it. Entries whose
        /// ResourceId cannot be converted are dropped without notice, but they still count toward
        /// totalSubscriptionsRead.
        /// </summary>
        private static IEnumerable<SubscriptionInfoWithUserName> UpgradeSubscriptionsWithProgressReporting(
                    IEnumerable<SubscriptionInfoWithUserName> subscriptions,
                    int totalSubscriptions, Action<int> reportProgressAction)
        {
            int progressUpdateCounter = 0;
            int totalSubscriptionsRead = 0;

            foreach (var subscription in subscriptions)
            {
                // With no callback, the counter is never reset and keeps growing, and nothing is
                // reported.
                if (progressUpdateCounter++ == UpdateReportingFrequency
                    && reportProgressAction != null)
                {
                    progressUpdateCounter = 0;
                    // Uses the number read before this entry. At the 201st of 1000 entries, 200
                    // have been read, so it reports 20.
                    reportProgressAction((int)((totalSubscriptionsRead / (double)totalSubscriptions) * 100));
                }

                totalSubscriptionsRead++;
                // The converted id is written back into the same object before it is yielded.
                subscription.ResourceId = UpgradeResourceId(subscription.ResourceId);
                if (!string.IsNullOrEmpty(subscription.ResourceId))
                {
                    yield return subscription;
                }
            }
        }

        /// <summary>
        /// Drops the prefix and then everything up to and including the next period. For example,
        /// "Obrotro.MPS.Farm1.App" becomes "App". A null, an empty value, a missing prefix or no
        /// further period all yield null.
        /// </summary>
        public static string UpgradeResourceId(string oldResourceId)
        {
            if (string.IsNullOrEmpty(oldResourceId))
            {
                return null;
            }
            if (!oldResourceId.StartsWith(OldResourcePrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            // Only the first period after the prefix is cut at, so "obrotro.mps.Farm1.App.Main"
            // gives "App.Main". The prefix check ignores case, while the rest keeps its case. A
            // trailing period, as in "Obrotro.MPS.Farm1.", gives an empty string, which the
            // upgrade iterator drops.
            string updatedResourceId = oldResourceId.Substring(OldResourcePrefix.Length);
            int indexOfCurrentPeriod = updatedResourceId.IndexOf('.');
            updatedResourceId = indexOfCurrentPeriod < 0 ? null : updatedResourceId.Substring(indexOfCurrentPeriod + 1);

            Trace.WriteLine(string.Format("[UpgradeResourceId] Convert id {0} --> {1}",
                oldResourceId, updatedResourceId));
            return updatedResourceId;
        }

        private const string OldResourcePrefix = @"Obrotro.MPS.";

        #endregion

        #region private helper methods

        /// <summary>
        /// Builds a new proxy on each call, with streamed transfer, the 1 GB message limit and a
        /// ten-minute send timeout. The caller owns the proxy and disposes it with using.
        /// </summary>
        private static SubscriptionsManagementClientProxy GetServiceClient()
        {
            var binding = new NetNamedPipeBinding
                              {
                                  TransferMode = TransferMode.Streamed,
                                  MaxReceivedMessageSize = MaxReceivedMessageSize,
                                  SendTimeout = TimeSpan.FromMinutes(10)
                              };
            var endpointAddress = new EndpointAddress(SubscriptionsManagementServiceEndpointAddress);
            return new SubscriptionsManagementClientProxy(binding, endpointAddress);
        }

        /// <summary>
        /// GetStoreInfo treats feature instances whose ClassType equals this value as
        /// DazzleResources instances.
        /// </summary>
        private static readonly Guid DazzleResourcesClass =
            new Guid("{5af80ac4-488f-43bb-a162-3cfef90ea5ff}");

        // Returns the web application instance for given DazzleResources instance
        private static WebApplicationInstance GetWebInstanceForDazzleResourcesInstance(
            IFrameworkController frameworkController, IFeatureInstance instance)
        {
            // Starts from the parent, never the given instance, and climbs until a
            // WebApplicationInstance is found. Reaching an instance with an empty parent id ends
            // the search with an exception rather than null.
            do
            {
                instance = frameworkController.GetInstance(instance.ParentInstance);
                var webInstance = instance as WebApplicationInstance;
                if (webInstance != null)
                {
                    return webInstance;
                }
                if (instance.ParentInstance == Guid.Empty)
                {
                    instance = null;
                }
            } while (instance != null);

            throw new Exception(Resources.WebApplicationForDazzleResourcesNotFound);
        }

        // Returns the DazzleResources instance for the given StoreInfo instance
        private static StoreInfo GetStoreInfo(IFrameworkController frameworkController, IFeatureInstance instance)
        {
            // Climbs from the given instance itself through its ancestors to the first
            // DazzleResources instance. Reaching a root without one yields null.
            while (instance != null)
            {
                if (instance.ClassType == DazzleResourcesClass)
                {
                    // The StoreInfo returned here always has a web application, because the lookup
                    // either finds one or throws.
                    return new StoreInfo
                    {
                       DazzleResourcesInstance = instance,
                       WebApplicationInstance = GetWebInstanceForDazzleResourcesInstance(frameworkController, instance),
                    };
                }
                if (instance.ParentInstance == Guid.Empty)
                {
                    return null;
                }

                instance = frameworkController.GetInstance(instance.ParentInstance);
            }
            return null;
        }

        internal static StoreInfo FindStoreInfoForStore(StoreService storeService)
        {
            // The framework controller is taken from the registry, and the registry is closed at
            // once. The controller is still used afterwards for the whole search.
            var frameworkController = DSRegistry.GetRegistry().FrameworkController;
            DSRegistry.Close();

            var instances = frameworkController.FeatureInstances;
            // Every feature instance is tried, so several instances under the same DazzleResources
            // instance yield the same StoreInfo, and the first match in enumeration order wins. A
            // DazzleResources instance with no web application ancestor makes the whole search
            // throw.
            foreach (var keyValuePair in instances)
            {
                var value = keyValuePair;
                var storeInfo = GetStoreInfo(frameworkController, value);
                // A match needs both the virtual path, compared ignoring case, and an equal site
                // id.
                if (storeInfo != null &&
                    string.Equals(storeInfo.VirtualPath, storeService.VirtualPath, StringComparison.OrdinalIgnoreCase) &&
                    storeInfo.SiteId == storeService.SiteId)
                {
                    return storeInfo;
                }
            }

            throw new StoreNotFoundException(storeService.ToString());
        }

        internal static StoreInfo FindStoreInfoForStore(string storeFriendlyName)
        {
            var frameworkController = DSRegistry.GetRegistry().FrameworkController;
            DSRegistry.Close();

            var instances = frameworkController.FeatureInstances;
            foreach (var keyValuePair in instances)
            {
                var value = keyValuePair;
                var storeInfo = GetStoreInfo(frameworkController, value);
                // Only the friendly name is compared, ignoring case. If two Stores share it, the
                // first one found is used.
                if (storeInfo != null &&
                    string.Equals(storeInfo.StoreFriendlyName, storeFriendlyName, StringComparison.OrdinalIgnoreCase))
                {
                    return storeInfo;
                }
            }

            throw new StoreNotFoundException(storeFriendlyName);
        }
        #endregion
    }

    /// <summary>
    /// Pairs a DazzleResources instance with its web application and exposes the web application's
    /// values. Each property returns null while no web application is set, except SiteId, which
    /// reads WebApplicationInstance directly.
    /// </summary>
    internal class StoreInfo
    {
        public IFeatureInstance DazzleResourcesInstance { get; set; }
        public WebApplicationInstance WebApplicationInstance { get; set; }

        public string ServiceRef
        {
            get
            {
                if (WebApplicationInstance == null)
                {
                    return null;
                }
                return WebApplicationInstance.ServiceRef;
            }
        }

        public string StoreFriendlyName
        {
            get
            {
                if (WebApplicationInstance == null)
                {
                    return null;
                }
                return WebApplicationInstance.ServiceFriendlyName;
            }
        }

        public string VirtualPath
        {
            get
            {
                if (WebApplicationInstance == null)
                {
                    return null;
                }
                return WebApplicationInstance.VirtualPath;
            }
        }

        public string StoreName
        {
            get
            {
                if (WebApplicationInstance == null || WebApplicationInstance.VirtualPath == null)
                {
                    return null;
                }
                // Takes the last segment of the virtual path: "/Sales/Store" gives "Store", and a
                // trailing slash gives an empty string.
                return WebApplicationInstance.VirtualPath.Split('/').Last();
            }
        }

        public long SiteId => WebApplicationInstance.SiteId;
    }
}
