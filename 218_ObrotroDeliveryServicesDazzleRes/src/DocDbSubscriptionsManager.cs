/*
 * Stores per-user subscription records in a Cosmos DB (DocumentDB) collection, with one UserEntry
 * document per user, customer and deployment that holds that user's subscriptions as an embedded
 * list. Every operation first finds the document through GetUserEntryAsync, which queries by user
 * id and can move an anonymous user's document to an authenticated id. It then changes the
 * embedded list in memory and writes the whole document back with ReplaceDocumentAsync. The
 * synchronous methods run their async counterparts on the thread pool and block for the result.
 * Limits are enforced in code: 10 properties per subscription, 100-character keys, 1000 characters
 * of values per property, and 250 entries in the "subscribed" state, after which the first one in
 * list order is switched to "unsubscribed". Reads and writes depend on the database and collection
 * that EnsureInitializedDatabase creates if they are absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics.TraceAdapters;
using Obrotro.DeliveryServices.DazzleResources.Subscription;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Microsoft.Azure.Documents;
using Microsoft.Azure.Documents.Client;
using Obrotro.StoreFront.Configuration;
using Microsoft.Azure.Documents.Linq;
using Obrotro.DeliveryServices.Mvc;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionDocDb
{
    public class DocDbSubscriptionsManager : ISubscriptionsManager, IDisposable
    {
        /// <summary>
        /// Injected client; this class never disposes it, so its lifetime belongs to the caller.
        /// </summary>
        private readonly DocumentClient _docClient;
        /// <summary>
        /// _customerId and _deploymentId scope every lookup and every new document, so one manager
        /// only sees users of one customer and deployment.
        /// </summary>
        private readonly string _customerId;
        private readonly string _deploymentId;
        /// <summary>
        /// Supplies the random SubscriptionId for each new subscription, requested with
        /// SubscriptionRefSize.
        /// </summary>
        private readonly IIdGenerator _idGenerator;

        /// <summary>
        /// Number of bytes of a randomly generated subscription id
        /// </summary>
        private const int SubscriptionRefSize = 32;
        /// <summary>
        /// Counts only entries whose Status is "subscribed"; unsubscribed entries stay in the
        /// document and do not count toward it.
        /// </summary>
        private const int SubscriptionLimit = 250;
        /// <summary>
        /// Maximum number of properties on one subscription, checked both when adding and when
        /// updating.
        /// </summary>
        private const int PropertyLimit = 10;

        //Database/collection configuration names.
        public static readonly string DbName = "SubscriptionsDB";
        public static readonly string SubsCollectionName = "Subscriptions";

        /// <summary>
        /// Built once from the constant names; DatabaseUri is used when creating the collection,
        /// DocumentCollectionUri for queries and new documents.
        /// </summary>
        private static readonly Uri DatabaseUri = UriFactory.CreateDatabaseUri(DbName);
        private static readonly Uri DocumentCollectionUri = UriFactory.CreateDocumentCollectionUri(DbName, SubsCollectionName);

        //Cosmos DB capture limits.
        private const int MaxPropertyKeyLength = 100;
        /// <summary>
        /// Limit on the summed length of all values of one property; EnforceSubLimit also compares
        /// total entry counts against this value for its log message.
        /// </summary>
        private const int MaxPropertyValuesLength = 1000;
        

        public DocDbSubscriptionsManager(DocumentClient documentClient, string customerId, IIdGenerator idGenerator, string deploymentId)
        {
            _docClient = documentClient;
            _customerId = customerId;
            _idGenerator = idGenerator;
            _deploymentId = deploymentId;
        }

        public bool Enabled => true;

        public bool IsReadOnly => false;

        public bool SupportsBulkFetch => true;

        /// <summary>
        /// Given a userdata object and a resource Id, subscribes the user to that resource.
        /// </summary>
        /// <param name="userData">The user to subscribe</param>
        /// <param name="resourceId">The app to subscribe the user to</param>
        /// <returns>The SubscriptionInfo object</returns>
        public SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties)
        {
            TraceHelper.Tracer.WriteVerbose("DocDbSubscriptionsManager - Add subscription, User ID: {0}, Resource ID: {1}", userData, resourceId);
            // Runs the async version on the thread pool and blocks, so callers get exceptions
            // unwrapped, and null when the resource already has an entry.
            return GetSyncResult(() => AddSubscriptionAsync(userData, resourceId, status, properties));
        }

        public async Task<SubscriptionInfo> AddSubscriptionAsync(UserData userData, string resourceId, string status, SubscriptionProperties properties)
        {
            // The lookup runs before any validation, so a data-source failure surfaces before a
            // property-limit error.
            var userEntry = await this.GetUserEntryAsync(userData).ConfigureAwait(false);
            var UserId = userData?.UserId;

            // Example: 11 properties throws here, while 10 passes.
            if (properties.Properties.Count > PropertyLimit)
            {
                throw new ArgumentOutOfRangeException("properties.Properties", properties.Properties, "has more entries than the property limit");
            }

            //checks if any property is too long to be recorded
            foreach(PropertyEntry property in properties.Properties.Select(PropertyEntry.ToDataObject))
            {
                // Each property is converted and checked; one key over 100 characters, or values
                // totalling over 1000 characters, rejects the whole request before anything is
                // written.
                if (!checkPropertyKeyAndValuesLengths(property))
                {
                    throw new ArgumentOutOfRangeException("properties.Properties", properties.Properties, "contains a property with a longer key or values than is allowed");
                }
            }

            // Built before the branch so both paths store and return the same object with the same
            // newly generated id.
            var subinfo = CreateSubscriptionInfo(resourceId, status, properties);

            // If user is not in the database yet then add them
            if (userEntry == null)
            {
                // A new document gets today's date for both LastRead and LastWrite and holds just
                // this subscription.
                var newUserEntry = new UserEntry(_deploymentId, _customerId, UserId, GetCurrentIsoDateString(), GetCurrentIsoDateString(), userData?.FriendlyId,
                    new List<SubscriptionInfo> { subinfo });
                await _docClient.CreateDocumentAsync(DocumentCollectionUri, newUserEntry).ConfigureAwait(false);
            }
            else
            {
                var userSubs = userEntry.Subscriptions ?? new List<SubEntry>();

                // Runs before the duplicate check, so at 250 subscribed entries the first one is
                // flipped to "unsubscribed" in memory; if the duplicate check then returns null,
                // that change is not written.
                userSubs = EnforceSubLimit(userSubs, userEntry);

                // An entry for this resource already exists in any status: null is returned and
                // the document is left unchanged.
                if (userSubs.Exists(x => x.ResourceId == resourceId))
                {
                    return null;
                }
                // Add subscription
                userSubs.Add(SubEntry.ToDataObject(subinfo));
                // New entries are appended, so list order is insertion order, which
                // EnforceSubLimit relies on to treat the first subscribed entry as the oldest.
                userEntry.Subscriptions = userSubs;

                // Replaces the whole document and stamps LastRead and LastWrite with today's date.
                await this.UpdateUserEntryAsync(userEntry).ConfigureAwait(false);
            }
            return subinfo;
        }

        /// <summary>
        /// Nothing to release; the injected DocumentClient is left open.
        /// </summary>
        public void Dispose()
        {
        }

        public SubscriptionInfo GetSubscription(UserData userData, string resourceId)
        {
            TraceHelper.Tracer.WriteVerbose("DocDbSubscriptionsManager - Get subscription, User ID: {0}, Resource ID: {1}", userData.UserId, resourceId);
            return GetSyncResult(() => GetSubscriptionAsync(userData, resourceId));
        }

        public async Task<SubscriptionInfo> GetSubscriptionAsync(UserData userData, string resourceId)
        {
            var userEntry = await GetUserEntryAsync(userData).ConfigureAwait(false);
            if (userEntry == null)
            {
                return null;
            }
            // Updating LastRead may write the document back, so a read can also cost a replace,
            // once per new day.
            await UpdateLastReadIfRequired(userEntry).ConfigureAwait(false);

            // Null when no entry matches; with duplicates, Find returns the first one.
            return SubEntry.FromDataObject(userEntry.Subscriptions.Find(x => x.ResourceId == resourceId));
        }

        public List<SubscriptionInfo> GetSubscriptions(UserData userData)
        {
            TraceHelper.Tracer.WriteVerbose("DocDbSubscriptionsManager - Get subscriptions, User ID: {0}", userData.UserId);
            return GetSyncResult(() => GetSubscriptionsAsync(userData));
        }

        public async Task<List<SubscriptionInfo>> GetSubscriptionsAsync(UserData userData)
        {
            var userEntry = await GetUserEntryAsync(userData).ConfigureAwait(false); ;
            if (userEntry == null)
            {
                // Unknown users get an empty list rather than null.
                return new List<SubscriptionInfo>();
            }

            // Converted before LastRead is updated, but a failed replace still throws, so the list
            // is not returned in that case.
            List<SubscriptionInfo> subscriptionsList = SubEntry.FromDataObject(userEntry.Subscriptions);

            await UpdateLastReadIfRequired(userEntry).ConfigureAwait(false);

            return subscriptionsList;
        }

        public OperationResult RemoveSubscription(UserData userData, string resourceId)
        {
            TraceHelper.Tracer.WriteVerbose("DocDbSubscriptionsManager - Remove subscription, User ID: {0}, Resource ID: {1}", userData.UserId, resourceId);
            return GetSyncResult(() => RemoveSubscriptionAsync(userData, resourceId));
        }

        public async Task<OperationResult> RemoveSubscriptionAsync(UserData userData, string resourceId)
        {
            var userEntry = await GetUserEntryAsync(userData).ConfigureAwait(false); ;
            if (userEntry == null)
            {
                return OperationResult.Missing;
            }

            // Removes every entry for the resource, duplicates included; the document is replaced
            // and Success returned even when nothing matched.
            userEntry.Subscriptions.RemoveAll(x => x.ResourceId == resourceId);
            await UpdateUserEntryAsync(userEntry).ConfigureAwait(false);
            return OperationResult.Success;
        }

        /// <summary>
        /// Each operation already writes immediately, so there is nothing pending to save.
        /// </summary>
        public void SaveChanges()
        {
        }

        public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData)
        {
            TraceHelper.Tracer.WriteVerbose("DocDbSubscriptionsManager - Update subscription, User ID: {0}, Resource ID: {1}", userData.UserId, resourceId);
            return GetSyncResult(() => UpdateSubscriptionAsync(userData, resourceId, updateData));
        }

        public async Task<OperationResult> UpdateSubscriptionAsync(UserData userData, string resourceId, SubscriptionUpdateData updateData)
        {
            //In the case that null update data is provided, SF passes in a subscribe event, which is incorrect.
            //So we create an unsubscribe event by hand instead.
            if(updateData?.Status == null)
            {
                TraceHelper.Tracer.WriteError("Subscriptions in DocumentDB: Provided subscription update data is equal to null; setting app " + resourceId +
                    "to be unsubscribed.");
                // Null update data or a null status becomes a non-merging unsubscribe with an
                // empty property set, which clears the subscription's properties further down.
                updateData = new SubscriptionUpdateData()
                {
                    Merge = false,
                    Properties = new SubscriptionProperties(),
                    Status = "unsubscribed"
                };
            }
            
            var userEntry = await GetUserEntryAsync(userData).ConfigureAwait(false); ;
            if (userEntry == null)
            {
                return OperationResult.Missing;
            }
            
            // When the stored list is null, an empty list is used instead, and the check below
            // then returns Missing.
            var subs = userEntry.Subscriptions ?? new List<SubEntry>();
            // Deduplicates in place before any lookup, so the index found later and the stored
            // list refer to the same single entry.
            subs = RemoveDuplicateSubscriptions(subs, resourceId);

            if (updateData.Status == "subscribed")
            {
                // Only a subscribe update can raise the subscribed count; if the entry being
                // updated is itself the first subscribed one, it is flipped here and set back to
                // "subscribed" further down.
                subs = EnforceSubLimit(subs, userEntry);
            }                        

            var subscriptionToUpdate = subs.FirstOrDefault(x => x.ResourceId == resourceId);
            if(subscriptionToUpdate == null || userEntry.Subscriptions == null)
            {
                TraceHelper.Tracer.WriteError("Subscriptions in DocumentDB: Couldn't find a matching subscription for the resource ID given: {0}", resourceId);
                return OperationResult.Missing;
            }

            if (updateData.Properties != null)
            {
                // A deferred LINQ query: Count, the length checks and the merge loops each
                // enumerate it and run the conversion again.
                IEnumerable<PropertyEntry> properties = updateData.Properties.Properties.Select(PropertyEntry.ToDataObject);
                var propertyCount = properties.Count();
                //checks if any property is too long to be recorded
                foreach (PropertyEntry property in properties)
                {
                    if (!checkPropertyKeyAndValuesLengths(property))
                    {
                        throw new ArgumentOutOfRangeException("updateData.Properties", updateData.Properties, "contains a property with a longer key or values than is allowed");
                    }
                }

                // Merge adds the new properties to the existing ones; otherwise the new set
                // replaces them.
                if (updateData.Merge)
                {
                    //number of properties in the new subscription that match properties already in the existing subscription
                    int matchCount = 0;
                    // Keys already on the subscription, used to count how many new keys would
                    // replace a property rather than add one.
                    HashSet<string> existingSubscriptionPropertyKeys = new HashSet<string>();
                    if(subscriptionToUpdate.Properties == null){
                        subscriptionToUpdate.Properties = new List<PropertyEntry>();
                    }
                    foreach(PropertyEntry propertyInExistingSubscription in subscriptionToUpdate.Properties)
                    {
                        existingSubscriptionPropertyKeys.Add(propertyInExistingSubscription.Key);
                    }
                    foreach (PropertyEntry propertyInNewSubscription in properties)
                    {
                        if (existingSubscriptionPropertyKeys.Contains(propertyInNewSubscription.Key))
                        {
                            matchCount++;
                        }
                    }

                    //If the merged properties would still fit within the overall limit, then do so
                    if ((propertyCount) + subscriptionToUpdate.Properties.Count - matchCount <= PropertyLimit)
                    {
                        // Example: 8 existing properties plus 4 new ones, 2 of whose keys already
                        // exist, gives 4 + 8 - 2 = 10 and is allowed; a third matching-free key
                        // would give 11 and throw. The count treats a matching key as replacing,
                        // not adding.
                        foreach (PropertyEntry newProperty in properties)
                        {
                            subscriptionToUpdate.AddProperty(newProperty);
                        }
                    }
                    //Throw an error if the merged subscription would have too many properties
                    else
                    {
                        // Throws before anything is written, so the stored document is unchanged.
                        throw new ArgumentOutOfRangeException("updateData", updateData, "has too many properties and applying this update would put this subscription over the property limit");
                    }
                }
                //If we're not merging subscriptions, then just overwrite whatever is there.
                else
                {
                    // Without merge only the new set's own count matters; 10 is the same value as
                    // PropertyLimit.
                    if (propertyCount <= 10)
                    {
                        // Materialises the deferred query into a fresh list that replaces the old
                        // properties.
                        subscriptionToUpdate.Properties = new List<PropertyEntry>(properties);
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("updateData", updateData, "has too many properties and applying this update would put this subscription over the property limit");
                    }
                }

            }

            // subs is the same list object as userEntry.Subscriptions here, so this index is valid
            // in the stored list.
            var indexOfSubToUpdate = subs.FindIndex(x => x.Equals(subscriptionToUpdate));

            // Status is set only after the limit and property checks have passed.
            subscriptionToUpdate.Status = updateData.Status;

            userEntry.Subscriptions[indexOfSubToUpdate] = subscriptionToUpdate;

            await this.UpdateUserEntryAsync(userEntry).ConfigureAwait(false);
            return OperationResult.Success;
        }

        /// <summary>
        /// Lookups and updates by subscription id are not offered by this store; only the
        /// user-and-resource methods are.
        /// </summary>
        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            throw new NotSupportedException();
        }

        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Finds a subscription with the given resourceId (which we assume is greater than 1, since we had to get here somehow).
        /// It then removes all but the first occuring instance of that subscription. This is mostly intended to be called
        /// for subscribe events implying multiple copies of the same subscription, which should never happen, but which we've observed
        /// in the field.
        /// </summary>
        /// <param name="subscriptions">A list of existing subscriptions.</param>
        /// <returns>The <see cref="List{SubEntry}"/>list of subscriptions with only one subscription matching the given resourceID.</returns>
        private List<SubEntry> RemoveDuplicateSubscriptions(List<SubEntry> subscriptions, string resourceId)
        {
            // Keeps the first entry for the resource and drops the rest; with no match or a single
            // match the list is returned unchanged.
            var subsWithMatchingID = subscriptions.FindAll(x => x.ResourceId == resourceId);
            if (subsWithMatchingID.Count > 0)
            {
                subsWithMatchingID.RemoveAt(0);
            }
            foreach(SubEntry duplicateSubscription in subsWithMatchingID)
            {
                // Mutates the caller's list in place; the same list object is returned.
                subscriptions.Remove(duplicateSubscription);
            }
            return subscriptions;
        }

        public static void EnsureInitializedDatabase(DocumentClient documentClient)
        {
            // Blocks on the async initializer, which runs on a thread pool thread.
            RunSync(() => EnsureInitializedDatabaseAsync(documentClient));
        }

        public static async Task EnsureInitializedDatabaseAsync(DocumentClient documentClient)
        {
            try
            {
                // Order matters: the database must exist before the collection can be created in
                // it.
                await documentClient.OpenAsync().ConfigureAwait(false);
                await documentClient.CreateDatabaseIfNotExistsAsync(new Database { Id = DbName }).ConfigureAwait(false);
                await documentClient.CreateDocumentCollectionIfNotExistsAsync(DatabaseUri, new DocumentCollection { Id = SubsCollectionName }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                TraceHelper.Tracer.WriteError(e.Message);
                // The original exception is only logged; callers see just
                // SubscriptionsDataSourceUnavailableException.
                throw new SubscriptionsDataSourceUnavailableException();
            }
        }

        private async Task UpdateLastReadIfRequired(UserEntry userEntry)
        {
            // Dates are compared as yyyy-MM-dd strings, so a read writes the document only when
            // the stored date differs from today.
            if (GetCurrentIsoDateString() != userEntry.LastRead)
            {
                userEntry.LastRead = GetCurrentIsoDateString();

                try
                {
                    // This replace changes LastRead only; LastWrite keeps its previous value.
                    await _docClient.ReplaceDocumentAsync(GetDocumentUri(userEntry.Id), userEntry).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    TraceHelper.Tracer.WriteError(e.Message);
                    throw new SubscriptionsDataSourceUnavailableException();
                }
            }
        }

        public static string GetCurrentIsoDateString()
        {
            // Date-only strings, so LastRead and LastWrite record days; equal strings mean the
            // same day.
            return SystemTime.Now.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// CallerMemberName fills callerName with the calling method's name, which is used only in
        /// the not-found log.
        /// </summary>
        public async Task<UserEntry> GetUserEntryAsync(UserData userData, [CallerMemberName] string callerName = "")
        {
            return await this.GetUserEntryAsync(userData, _customerId, _deploymentId, callerName).ConfigureAwait(false);
        }

        public async Task<UserEntry> GetUserEntryAsync(UserData userData, string customerId, string deploymentId, string callerName = "")
        {
            UserEntry result;
            try
            {
                result = TryGetUserEntry(userData.UserId, customerId, deploymentId);

                // For user re-assignment from anonymous to authed user
                if (result == null && !string.IsNullOrEmpty(userData.AlternateId))
                {
                    // When the primary id has no document, the alternate id is tried; a hit is
                    // rekeyed to the primary id and saved so later lookups find it directly.
                    result = TryGetUserEntry(userData.AlternateId, customerId, deploymentId);
                    if (result != null)
                    {
                        result.UserId = userData.UserId;
                        await UpdateUserEntryAsync(result).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e)
            {
                TraceHelper.Tracer.WriteError(e.Message);
                // Any failure, including one already wrapped by UpdateUserEntryAsync, becomes
                // SubscriptionsDataSourceUnavailableException carrying the full exception text.
                throw new SubscriptionsDataSourceUnavailableException($"{e}");
            }

            if (result == null)
            {
                // An empty callerName suppresses the not-found log; null is still returned.
                if (!string.IsNullOrEmpty(callerName))
                {
                    TraceHelper.Tracer.WriteError("Subscriptions in DocumentDB: Couldn't find a matching user entry for the given user: {0}\n\nCalling method: {1}", userData.ToString(), callerName);
                }

                return null;
            }

            return result;           
        }

        private UserEntry TryGetUserEntry(string userId, string customerId, string deploymentId)
        {
            // The Where filter runs as a server-side query; AsEnumerable switches to in-memory
            // LINQ, so ordering by Id picks the same first document each time several match. It
            // runs synchronously inside async callers.
            return _docClient.CreateDocumentQuery<UserEntry>(DocumentCollectionUri)
                .Where(x => x.UserId == userId && x.CustomerId == customerId && x.DeploymentId == deploymentId)
                .AsEnumerable()
                .OrderBy(x => x.Id)
                .FirstOrDefault();
        }

        private async Task UpdateUserEntryAsync(UserEntry userEntry)
        {
            // Both dates are stamped on every write, so a write also counts as a read.
            userEntry.LastWrite = GetCurrentIsoDateString();
            userEntry.LastRead = GetCurrentIsoDateString();
            try
            {
                await _docClient.ReplaceDocumentAsync(GetDocumentUri(userEntry.Id), userEntry).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                TraceHelper.Tracer.WriteError(e.Message);
                throw new SubscriptionsDataSourceUnavailableException();
            }
        }

        public SubscriptionInfo CreateSubscriptionInfo(string resourceId, string status, SubscriptionProperties properties)
        {
            // Each call draws a new id, so two calls for the same resource produce different
            // SubscriptionIds.
            return new SubscriptionInfo
            {
                ResourceId = resourceId,
                Status = status,
                SubscriptionId = _idGenerator.GenerateId(SubscriptionRefSize),
                Properties = properties
            };
        }

        private Uri GetDocumentUri(string id)
        {
            return UriFactory.CreateDocumentUri(DbName, SubsCollectionName, id);
        }

        public T GetSyncResult<T>(Func<Task<T>> funcTask)
        {
            // Task.Run moves the async work off the caller's synchronization context, so blocking
            // here does not wait on a context the continuation needs; GetAwaiter().GetResult()
            // rethrows the original exception instead of an AggregateException.
            return Task.Run(funcTask).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public static void RunSync(Func<Task> funcTask)
        {
            Task.Run(funcTask).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Checks if the subscription limit has been hit, if so then marks the oldest subscribed subscription as unsubscribed.
        /// </summary>
        /// <param name="subscriptions">Existing subscriptions for user</param>
        /// <param name="userEntry">Existing userEntry</param>
        /// <returns>The list of subscriptions.</returns>
        private List<SubEntry> EnforceSubLimit(List<SubEntry> subscriptions, UserEntry userEntry)
        {
            //If the user hasn't hit the subscription limit, then just return the subscriptions
            if (subscriptions.Count(x => x.Status == "subscribed") < SubscriptionLimit)
            {
                // Below 250 subscribed entries nothing changes. Example: with exactly 250, the
                // first subscribed entry becomes unsubscribed, leaving 249, so adding one returns
                // the count to 250.
                return subscriptions;
            }
            //If the user has more than 1000 total entries, log it
            if (subscriptions.Count > MaxPropertyValuesLength)
            {
                // Logged when the document holds more than 1000 entries in any status.
                TraceHelper.Tracer.WriteError("Subscriptions in DocumentDB: User '" + userEntry.FriendlyUserId + "' in customer '" + userEntry.CustomerId + "' has hit 1000 total entries.");
            }
            TraceHelper.Tracer.WriteError("Subscriptions in DocumentDB: User '" + userEntry.FriendlyUserId + "' in customer '" + userEntry.CustomerId +
                "' has hit " + SubscriptionLimit + " subscriptions.");

            // The first subscribed entry in list order counts as oldest, because new entries are
            // appended; the SubEntry is changed in place, so the caller's list reflects it.
            var oldestActive = subscriptions.FirstOrDefault(x => x.Status == "subscribed");
            oldestActive.Status = "unsubscribed";
            return subscriptions;
        }

        /// <summary>
        /// checks a given propertyEntry to see if the key, and the summed length of the values, are below the limit.
        /// </summary>
        /// <param name="propertyToCheck">The property to check</param>
        /// <returns>true if proper size, false if too long</returns>
        private bool checkPropertyKeyAndValuesLengths(PropertyEntry propertyToCheck)
        {
            if (propertyToCheck.Key.Length > MaxPropertyKeyLength)
            {
                return false;
            }

            // Example: values "abc" and "de" total 5 characters; only the sum is limited, not each
            // value or their number.
            int totalLength = 0;
            foreach (string value in propertyToCheck.Values)
            {
                totalLength += value.Length;
            }
            if (totalLength > MaxPropertyValuesLength)
            {
                return false;
            }
            return true;
        }
    }
}
