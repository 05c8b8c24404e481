/*
 * Stores subscription records in a replicated persistent dictionary keyed by user and resource,
 * and answers the subscription store's queries from it. Local writes check property limits and
 * then go through UpdateSubscriptionEntry. With replication on, that sends them to the mesh node,
 * singly or in queued batches. Otherwise InternalUpdate applies them at once, and it replaces a
 * stored entry only when the incoming Sequence is higher. Removals stay as tombstones carrying
 * DeletedDate, and reads skip them. Peers sync by swapping key/Sequence lists, asking for missing
 * or newer keys and applying the returned entries through the same InternalUpdate rule, ignoring
 * calls that carry this node's own SynchronisationId.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.SubscriptionsStore.Helpers;
    using Obrotro.DeliveryServices.SubscriptionsStore.Replication.Service;
    using Obrotro.DeliveryServices.SubscriptionsStoreService.PerformanceCounters;

    using Microsoft.Isam.Esent.Collections.Generic;

    /// <summary>
    /// Keys are built from a user id and resource id via GetKey, and per-user queries match on
    /// GetKeyPrefix. Values are SubscriptionEntry records whose Sequence decides which copy wins
    /// during replication.
    /// </summary>
    public class ReplicatedSubscriptionManager : ReplicatedPersistentDictionary.ReplicatedPersistentDictionary<IReplicationChannel, string, SubscriptionEntry>, IReplicatedSubscriptionManager
    {
        /// <summary>
        /// Property name whose first value records the host that served a copy of an entry.
        /// IsFromRemoteHost reads it, GetSubscriptionWithHostname can add it, and
        /// GetSubscriptionWithoutHostname removes it before results leave the store.
        /// </summary>
        public static readonly string SynchronisedFromHostPropertyKey = "__DeliveryServicesSyncHostname__";

        /// <summary>
        /// Length argument passed to the id generator when AddSubscription creates a new
        /// subscription id.
        /// </summary>
        private const int SubscriptionRefSize = 32;

        /// <summary>
        /// A property collection may hold at most 10 entries; 11 or more makes AddSubscription,
        /// AddOrUpdateSubscription and UpdateSubscription throw ArgumentOutOfRangeException.
        /// </summary>
        private const int PropertyLimit = 10;

        /// <summary>
        /// Largest allowed property key length in characters. BulkSubscriptionUpdate also compares
        /// its queue count against this value.
        /// </summary>
        private const int MaxPropertyKeyLength = 100;

        /// <summary>
        /// Largest allowed sum of the lengths of all values of one property, checked by
        /// checkPropertyKeyAndValuesLengths.
        /// </summary>
        private const int MaxPropertyValuesLength = 1000;

        /// <summary>
        /// Guards the three queue fields below, so adding to the queue and flushing it never
        /// interleave.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// identity generator instance
        /// </summary>
        private readonly IIdGenerator idGenerator;

        private readonly string storeName;

        /// <summary>
        /// Parallel to enqueuedUpdateEntries: the key at index i belongs with the entry at index i,
        /// and UpdateMany pairs them back up by position.
        /// </summary>
        private readonly List<string> enqueuedUpdateKeys = new List<string>();

        private readonly List<SubscriptionEntry> enqueuedUpdateEntries = new List<SubscriptionEntry>();

        /// <summary>
        /// Number of items queued since the last flush; BulkSubscriptionUpdate compares it against
        /// the flush threshold.
        /// </summary>
        private int enqueuedUpdateCount;

        /// <summary>
        /// Initialises a new instance of the <see cref="ReplicatedSubscriptionManager" /> class.
        /// </summary>
        /// <param name="hostname"> The local replicator hostname. </param>
        /// <param name="storeName">The name of the data store.</param>
        /// <param name="dictionarySettings"> The dictionary settings. </param>
        /// <param name="databaseSecurity"> The security applied to the database directory. </param>
        public ReplicatedSubscriptionManager(string hostname, string storeName, PersistentDictionarySettings dictionarySettings, DirectorySecurity databaseSecurity = null)
            : base(dictionarySettings, storeName, databaseSecurity)
        {
            this.idGenerator = ServiceLocation.GetInstance<IIdGenerator>();
            this.storeName = storeName;

            this.LocalHostname = hostname;
            // Publishes the entry count once the base dictionary is open, so the counter is
            // correct before the first write. The count includes tombstones.
            ReportSubscriptionsCount();
        }

        /// <summary>
        /// Only read when a subscription is served with ReplicationSyncHostMode.Set, where it
        /// becomes the sync-host property value.
        /// </summary>
        private string LocalHostname { get; set; }

        /// <summary>
        /// Requests the entry information.
        /// </summary>
        protected override void RequestEntryInfo()
        {
            SubscriptionsStoreTracer.Tracer.WriteInformation(
                "ReplicatedSubscriptionManager: Make initial request for subscription info keys with sunchronisation id: '{0}'",
                this.SynchronisationId);
            // First step of a sync: peers handle this in RequestSubscriptionEntryInfo and answer
            // with key/Sequence chunks, which arrive in SubscriptionEntryInfoResponse.
            this.MeshNode.RequestSubscriptionEntryInfo(this.SynchronisationId);
        }

        /// <summary>
        /// Gets a value indicating whether the store is enabled
        /// </summary>
        public bool Enabled => true;

        /// <summary>
        /// Gets a value indicating whether the store is read-only
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        ///  Gets a value indicating whether the store supports the get many subscription by username method
        /// </summary>
        public bool SupportsBulkFetch => true;

        /// <summary>
        /// Saves the changes made to the database to persistent storage
        /// </summary>
        public void SaveChanges()
        {
        }

        /// <summary>
        /// Gets all the subscriptions for the specified user
        /// </summary>
        /// <param name="userData">The user owning the subscriptions</param>
        public List<SubscriptionInfo> GetSubscriptions(UserData userData)
        {
            // Every key for this user starts with the same prefix, so a prefix match picks out the
            // user's subscriptions. This is a linear scan over all entries.
            var keyPrefix = userData.UserId.GetKeyPrefix();
            // Tombstones are skipped, and the sync-host property is removed so callers never see
            // replication bookkeeping.
            var subs =
                this.Entries.Where(entry => entry.Key.StartsWith(keyPrefix) && !entry.Value.IsDeleted())
                    .Select(entry => GetSubscriptionWithoutHostname(entry.Value)).ToList();
            SubscriptionsStoreTracer.Tracer.WriteInformation(
                "ReplicatedSubscriptionManager: GetSubscriptions for '{0}' : {1}",
                userData,
                subs.Count);
            return subs;
        }

        public int GetSubscriptionsCount()
        {
            // Counts every stored key, deleted tombstones included; the performance counter
            // reports this figure.
            return this.Entries.Keys.Count;
        }

        public int GetSubscriptionsCount(DateTime updatedSince)
        {
            // Counts entries with UpdatedDate strictly after the given time, deleted ones
            // included. An entry stamped exactly at updatedSince is not counted.
            return this.Entries.Where(entry => entry.Value.UpdatedDate > updatedSince).Select(k => k.Key).Count();
        }

        /// <summary>
        /// Gets all subscription entries - keys 
        /// </summary>
        /// <returns>All the subscriptionIds in store</returns>
        public Stream GetAllSubscriptionsKeys()
        {
            // Returns one key per line. An empty store yields an empty stream at position 0 rather
            // than null.
            var result = new MemoryStream();

            if (this.Entries.Keys.Count == 0)
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[GetAllSubscriptionKeys] No keys returning empty stream");
                return result;
            }

            // Copies the keys into a list first, so the count in the trace and the keys written
            // come from the same snapshot.
            var keysToReturn = this.Entries.Keys.ToList();

            SubscriptionsStoreTracer.Tracer.WriteVerbose("[GetAllSubscriptionKeys] {0} keys to write to stream", keysToReturn.Count);
            // The writer is flushed but not disposed, because disposing a StreamWriter would close
            // the MemoryStream handed back to the caller.
            var sw = new StreamWriter(result);
            foreach (var key in keysToReturn)
            {
                sw.WriteLine(key);
            }

            sw.Flush();
            // Rewinds the stream so the caller reads from the first key instead of from the end of
            // the written data.
            result.Position = 0;

            return result;
        }

        public virtual Stream GetAllSubscriptionsKeysUpdatedSince(DateTime lastUpdated, string remoteHostname)
        {
            SubscriptionsStoreTracer.Tracer.WriteVerbose(
                "[ReplicatedSubscriptionManager::GetAllSubscriptionsKeysUpdatedSince] {0} from {1}",
                lastUpdated,
                remoteHostname);
            var result = new MemoryStream();

            // optimisation of key updates...  remote host would always ignore/discard key updates from 'us' anyway
            var keysToUpdate = (from entry in this.Entries
                                where entry.Value.UpdatedDate > lastUpdated
                                where !IsFromRemoteHost(entry.Value, remoteHostname)
                                select entry.Key).ToList();
            // No matching keys returns an empty stream at position 0, just as
            // GetAllSubscriptionsKeys does.
            if (keysToUpdate.Count == 0)
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[ReplicatedSubscriptionManager::GetAllSubscriptionsKeysUpdatedSince] None found");
                return result;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose(
                "[ReplicatedSubscriptionManager::GetAllSubscriptionsKeysUpdatedSince] Found {0}", keysToUpdate.Count);
            var sw = new StreamWriter(result);
            foreach (var key in keysToUpdate)
            {
                sw.WriteLine(key);
            }

            sw.Flush();
            result.Position = 0;

            return result;
        }

        /// <summary>
        /// Gets all subscriptions for the specified subscriptionKeys
        /// </summary>
        /// <param name="subscriptionKeys">Subscription Key filters</param>
        /// <param name="syncHostMode">How to handle the SyncHostName property</param>
        /// <returns>subscription info matching the specified keys</returns>
        public virtual List<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(IEnumerable<string> subscriptionKeys, ReplicationSyncHostMode syncHostMode)
        {
            // Keys not found are logged and skipped, and tombstones are skipped without a log
            // line. The result can therefore be shorter than the input, and it keeps input order.
            var subs = new List<SubscriptionInfoWithUserName>();
            foreach (var key in subscriptionKeys)
            {
                SubscriptionEntry entry;
                if (this.Entries.TryGetValue(key, out entry))
                {
                    if (!entry.IsDeleted())
                    {
                        SubscriptionInfo sub;
                        // Set stamps this host's name into the copy, Get returns the stored
                        // property unchanged, and Omit or any other value strips it.
                        switch (syncHostMode)
                        {
                            case ReplicationSyncHostMode.Set:
                                sub = GetSubscriptionWithHostname(entry, true);
                                break;
                            case ReplicationSyncHostMode.Get:
                                sub = this.GetSubscriptionWithHostname(entry, false);
                                break;
                            case ReplicationSyncHostMode.Omit:
                            default:
                                sub = this.GetSubscriptionWithoutHostname(entry);
                                break;
                        }
                        // The user name is parsed back out of the key, and the entry's UpdatedDate
                        // travels with it so the receiver can reject stale copies in
                        // AddOrUpdateSubscription.
                        subs.Add(
                            new SubscriptionInfoWithUserName(
                                sub,
                                key.GetUserNameFromKey(),
                                entry.UpdatedDate));
                    }
                }
                else
                {
                    SubscriptionsStoreTracer.Tracer.WriteWarning(
                        "[ReplicatedSubscriptionManager] Subscription with key '{0}' was not found",
                        key);
                }
            }

            return subs;
        }

        // GetSubscriptions always returns hostname as key for filtering sync'd subs, so can just clear it out
        private SubscriptionInfo GetSubscriptionWithHostname(SubscriptionEntry entry, bool setSyncHost)
        {
            // Builds a fresh SubscriptionInfo from the stored entry. Adding the property changes
            // only this returned copy and never the stored entry.
            var result = entry.FromDbSubscription();
            if (setSyncHost)
            {
                // Records the local hostname as the source. When a peer stores this copy,
                // IsFromRemoteHost on that peer will match this host's name.
                result.Properties.AddProperty(SynchronisedFromHostPropertyKey, LocalHostname);
            }

            return result;
        }

        private SubscriptionInfo GetSubscriptionWithoutHostname(SubscriptionEntry entry)
        {
            var result = entry.FromDbSubscription();
            // Removes the property from the returned copy only; the stored entry keeps it for
            // filtering in GetAllSubscriptionsKeysUpdatedSince.
            result.Properties.RemoveProperty(SynchronisedFromHostPropertyKey);
            return result;
        }

        /// <summary>
        /// Gets all subscriptions for the specified subscriptionIds
        /// </summary>
        /// <param name="subscriptionIds">Subscription Id filters</param>
        /// <returns>subscription info matching the specified keys</returns>
        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            // Ordinal set lookup makes each entry check constant time, and duplicate ids collapse.
            // It still scans every entry, since the dictionary is keyed by user and resource
            // rather than subscription id.
            var lookup = new HashSet<string>(subscriptionIds, StringComparer.Ordinal);
            return
                this.Entries.Where(entry => lookup.Contains(entry.Value.SubscriptionId) && !entry.Value.IsDeleted())
                    .Select(entry => this.GetSubscriptionWithoutHostname(entry.Value)).ToList();
        }

        /// <summary>
        /// Gets the specified subscription for the specified user
        /// </summary>
        /// <param name="userData">The user owning the subscription</param>
        /// <param name="resourceId">The resource ID for the subscription</param>
        public SubscriptionInfo GetSubscription(UserData userData, string resourceId)
        {
            var userId = userData.UserId;
            // The same user and resource always build the same key, so this is a direct lookup
            // rather than a scan.
            var id = userData.UserId.GetKey(resourceId);
            SubscriptionEntry entry;
            SubscriptionInfo result = null;
            // Returns null both when the key is absent and when only a tombstone remains.
            if (this.Entries.TryGetValue(id, out entry) && !entry.IsDeleted())
            {
                result = this.GetSubscriptionWithoutHostname(entry);
            }

            SubscriptionsStoreTracer.Tracer.WriteInformation(
                "ReplicatedSubscriptionManager: GetSubscription for user '{0}' resource id '{1}' gets subscription id: {2}",
                userId,
                resourceId,
                result != null ? result.SubscriptionId : "<NONE>");
            return result;
        }

        /// <summary>
        /// Adds a new subscription for the specified user
        /// </summary>
        /// <param name="userData">The user the subscription is for</param>
        /// <param name="resourceId">The resource ID for the subscription</param>
        /// <param name="status">The status of the subscription</param>
        /// <param name="properties">The properties of the subscription</param>
        /// <returns>The newly created subscription</returns>
        public SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties)
        {
            var userId = userData.UserId;
            var id = userData.UserId.GetKey(resourceId);
            // Exactly 10 properties pass; the check runs before the store is touched, so a
            // rejected call changes nothing.
            if (properties.Properties.Count > PropertyLimit)
            {
                SubscriptionsStoreTracer.Tracer.WriteInformation(
                    "SubscriptionProperties - '{0}' - has more entries than the property limit",
                    properties.Properties.Count);
                throw new ArgumentOutOfRangeException("SubscriptionProperties", properties.Properties.Count, "has more entries than the property limit");
            }

            // Iterates over a copied list of the properties, and throws on the first property
            // whose key or combined values are too long.
            foreach (var property in properties.Properties.ToList())
            {
                if (!this.checkPropertyKeyAndValuesLengths(property))
                {
                    SubscriptionsStoreTracer.Tracer.WriteInformation(
                        "SubscriptionProperties - '{0}' - contains a property with a longer key or values than is allowed",
                        property.Key);
                    throw new ArgumentOutOfRangeException("SubscriptionProperties", property.Key, "contains a property with a longer key or values than is allowed");
                }
            }

            SubscriptionEntry entry;
            // A live entry blocks the add and returns null, but a tombstone does not: the key is
            // reused, and InternalUpdate gives the new entry the old Sequence plus one.
            if (this.Entries.TryGetValue(id, out entry))
            {
                if (!entry.IsDeleted())
                {
                    SubscriptionsStoreTracer.Tracer.WriteInformation(
                        "Subscription Store: AddSubscription for user '{0}' resource id '{1}' : already exists",
                        userId,
                        resourceId);
                    return null;
                }
            }

            SubscriptionsStoreTracer.Tracer.WriteInformation(
                "Subscription Store: AddSubscription for user '{0}' resource id '{1}', status {2}",
                userId,
                resourceId,
                status);

            // A new subscription id is generated for every add, even when a deleted entry under
            // the same key is being replaced.
            var databaseSub = resourceId.CreateDbSubscription(
                this.idGenerator.GenerateId(SubscriptionRefSize), 
                status,
                properties);

            // Goes through replication when it is enabled, so the entry may not be in Entries yet
            // when this method returns.
            this.UpdateSubscriptionEntry(id, databaseSub);

            return databaseSub.FromDbSubscription();
        }

        /// <summary>
        /// Returns false when the key is over 100 characters or the values' lengths sum to more
        /// than 1000. For example, values of 3 and 998 characters total 1001 and fail, while 1000
        /// exactly passes.
        /// </summary>
        private bool checkPropertyKeyAndValuesLengths(SubscriptionProperty propertyToCheck)
        {
            if (propertyToCheck.Key.Length > ReplicatedSubscriptionManager.MaxPropertyKeyLength)
            {
                return false;
            }

            var totalValuesLength = 0;
            foreach (var value in propertyToCheck.Values)
            {
                totalValuesLength = totalValuesLength + value.Length;
            }

            if (totalValuesLength > ReplicatedSubscriptionManager.MaxPropertyValuesLength)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Updates the status of the subscription for the specified user and resource ID
        /// </summary>
        /// <param name="sub">A new or existing subscription</param>
        /// <param name="bulkUpdate">Should this change be queued or processed immediately</param>
        public virtual void AddOrUpdateSubscription(SubscriptionInfoWithUserName sub, bool bulkUpdate = false)
        {
            // Builds the key from the user name carried by the incoming record, the same form
            // GetSubscriptionsByKeys splits back out.
            var id = SubscriptionEntryExtensions.GetKey(sub.UserName, sub.ResourceId);
            if (sub.Properties.Properties.Count > PropertyLimit)
            {
                SubscriptionsStoreTracer.Tracer.WriteInformation(
                    "SubscriptionProperties - '{0}' - has more entries than the property limit",
                    sub.Properties.Properties.Count);
                throw new ArgumentOutOfRangeException("SubscriptionProperties.", sub.Properties.Properties.Count, "has more entries than the property limit");
            }
            
            foreach (var property in sub.Properties.Properties.ToList())
            {
                if (!checkPropertyKeyAndValuesLengths(property))
                {
                    SubscriptionsStoreTracer.Tracer.WriteInformation(
                        "SubscriptionProperties - '{0}' - contains a property with a longer key or values than is allowed",
                        property.Key);
                    throw new ArgumentOutOfRangeException("SubscriptionProperties", property.Key, "contains a property with a longer key or values than is allowed");
                }
            }

            SubscriptionEntry entry;
            if (this.Entries.TryGetValue(id, out entry))
            {
                // A record with an UpdatedDate older than the stored one is dropped silently. A
                // record with no UpdatedDate always goes ahead.
                if (sub.UpdatedDate.HasValue && (sub.UpdatedDate < entry.UpdatedDate))
                {
                    return;
                }

                var propertyString = sub.Properties.ToDbProperties();
                // Nothing happens when status and serialised properties match and the entry is
                // live. A tombstone with identical data is still rewritten, which brings it back
                // to life.
                if ((entry.Status == sub.Status) && (propertyString == entry.Properties) && !entry.DeletedDate.HasValue)
                {
                    return;
                }

                // Raising Sequence is what lets InternalUpdate accept the replacement over the
                // stored copy of the same key.
                ++entry.Sequence;

                entry.Status = sub.Status;
                entry.Properties = propertyString;
                entry.ResourceId = sub.ResourceId;
                entry.SubscriptionId = sub.SubscriptionId;
                entry.DeletedDate = null;

                // The sender's UpdatedDate is kept when present, so replicated copies keep their
                // origin time; otherwise the current time is used.
                entry.UpdatedDate = sub.UpdatedDate.HasValue ? sub.UpdatedDate : SystemTime.Now;
            }
            else
            {
                // New keys take their Sequence from CreateDbSubscription. InternalUpdate adds a
                // key it has never seen whatever that Sequence is.
                entry = SubscriptionEntryExtensions.CreateDbSubscription(sub.ResourceId, sub.SubscriptionId, sub.Status, sub.Properties);

                entry.UpdatedDate = sub.UpdatedDate.HasValue ? sub.UpdatedDate : SystemTime.Now;
            }

            // With bulkUpdate and replication on, this only queues the change; the caller must
            // flush it through AddOrUpdateSubscriptions or BulkSubscriptionUpdateFlush.
            this.UpdateSubscriptionEntry(id, entry, bulkUpdate);
            LastUpdate = SystemTime.Now;
        }

        /// <summary>
        /// Queues every record and then sends one final batch, which picks up whatever
        /// BulkSubscriptionUpdate did not already flush.
        /// </summary>
        public void AddOrUpdateSubscriptions(IEnumerable<SubscriptionInfoWithUserName> subscriptions)
        {
            foreach (var sub in subscriptions)
            {
                this.AddOrUpdateSubscription(sub, true);
            }
            // Without replication, UpdateSubscriptionEntry has already applied each record
            // directly, so nothing is queued and there is nothing to flush.
            if (this.Settings.ReplicationSettings.Replicate)
            {
                BulkSubscriptionUpdateFlush();
            }
        }

        /// <remarks>
        /// In the event of a Failover (Switchover) the standby needs to get all values that are pointing to the datasource
        /// that is being disabled. 
        /// </remarks>
        public void MarkSubscriptionsDeleted()
        {
            // Writes straight into Entries rather than through UpdateSubscriptionEntry. Sequence
            // stays the same and no InternalUpdate check runs.
            foreach (var curSubscriptionEntry in this.Entries)
            {
                var entry = curSubscriptionEntry.Value;
                // After this every read treats the entry as deleted, and the new UpdatedDate makes
                // it show up in GetAllSubscriptionsKeysUpdatedSince.
                entry.DeletedDate = DateTime.UtcNow;
                entry.UpdatedDate = DateTime.UtcNow;
                
                this.Entries[curSubscriptionEntry.Key] = entry;
            }
        }

        /// <summary>
        /// Updates a subscription for the specified user and resource ID only if the subscription is
        /// marked as 'currently supported'.
        /// </summary>
        /// <param name="userData">The user owning the subscriptions</param>
        /// <param name="resourceId">The resource ID for the subscription</param>
        /// <param name="updateData">The information to update the subscription with</param>
        /// <returns>The result of the operation</returns>
        public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData)
        {
            // Checks property limits before the lookup, so an oversized update throws even when
            // the subscription is missing.
            var key = SubscriptionEntryExtensions.GetKey(userData.UserId, resourceId);
            if (updateData.Properties.Properties.Count > PropertyLimit)
            {
                SubscriptionsStoreTracer.Tracer.WriteInformation(
                    "SubscriptionProperties - '{0}' - has more entries than the property limit",
                    updateData.Properties.Properties.Count);

                throw new
                    ArgumentOutOfRangeException(
                    "SubscriptionProperties.",
                    updateData.Properties.Properties.Count,
                    "has more entries than the property limit");
            }

            foreach (var property in updateData.Properties.Properties.ToList())
            {
                if (!checkPropertyKeyAndValuesLengths(property))
                {
                    SubscriptionsStoreTracer.Tracer.WriteInformation(
                        "SubscriptionProperties - '{0}' - contains a property with a longer key or values than is allowed",
                        property.Key);
                    throw new ArgumentOutOfRangeException("SubscriptionProperties", property.Key, "contains a property with a longer key or values than is allowed");
                }
            }

            SubscriptionEntry entry;
            var found = this.Entries.TryGetValue(key, out entry);
            // Missing is returned both for an unknown key and for a tombstone, so a deleted
            // subscription cannot be updated back to life here.
            if (!found || entry.IsDeleted())
            {
                return OperationResult.Missing;
            }

            // Entry.Update builds the updated record, which then follows the same replicated or
            // direct path as an add.
            this.UpdateSubscriptionEntry(key, entry.Update(updateData));
            return OperationResult.Success;
        }

        /// <summary>
        /// Removes the subscription for the specified user and resource ID by marking it deleted, so
        /// that the removal replicates like any other change.
        /// </summary>
        public OperationResult RemoveSubscription(UserData userData, string resourceId)
        {
            // The entry is kept as a tombstone instead of being removed, so the deletion can win
            // over older copies during sync.
            var key = userData.UserId.GetKey(resourceId);
            SubscriptionEntry entry;
            if (!this.Entries.TryGetValue(key, out entry) || entry.IsDeleted())
            {
                return OperationResult.Missing;
            }

            // Raising Sequence makes InternalUpdate accept the tombstone, and makes peers holding
            // the live copy request it during sync.
            ++entry.Sequence;
            // Both dates get the same instant, so the tombstone counts as a change for any
            // updatedSince earlier than the removal.
            entry.DeletedDate = entry.UpdatedDate = DateTime.UtcNow;
            this.UpdateSubscriptionEntry(key, entry);
            return OperationResult.Success;
        }

        /// <summary>
        /// Updates a subscription for the specified subscription id
        /// </summary>
        /// <param name="subscriptionId">The subscription id of the subscription</param>
        /// <param name="updateData">The information to update the subscription with</param>
        /// <returns>The result of the operation</returns>
        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            // Scans every entry for an ordinal, case-sensitive match on subscription id.
            var matches =
                this.Entries.Where(entry => entry.Value.SubscriptionId.Equals(subscriptionId, StringComparison.Ordinal)).
                    ToList();
            
            if (matches.Count == 0)
            {
                return OperationResult.Missing;
            }

            // If several entries share the id, only the first one the dictionary enumerates is
            // updated.
            var item = matches.First();
            this.UpdateSubscriptionEntry(item.Key, item.Value.Update(updateData));
            return OperationResult.Success;
        }

        /// <summary>
        /// Applies an entry received from outside, such as one forwarded through the mesh, under
        /// the same Sequence rules as InternalUpdate.
        /// </summary>
        public void Update(string key, SubscriptionEntry entry)
        {
            this.Demand();
            this.InternalUpdate(key, entry);
        }

        /// <summary>
        /// Starts synchronization process by asking peer for key info collection.
        /// </summary>
        /// <param name="syncId">incoming request can be handled if the sync id is different to ours</param>
        public void RequestSubscriptionEntryInfo(Guid syncId)
        {
            this.Demand();
            // A request carrying this node's own SynchronisationId is ignored, so a node never
            // answers itself.
            if (syncId == this.SynchronisationId)
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose(
                    "[Synchronise::RequestSubscriptionEntryInfo] Ignoring request for Keys from {0}", syncId);
                return;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose(
                "[Synchronise::RequestSubscriptionEntryInfo] Respond to request for Keys from {0}...", syncId);
            // Without a ready mesh the request is only logged and dropped, so the requester gets
            // no key info from this node.
            if (this.IsMeshReady)
            {
                // Streams the key list in chunks of ChunkSize, sending one response per chunk
                // instead of one message holding every key.
                foreach (var subscriptionEntryInfos in this.GetSubscriptionEntryInfo())
                {
                    this.MeshNode.SubscriptionEntryInfoResponse(this.SynchronisationId, subscriptionEntryInfos);
                    subscriptionEntryInfos.Clear();
                }
            }
            else
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[RequestSubscriptionEntryInfo] Mesh node not ready");
            }
        }

        /// <summary>
        /// Continues synchronization process by asking peer for the values of outdated keys
        /// </summary>
        /// <param name="syncId"> The sync id. </param>
        /// <param name="keyInfo"> Key info of peer's collection. </param>
        public void SubscriptionEntryInfoResponse(Guid syncId, List<SubscriptionEntryInfo> keyInfo)
        {
            this.Demand();
            // Same self-echo guard as the other sync handlers.
            if (syncId == this.SynchronisationId)
            {
                return;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose(
                "[Synchronise::SubscriptionEntryInfoResponse] Handle update of {0} keys for {1}",
                keyInfo == null ? "<null>" : keyInfo.Count.ToString(CultureInfo.InvariantCulture),
                syncId);

            // A null or empty list returns early; the null check also keeps the count in the trace
            // line above from throwing.
            if (keyInfo == null || keyInfo.Count == 0)
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose(
                    "[Synchronise::SubscriptionEntryInfoResponse] No keys requested requiring update...");
                return;
            }

            if (this.IsMeshReady)
            {
                // Picks keys this node lacks or holds with a lower Sequence than the peer's.
                var toBeUpdated = this.GetUpdateKeys(keyInfo);
                SubscriptionsStoreTracer.Tracer.WriteVerbose(
                    "[Synchronise::SubscriptionEntryInfoResponse] {0} entries require updating",
                    toBeUpdated.Count);
                if (toBeUpdated.Count > 0)
                {
                    // Lists longer than ChunkSize are split into several content requests, and
                    // only the last one is flagged final.
                    if (toBeUpdated.Count > this.ChunkSize)
                    {
                        this.ChunkContentRequest(toBeUpdated);
                    }
                    else
                    {
                        // A list that fits in a single chunk is sent as one request already
                        // flagged final.
                        this.MeshNode.ContentRequest(this.SynchronisationId, toBeUpdated, true);
                    }
                }
                else
                {
                    SubscriptionsStoreTracer.Tracer.WriteVerbose(
                        "[Synchronise::KeyInfoResponse] No keys found requiring update...");
                }
            }
            else
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[KeyInfoResponse] Mesh node not ready");
            }
        }

        /// <summary>
        /// Returns entries whose keys are in the given list.
        /// </summary>
        public void ContentRequest(Guid syncId, List<string> keys, bool finalRequest)
        {
            // Answers a peer's request for the entries behind a set of keys, skipping requests
            // that came from this node.
            this.Demand();
            if (syncId == this.SynchronisationId)
            {
                return;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose(
                "[Synchronise::ContentRequest] Handle Request for content for {0} keys from {1}",
                keys == null ? "<null>" : keys.Count.ToString(CultureInfo.InvariantCulture),
                syncId);

            if (keys == null || keys.Count == 0)
            {
                return;
            }

            if (this.IsMeshReady)
            {
                // Keys this node no longer holds are dropped from the reply.
                var replicationMessages = GetReplicationMessages(keys);

                SubscriptionsStoreTracer.Tracer.WriteVerbose(
                    "[Synchronise::ContentRequest] Returning {0} updated entries", replicationMessages.Count);
                // If none of the keys were found, no response is sent at all, not even one
                // carrying the final flag.
                if (replicationMessages.Count > 0)
                {
                    this.MeshNode.ContentResponse(this.SynchronisationId, replicationMessages, finalRequest);
                }
            }
            else
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::ContentRequest] Mesh node not ready");
            }
        }

        /// <summary>
        /// Updates the values for the given keys.
        /// </summary>
        public void ContentResponse(Guid syncId, List<ReplicationMessage> entries, bool finalResponse)
        {
            this.Demand();
            // Self-echo guard; the entries are applied only when they come from another node.
            if (syncId == this.SynchronisationId)
            {
                return;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose(
                "[Synchronise::ContentResponse] Handle Content update of {0} entries from {1}",
                entries == null ? "<unknown>" : entries.Count.ToString(CultureInfo.InvariantCulture),
                syncId);

            if (this.IsMeshReady)
            {
                // A null or empty entry list is logged with a placeholder count and otherwise
                // ignored.
                if (entries != null && entries.Count > 0)
                {
                    this.UpdateReplicatedEntries(entries);
                }
            }
            else
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("[Synchronise::ContentResponse] Mesh node not ready");
            }
        }

        /// <summary>
        /// Decides whether an entry's sync-host property names the given host, so that host's own
        /// data is not sent back to it.
        /// </summary>
        private static bool IsFromRemoteHost(SubscriptionEntry entry, string remoteHostname)
        {
            if (!string.IsNullOrEmpty(remoteHostname))
            {
                var entryProps = entry.Properties.FromDbProperties();
                // Only the first value of the property is compared, using ordinal string equality.
                return entryProps.HasProperty(SynchronisedFromHostPropertyKey)
                       && entryProps.GetValue(SynchronisedFromHostPropertyKey)[0] == remoteHostname;
            }

            return false;
        }

        /// <summary>
        /// The single path that every local write takes: through the mesh when replicating,
        /// directly into Entries when not.
        /// </summary>
        private void UpdateSubscriptionEntry(string key, SubscriptionEntry entry, bool bulkUpdate = false)
        {
            if (this.Settings.ReplicationSettings.Replicate)
            {
                if (!bulkUpdate)
                {
                    // With replication on, the change is handed to the mesh rather than written to
                    // Entries here.
                    this.MeshNode.Update(key, entry);
                }

                else
                {
                    BulkSubscriptionUpdate(key, entry);
                }
            }
            else
            {
                // Without replication, the write applies at once under the Sequence rule.
                this.InternalUpdate(key, entry);
            }
        }

        /// <summary>
        /// Queues one change for a batched mesh send; the caller holds no lock, so this takes
        /// locker itself.
        /// </summary>
        private void BulkSubscriptionUpdate(string key, SubscriptionEntry entry)
        {
            lock (this.locker)
            {
                this.enqueuedUpdateKeys.Add(key);
                this.enqueuedUpdateEntries.Add(entry);

                // The queue is sent once its count goes over 100, so for example the 101st item
                // triggers a flush of all 101. Re-entering locker from BulkSubscriptionUpdateFlush
                // works because C# locks are reentrant.
                if (++this.enqueuedUpdateCount > ReplicatedSubscriptionManager.MaxPropertyKeyLength)
                {
                    this.BulkSubscriptionUpdateFlush();
                }
            }
        }

        /// <summary>
        /// Sends the queued keys and entries together, then empties the queue and resets the count
        /// while still holding locker.
        /// </summary>
        private void BulkSubscriptionUpdateFlush()
        {
            lock (this.locker)
            {
                // The lists are cleared right after this call, so the mesh node must finish with
                // them before it returns.
                this.MeshNode.UpdateMany(this.enqueuedUpdateKeys, this.enqueuedUpdateEntries);
                this.enqueuedUpdateCount = 0;
                this.enqueuedUpdateKeys.Clear();
                this.enqueuedUpdateEntries.Clear();
            }
        }

        /// <summary>
        /// Applies a batch of key/entry pairs matched by position, each under the InternalUpdate
        /// rule.
        /// </summary>
        public void UpdateMany(List<string> keys, List<SubscriptionEntry> subscriptionInfos)
        {
            this.Demand();
            using (var key = keys.GetEnumerator())
            {
                using (var info = subscriptionInfos.GetEnumerator())
                {
                    // The non-short-circuit & advances both enumerators on every pass, and the
                    // loop ends at the end of the shorter list. Extra items in the longer list are
                    // ignored.
                    while (key.MoveNext() & info.MoveNext())
                    {
                        this.InternalUpdate(key.Current, info.Current);
                    }
                }
            }
        }

        /// <summary>
        /// Every path that changes an entry (local writes without replication, mesh updates,
        /// batches and sync content) ends here.
        /// </summary>
        private void InternalUpdate(string key, SubscriptionEntry entry)
        {
            // A null or empty key throws before anything is written; UpdateReplicatedEntries
            // filters those keys out for this reason.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentOutOfRangeException("key");
            }

            SubscriptionEntry original;
            if (this.Entries.TryGetValue(key, out original))
            {
                // A write over a tombstone always wins. For example, a tombstone at Sequence 7
                // forces the incoming entry to 8, which passes the check below.
                if (original.IsDeleted())
                {
                    entry.Sequence = unchecked(original.Sequence + 1);
                }

                // The stored entry is replaced only when the incoming Sequence is strictly higher:
                // stored 5 and incoming 5 is ignored, while incoming 6 is stored.
                if (original.Sequence < entry.Sequence)
                {
                    SubscriptionsStoreTracer.Tracer.WriteInformation(
                        "Subscription Store: Updating Subscription with key {0} for resource id '{1}', subscription id {2} and status: {3}",
                        key,
                        entry.ResourceId,
                        entry.SubscriptionId,
                        entry.Status);
                    this.Entries[key] = entry;
                    LastUpdate = SystemTime.Now;
                }
                else
                {
                    // A stale or equal Sequence is only logged as a warning; no exception is
                    // raised and the caller is not told.
                    SubscriptionsStoreTracer.Tracer.WriteWarning(
                        "Update for: {0} is out-of-date and is ignored",
                        key);
                }
            }
            else
            {
                SubscriptionsStoreTracer.Tracer.WriteInformation(
                "Subscription Store: Adding Subscription with key {0} for resource id '{1}', subscription id {2} and status: {3}",
                key,
                entry.ResourceId,
                entry.SubscriptionId,
                entry.Status);
                // A key not seen before is always added, whatever its Sequence.
                this.Entries.Add(key, entry);
                LastUpdate = SystemTime.Now;
            }
            // Runs after every call, including ignored updates, so the counter always reflects the
            // current key count.
            this.ReportSubscriptionsCount();
        }

        /// <summary>
        /// Publishes the total key count, tombstones included, under this store's name.
        /// </summary>
        private void ReportSubscriptionsCount()
        {
            SubscriptionsCounter.RecordSubscriptionCount(this.storeName, GetSubscriptionsCount());
        }

        /// <summary>
        /// Yields lists of key and Sequence pairs, each holding at most ChunkSize items, for the
        /// first step of a sync.
        /// </summary>
        private IEnumerable<List<SubscriptionEntryInfo>> GetSubscriptionEntryInfo()
        {
            using (var enumerator = this.Entries.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // The outer MoveNext has already positioned the enumerator on the first item
                    // of the next chunk. ToList must drain GetChunk before the next outer
                    // MoveNext, because both share one enumerator.
                    var chunk = GetChunk(enumerator, this.ChunkSize).ToList();
                    var info = chunk.Select(item => new SubscriptionEntryInfo { Key = item.Key, Sequence = item.Value.Sequence }).ToList();
                    yield return info;
                }
            }
        }

        /// <summary>
        /// Yields the current item, then up to chunkSize minus 1 more. With chunkSize 3 over 7
        /// items the chunks are 3, 3 and 1, and the short-circuit stops MoveNext from skipping an
        /// item between chunks.
        /// </summary>
        private static IEnumerable<T> GetChunk<T>(IEnumerator<T> enumerator, int chunkSize)
        {
            do
            {
                yield return enumerator.Current;
            }
            while (--chunkSize > 0 && enumerator.MoveNext());
        }

        /// <summary>
        /// Builds the list of keys to fetch from a peer, based on the key/Sequence pairs it
        /// reported.
        /// </summary>
        private List<string> GetUpdateKeys(ICollection<SubscriptionEntryInfo> keyInfos)
        {
            var updateKeys = new List<string>();
            if (keyInfos == null || keyInfos.Count == 0)
            {
                return updateKeys;
            }

            foreach (var info in keyInfos)
            {
                // A key held locally is requested only when the peer's Sequence is higher; an
                // equal or lower Sequence means the local copy is kept.
                if (this.Entries.ContainsKey(info.Key))
                {
                    if (this.Entries[info.Key].Sequence < info.Sequence)
                    {
                        updateKeys.Add(info.Key);
                    }
                }
                else
                {
                    // Keys this node has never seen are always requested.
                    updateKeys.Add(info.Key);
                }
            }

            return updateKeys;
        }

        private void ChunkSubscriptionEntryInfoResponse(List<SubscriptionEntryInfo> keyInfos)
        {
            if (keyInfos == null || keyInfos.Count == 0)
            {
                return;
            }

            for (var x = 0; x < keyInfos.Count; x += this.ChunkSize)
            {
                var toBeUpdated = new List<SubscriptionEntryInfo>(this.ChunkSize);
                for (var y = x; y < x + this.ChunkSize && y < keyInfos.Count; y++)
                {
                    toBeUpdated.Add(keyInfos[y]);
                }

                this.MeshNode.SubscriptionEntryInfoResponse(this.SynchronisationId, toBeUpdated);
            }
        }

        /// <summary>
        /// Splits a long key list into ContentRequest calls of at most ChunkSize keys each.
        /// </summary>
        private void ChunkContentRequest(List<string> toBeUpdated)
        {
            if (toBeUpdated == null)
            {
                return;
            }

            // Copies the keys to an array once, so the inner loop indexes the array while the
            // outer loop bounds use the list count.
            var toBeUpdatedArray = toBeUpdated.ToArray();
            for (var x = 0; x < toBeUpdated.Count; x += this.ChunkSize)
            {
                var fixedChunk = new List<string>(this.ChunkSize);
                for (var y = x; y < x + this.ChunkSize && y < toBeUpdatedArray.Length; y++)
                {
                    fixedChunk.Add(toBeUpdatedArray[y]);
                }

                // Only the last chunk is flagged final. With ChunkSize 100 and 250 keys, chunks
                // start at 0, 100 and 200, and only x = 200 gives 300 >= 250.
                var finalRequest = x + this.ChunkSize >= toBeUpdated.Count;
                this.MeshNode.ContentRequest(this.SynchronisationId, fixedChunk, finalRequest);
            }
        }

        /// <summary>
        /// Pairs each key this node still holds with its stored entry; keys that are absent are
        /// left out.
        /// </summary>
        private List<ReplicationMessage> GetReplicationMessages(IEnumerable<string> keys)
        {
            // Each key is looked up twice, once to filter and once to read, and the results are
            // built into a new list for the reply.
            return new List<ReplicationMessage>(
                keys.Where(this.Entries.ContainsKey)
                    .Select(
                        key =>
                        new ReplicationMessage
                        {
                            Key = key,
                            Entry = this.Entries[key]
                        }));
        }

        /// <summary>
        /// Applies entries received from a peer, each under the InternalUpdate Sequence rule, so
        /// older copies are ignored.
        /// </summary>
        private void UpdateReplicatedEntries(ICollection<ReplicationMessage> replicationMessages)
        {
            if (replicationMessages == null || replicationMessages.Count <= 0)
            {
                return;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose(
                "[UpdateReplicatedEntires] Starting to update {0} entires", replicationMessages.Count);

            // Messages with a null or empty key are skipped, since InternalUpdate would throw on
            // them and stop the rest of the batch.
            foreach (var replicationMessage in replicationMessages.Where(
                message => !string.IsNullOrEmpty(message.Key)))
            {
                this.InternalUpdate(replicationMessage.Key, replicationMessage.Entry);
            }
        }
    }
}
