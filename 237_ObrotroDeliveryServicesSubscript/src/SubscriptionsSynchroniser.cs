namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using Configuration.Model;
    using DazzleResources.Subscription.Interfaces;
    using PerfCounters;
    using Helpers;
    using CoreUtilities;
    using Contract;

    /// <summary>
    /// SubscriptionSynchroniser
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class SubscriptionsSynchroniser
    {
        /// <summary>
        /// Default number of subscriptions processed at a time.
        /// </summary>
        public const int DefaultChunkSize = 100;

        /// <summary>
        /// Gets the metrics.
        /// </summary>
        /// <value>
        /// The metrics.
        /// </value>
        public ISynchronisationMetrics Metrics { get; set; }

        /// <summary>
        /// Gets the synchronisation state.
        /// </summary>
        /// <value>
        /// The synchronisation state.
        /// </value>
        public ISynchronisationState SynchronisationState { get; private set; }

        /// <summary>
        /// Gets the syncronisation clusters.
        /// </summary>
        /// <value>
        /// The syncronisation clusters.
        /// </value>
        public IList<Cluster> SynchronisationClusters { get; private set; }

        /// <summary>
        /// Gets or sets the subscriptions synchroniser client factory.
        /// </summary>
        /// <value>
        /// The subscriptions synchroniser client factory.
        /// </value>
        private ISubscriptionsSynchroniserClientFactory SubscriptionsSynchroniserClientFactory { get; set; }

        /// <summary>
        /// Gets or sets the subscriptions manager factory.
        /// </summary>
        /// <value>
        /// The subscrtions manager factory.
        /// </value>
        private ISubscriptionsManagerFactory SubscriptionsManagerFactory { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsSynchroniser" /> class.
        /// </summary>
        /// <param name="synchronisationClusters">The synchronisation clusters.</param>
        /// <param name="state">The state.</param>
        /// <exception cref="ArgumentNullException">
        /// state
        /// </exception>
        public SubscriptionsSynchroniser(IList<Cluster> synchronisationClusters, ISynchronisationState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            SynchronisationClusters = synchronisationClusters;
            SynchronisationState = state;
            this.SubscriptionsSynchroniserClientFactory = new SubscriptionsSynchroniserClientFactory();
            this.SubscriptionsManagerFactory = new SubscriptionsManagerFactory();
        }

        /// <summary>
        /// Starts the synchronise.
        /// </summary>
        public void StartSynchronise()
        {
            try
            {
                if (Metrics != null)
                {
                    Metrics.Start();
                }

                SubscriptionsSynchroniserLogger.SynchronisationStarted();
                // The sync time is taken before any remote reads, so changes made while the run is
                // in progress fall after it and are fetched again next time.
                var synchTime = SystemTime.Now;

                // A store configured on several clusters is processed once, and all its clusters
                // are queried together so their copies can be merged.
                var storeNames = SynchronisationClusters.SelectMany(clusterStore => clusterStore.Stores)
                    .Select(store => store.Name)
                    .Distinct()
                    .ToList();

                var successfullClusters = new List<string>();
                var failedClusters = new List<string>();
                var updatedStores = new Dictionary<string, int>();

                //For each cluster and store in the configuration
                foreach (var storeName in storeNames)
                {
                    SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptonSynchroniser.cs:StartSynchronise the store name is:" + storeName);
                    var combinedStoreUpdates = new List<SubscriptionInfoWithUserName>();

                    //Get the updates from the remote clusters
                    var updatedSubscriptionsCount = GetRemoteStoreData(storeName, combinedStoreUpdates, successfullClusters, failedClusters);

                    //Update the metrics
                    if (Metrics != null)
                    {
                        // This count is taken before de-duplication, so it can exceed the number
                        // later written.
                        Metrics.UpdateSubscriptionsFound(updatedSubscriptionsCount);
                    }

                    //If there are subscriptions, we need to do some processing
                    if (combinedStoreUpdates.Any())
                    {
                        try
                        {
                            //De-duplicate the updates and take the most recent versions of any duplicates,
                            //regardless of the cluster from which they came.
                            var dedupedSubs = combinedStoreUpdates.GroupBy(sub => new { sub.UserName, sub.ResourceId }).Select(grp => grp.OrderByDescending(ord => ord.UpdatedDate).FirstOrDefault()).ToList();

                            if (Metrics != null)
                            {
                                Metrics.UpdateSubscriptionsSynchronised(dedupedSubs.Count);
                            }

                            // The store names are distinct, so this Add never meets a duplicate
                            // key.
                            updatedStores.Add(storeName, dedupedSubs.Count);
                            // A failure to find or write the local store is caught below and
                            // logged per store, so later stores still sync.
                            var localSubscriptionsManager = SubscriptionsManagerFactory.GetSubscriptionsManager(storeName);

                            // Writes go in batches of DefaultChunkSize. A batch that fails stops
                            // the remaining batches for that store, while earlier batches stay
                            // written.
                            foreach (var chunk in dedupedSubs.ChunkToArrays(DefaultChunkSize))
                            {
                                localSubscriptionsManager.AddOrUpdateSubscriptions(chunk);
                            }
                        }
                        catch (Exception ex)
                        {
                            SubscriptionsSynchroniserLogger.LocalDataStoreError(storeName, ex);
                        }
                    }
                }

                foreach (var successfulCluster in successfullClusters)
                {
                    // Only clusters that answered get a new time, so a failed cluster is read
                    // again from its older time on the next run.
                    this.SynchronisationState.SetLastClusterSynchronisationTime(successfulCluster, synchTime);
                }

                SubscriptionsSynchroniserLogger.SynchronisationCompleted(updatedStores);
            }
            finally
            {
                // Metrics are stopped even when an exception escapes the run.
                if (Metrics != null)
                {
                    Metrics.Stop();
                }
            }
        }

        /// <summary>
        /// Get updates from all remote clusters.
        /// </summary>
        /// <param name="store">store name</param>
        /// <param name="combinedStoreUpdates">The combined store updates.</param>
        /// <param name="successfullClusters">The successfull clusters.</param>
        /// <param name="failedClusters">The failed clusters.</param>
        private int GetRemoteStoreData(string store, List<SubscriptionInfoWithUserName> combinedStoreUpdates, List<string> successfullClusters,
            List<string> failedClusters)
        {
            int subscriptionsCount = 0;
            // Only enabled clusters that map this store are queried.
            foreach (var availableCluster in this.SynchronisationClusters.Where(cls => cls.GetStore(store) != null && cls.Enabled)) //Get only the cluster to store mapping
            {
                try
                {
                    var changedSubscriptions = new List<SubscriptionInfoWithUserName>();
                    var lastUpdated = this.SynchronisationState.GetLastClusterSynchronisationTime(availableCluster.Name);

                    // If we have a last updated date, expand the range a bit to avoid missing potential updates.
                    if (lastUpdated != DateTime.MinValue)
                    {
                        // Moving the start back five minutes overlaps the previous window. Any
                        // repeats this produces are merged by the de-duplication step. MinValue is
                        // left as is, because it means a full read and subtracting from it would
                        // throw.
                        lastUpdated = lastUpdated.Subtract(TimeSpan.FromMinutes(5));
                    }

                    ExportRemoteSubscriptions(store, availableCluster, lastUpdated, remoteSub =>
                    {
                        AddRemoteSubToList(remoteSub, changedSubscriptions);
                    });

                    // Results are added to the shared list only after a cluster's export
                    // completes, so a cluster that fails partway adds nothing.
                    subscriptionsCount += changedSubscriptions.Count;
                    combinedStoreUpdates.AddRange(changedSubscriptions);

                    SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("SubscriptionSynchroniserService.OnSubscriptionSynchroniseStart: Found {0} updated subscriptions for cluster '{1}' store '{2}'", changedSubscriptions.Count, availableCluster.ClusterAddress, store);
                    successfullClusters.Add(availableCluster.Name);
                }
                catch (EndpointNotFoundException notFoundException)
                {
                    // An unreachable endpoint is logged apart from other errors, but both mark the
                    // cluster as failed and let the other clusters go on.
                    SubscriptionsSynchroniserLogger.RemoteClusterUnavailable(availableCluster.ClusterAddress, store, notFoundException);
                    failedClusters.Add(availableCluster.Name);
                }
                catch (Exception ex)
                {
                    SubscriptionsSynchroniserLogger.RemoteClusterError(availableCluster.ClusterAddress, store, ex);
                    failedClusters.Add(availableCluster.Name);
                }
            }

            return subscriptionsCount;
        }

        /// <summary>
        /// Adds a remote sub to list.
        /// </summary>
        /// <param name="sub">The sub.</param>
        /// <param name="list">The list.</param>
        private void AddRemoteSubToList(SubscriptionInfoWithUserName sub, IList<SubscriptionInfoWithUserName> list)
        {
            // The timestamp is overwritten with the local receive time before the entry is queued.
            sub.UpdatedDate = SystemTime.Now;
            list.Add(sub);
        }

        /// <summary>
        /// Export remote subscriptions (Exports subscriptions from a remote cluster)
        /// </summary>
        /// <param name="storeName">Name of the store.</param>
        /// <param name="cluster">The remote cluster.</param>
        /// <param name="lastUpdated">The updated since.</param>
        /// <param name="export">Action that will be called with the exported subscriptions</param>
        /// <param name="chunkSize">Number of subscriptions that will be read at a time</param>
        public void ExportRemoteSubscriptions(string storeName, Cluster cluster, DateTime lastUpdated, Action<SubscriptionInfoWithUserName> export, int chunkSize = DefaultChunkSize)
        {
            if (string.IsNullOrEmpty(storeName))
                throw new ArgumentNullException("storeName");

            if (export == null)
                throw new ArgumentNullException("export");

            var serviceClient = this.SubscriptionsSynchroniserClientFactory.GetSubscriptionsSynchroniserClient(cluster);

            // All changed keys are read into memory before any subscriptions are fetched.
            var updatedKeys = GetSubscriptionKeys(storeName, serviceClient, lastUpdated);
            if(updatedKeys.Count == 0){
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("There are no entries to export.");
                return;
            }

            // Keys are sent in groups of chunkSize. For example, 250 keys with a size of 100 give
            // two full requests of 100, then one request for the remaining 50.
            var keysList = new List<string>(chunkSize);
            foreach (var key in updatedKeys)
            {
                keysList.Add(key);

                if (keysList.Count != chunkSize)
                    continue;

                var subscriptionsEnumerable = serviceClient.GetSubscriptions(keysList, storeName);

                foreach (var subscriptionInfo in subscriptionsEnumerable)
                {
                    export(subscriptionInfo);
                }

                // The list is cleared and reused for the next group.
                keysList.Clear();
            }

            // This sends the final partial group, which the loop's full-size check never reaches.
            if (keysList.Count <= 0) return;
            var subEnum = serviceClient.GetSubscriptions(keysList, storeName);

            foreach (var subscriptionInfo in subEnum)
            {
                export(subscriptionInfo);
            }
        }

        /// <summary>
        /// Gets the subscription keys.
        /// </summary>
        /// <param name="storeName">Name of the store.</param>
        /// <param name="serviceClient">The service client.</param>
        /// <param name="updatedSince">The updated since.</param>
        private static List<string> GetSubscriptionKeys(string storeName, ISubscriptionsSynchronise serviceClient, DateTime updatedSince)
        {
            // The response stream is disposed even if reading fails.
            using (var changedSubscriptionKeys = serviceClient.GetChangedSubscriptionKeys(updatedSince, storeName))
            {
                var keyList = new List<string>();

                using (var reader = new System.IO.StreamReader(changedSubscriptionKeys))
                {
                    string line;
                    // Each line of the stream is one subscription key.
                    while (!reader.EndOfStream && (line = reader.ReadLine()) != null)
                    {
                        keyList.Add(line);
                    }
                }

                return keyList;
            }
        }
    }
}
