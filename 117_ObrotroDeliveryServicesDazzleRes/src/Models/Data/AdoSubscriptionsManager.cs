/*
 * Stores users' resource subscriptions in a relational database through an Entity Framework object
 * context, and reads them back as SubscriptionInfo objects. Each instance opens one context and
 * one TransactionScope when it is built. Public reads and writes validate their input, go through
 * the private GetDb/CreateDb helpers, and turn EntityException into logged
 * SubscriptionsDataSourceException instances. Subscription properties are kept as compact XML in
 * the Metadata column, and their size is checked on every write. Import and export move whole
 * user-to-subscription maps plus the single schema detail row, and they reset the transaction
 * scope along the way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Objects;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;
using System.Xml;
using System.Xml.Serialization;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Subscription;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo.Models.Data
{
    /// <summary>
    /// Owns a SubscriptionEntities context and an ambient TransactionScope for its whole life.
    /// Callers must call SaveChanges to commit, then Dispose. Disposing without SaveChanges rolls
    /// back whatever was saved to the context since the current scope was created.
    /// </summary>
    public class AdoSubscriptionsManager : ISubscriptionsManager
    {
        #region Private Class Members

        /// <summary>
        /// Shared trace sink that the logging and error helpers below write to.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Produces XML with no indentation, no newlines and no declaration, so stored metadata
        /// stays as short as possible. CloseOutput is false, so disposing the XmlWriter leaves the
        /// StringWriter in SerializeMetaData readable.
        /// </summary>
        private static readonly XmlWriterSettings SubscriptionPropertiesXmlWriterSettings = new XmlWriterSettings
        {
            Indent = false,
            NewLineChars = string.Empty,
            CloseOutput = false,
            OmitXmlDeclaration = true
        };

       	/// <summary>
       	/// Compared against the Length of the serialized string, so the limit counts UTF-16
       	/// characters, not bytes.
       	/// </summary>
       	private const int MaximumAllowedPropertiesSize = 4096; //Max size we can store in the database for the properties under SQL Express is 5000 bytes (sql nvarchar limited to 4000 characters * 2 bytes for unicode). This gives us room for larger requests.
      	/// <summary>
      	/// Filled in by CreateData: {0} takes the provider connection string, which sits inside the
      	/// quotes, and {1} takes the provider name.
      	/// </summary>
      	private const string EntityConnectionStringFormat = "metadata=res://*/Models.Data.Subscription.csdl|res://*/Models.Data.Subscription.ssdl|res://*/Models.Data.Subscription.msl;provider connection string=\"{0}\";provider={1}";
        /// <summary>
        /// Length requested from the id generator for each new SubscriptionRef.
        /// </summary>
        private const int SubscriptionRefSize = 32;
        /// <summary>
        /// Maximum number of properties per subscription; a count of 10 is accepted and 11 is
        /// rejected.
        /// </summary>
        private const int PropertyLimit = 10;
        private const int MaxPropertyKeyLength = 100;   //953-4342: if any property key added by a resource contains more than 100 characters, SQL will raise an exception when we try to add a Subscription (SubscriptionPropertyEntity) for that resource.
        private const int MaxPropertyValuesLength = 1000; //953-4342: if the total of all property values for a resource exceeds 1000 characters, SQL will raise an exception when we try to add a Subscription (SubscriptionPropertyEntity) for that resource.

        /// <summary>
        /// Built once and shared by SerializeMetaData and DeserializeMetaData, because constructing
        /// an XmlSerializer for a type is expensive.
        /// </summary>
        private static readonly XmlSerializer SubscriptionPropertiesXmlSerializer = new XmlSerializer(typeof(SubscriptionProperties));

        #endregion


        #region Instance Variables

        /// <summary>
        /// Raw provider connection string; it is only logged after GetConnectionStringForLog masks
        /// any password.
        /// </summary>
        private readonly string connectionString;          
        private readonly string providerName;
        
        // Configurable ID generator 
        private readonly IIdGenerator idGenerator;
        /// <summary>
        /// Object context created in the constructor and disposed in Dispose; all queries and
        /// pending changes go through it.
        /// </summary>
        private readonly SubscriptionEntities data;
        /// <summary>
        /// Filled from the first SchemaDetail row by ReadVersion, and left at zero when the table
        /// is empty.
        /// </summary>
        private int majorVersion;
        private int minorVersion;

        /// <summary>
        /// Current ambient scope. EnsureUserExists and ImportUsersSubscriptionsAndSchemaDetails
        /// dispose it and replace it with a new one, so it is not readonly.
        /// </summary>
        private TransactionScope transaction;
       #endregion

        /// <summary>
        /// The order matters: the context and scope must exist before ReadVersion runs its first
        /// query. That query doubles as a connectivity check.
        /// </summary>
        public AdoSubscriptionsManager(IIdGenerator idGenerator, string connectionString, string providerName)
        {
            if (idGenerator == null)
            {
                throw new ArgumentNullException("idGenerator");
            }
            if (string.IsNullOrEmpty(connectionString))
            {
                // An empty string is rejected with the same exception type as null.
                throw new ArgumentOutOfRangeException("connectionString");
            }
            if (string.IsNullOrEmpty(providerName))
            {
                throw new ArgumentOutOfRangeException("providerName");
            }

            this.idGenerator = idGenerator;
            
            this.connectionString = connectionString;
            this.providerName = providerName;

            this.data = CreateData();
            this.transaction = CreateTransaction();

            try
            {
                ReadVersion();
            }
            catch (EntityException e) 
            {
                // Disposes the scope before the context, as Dispose does, so a failed connection
                // leaves nothing open before the unavailable exception is raised.
                this.transaction.Dispose();
                this.data.Dispose();
                throw CreateDataSourceUnavailableException(e);
            } 
        }

        #region ISubscriptionsManager Members

        /// <summary>
        /// Reads only the first row, because the import logic keeps at most one SchemaDetail row in
        /// the table.
        /// </summary>
        private void ReadVersion()
        {
            SchemaDetail schemaDetails = data.SchemaDetail.FirstOrDefault();
            if (schemaDetails != null)
            {
                majorVersion = schemaDetails.MajorVersion;
                minorVersion = schemaDetails.MinorVersion;
            }
        }
        /// <summary>
        /// Fixed capability flags reported to callers of ISubscriptionsManager; this store is
        /// always enabled and writable.
        /// </summary>
        public bool Enabled
        {
            get { return true; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// True because GetSubscriptions(IEnumerable&lt;string&gt;) fetches many subscriptions in
        /// one query.
        /// </summary>
        public bool SupportsBulkFetch
        {
            get { return true; }
        }

        /// <summary>
        /// Pushes pending context changes to the database, then marks the scope complete. The
        /// commit itself happens when the scope is disposed. An optimistic concurrency failure
        /// surfaces as SubscriptionsDataConflictException from SavePendingDbChanges, and Complete
        /// is not reached.
        /// </summary>
        public void SaveChanges()
        {
            try
            {
                SavePendingDbChanges();
                transaction.Complete();
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        /// <summary>
        /// Disposes of any open database resources
        /// </summary>
        public void Dispose()
        {
            try
            {
                // NOTE!  We are disposing of a transaction, which will roll back changes unless Complete() was
                //  called.
                transaction.Dispose();
                // The context is disposed after the scope, so the rollback or commit happens while
                // the connection can still be released by the context.
                data.Dispose();
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        /// <summary>
        /// Gets List of all SubscriptionInfos of a user from database
        /// </summary>
        public List<SubscriptionInfo> GetSubscriptions(UserData userData)
        {
            // Covers both a null userData and an empty UserId.
            if (string.IsNullOrEmpty(userData?.UserId))
            {
                throw new ArgumentOutOfRangeException("userData");
            }

            try
            {
                // Matches subscriptions through their User navigation property by exact username
                // equality; the query runs when ToList is called.
                List<Subscription> subscriptions = data.Subscription
                    .Where(s => s.User.Username.Equals(userData.UserId))
                    .ToList();
                // An unknown user simply yields an empty list.
                return ConvertToInfos(subscriptions);
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            // Validate Arguments
            if (subscriptionIds == null)
            {
                throw new ArgumentNullException("subscriptionIds");
            }

            try
            {
                // Builds one OR predicate over SubscriptionRef, so all the ids are fetched in a
                // single query. An empty id list becomes a false predicate and returns an empty
                // list. Ids with no match are skipped silently.
                var subscriptions = data.Subscription.Where(BuildInExpression<Subscription, string>(s => s.SubscriptionRef, subscriptionIds)).ToList();
                return ConvertToInfos(subscriptions);
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        #endregion

        #region Database Utility Methods

        /// <summary>
        /// Clear all entity objects from the database
        /// </summary>
        private void CleanDatabase()
        {
            // NOTE!!!  This is NOT a simple RDB opertation.  Performance testing may show that custom SQL using a 
            //  TRUNCATE DATABASE might be peformance tested depending on the customer/service needs.
            DeleteEntities(this.data.SchemaDetail);
            // These calls only mark objects for deletion; nothing is removed until the context's
            // SaveChanges runs in the import method.
            DeleteEntities(this.data.User);
            DeleteEntities(this.data.Subscription);
        }

        /// <summary>
        /// Enumerating the query loads every row into the context before marking it deleted, so
        /// cost grows with table size.
        /// </summary>
        private void DeleteEntities<T>(IEnumerable<T> entities)
        {
            foreach (T entity in entities)
            {
                this.data.DeleteObject(entity);
            }
        }

        #endregion

        /// <summary>
        /// The schema row is cleared or the tables are emptied first, and those deletions are saved
        /// to the context before any user is added. Every subscription then goes through
        /// AddSubscription, so the property count, length and size limits apply to imported data as
        /// well.
        /// </summary>
        public void ImportUsersSubscriptionsAndSchemaDetails(Dictionary<string, List<SubscriptionInfo>> usersSubscriptions, SchemaDetailsInfo exportedSchemaDetails, ImportType importType)
        {
            switch (importType)
            {
                // Merge keeps existing users and subscriptions. A subscription whose user and
                // resource already exist makes AddSubscription return null, and the stored copy
                // stays unchanged.
                case ImportType.Merge:
                    // SchemaDetails.  Only one entry is allowed in the database.  We are unique-ifying
                    // by deleting an existing schemadetails
                    SchemaDetail existingDetails = this.data.SchemaDetail.FirstOrDefault();
                    if (existingDetails != null)
                    {
                        this.data.DeleteObject(existingDetails);
                    }
                    break;

                case ImportType.Replace: // delete before add
                    CleanDatabase();
                    break;

                default: // Shouldn't happen - tests check this error case
                    throw new ArgumentOutOfRangeException("importType");
            }
            // Uses the context's SaveChanges directly, so the deletions are sent to the database
            // inside the current scope without completing it.
            this.data.SaveChanges();

            // Foreach user entry - ensure the user exists and insert its subscriptions
            foreach (KeyValuePair<string, List<SubscriptionInfo>> customerSubscriptions in usersSubscriptions)
            {
                string userName = customerSubscriptions.Key;
                UserData userData = new UserData(userName, null, null);
                // When the user is new, EnsureUserExists completes and disposes the current scope
                // and opens another. Work pending before that point, including the deletions
                // above, is committed with it.
                EnsureUserExists(userData);

                foreach (SubscriptionInfo subscriptionInfo in customerSubscriptions.Value)
                {
                    //insert the subscription, this takes advantage of the handling for a long properties and count
                    AddSubscription(userData, subscriptionInfo.ResourceId, subscriptionInfo.Status, subscriptionInfo.Properties);
                }
            }

            // Written last so the imported versions replace the row that the merge or replace step
            // removed.
            SchemaDetail importedSchemaDetails = SchemaDetail.CreateSchemaDetail(exportedSchemaDetails.VersionMajor, exportedSchemaDetails.VersionMinor);
            importedSchemaDetails.Details = exportedSchemaDetails.Details;
            this.data.AddToSchemaDetail(importedSchemaDetails);

            // Commits all remaining work. A fresh scope is then opened so that later calls on this
            // instance still run inside a transaction.
            SaveChanges();
            // Reset for future saves
            transaction.Dispose();
            transaction = CreateTransaction();
        }

        /// <summary>
        /// Runs a COUNT over all users' subscriptions; EntityException is not wrapped here.
        /// </summary>
        public int GetSubscriptionsCount()
        {
            return this.data.Subscription.Count();
        }

        /// <summary>
        /// An iterator, so the query runs only when the caller enumerates it, and any database
        /// error appears at that point. Include("User") loads each owner with its subscription, so
        /// Username is read without a query per row.
        /// </summary>
        public IEnumerable<SubscriptionInfoWithUserName> ExportUsersSubscriptions()
        {
            foreach (Subscription subscriptionEntity in this.data.Subscription.Include("User"))
            {
                yield return new SubscriptionInfoWithUserName(ConvertToInfo(subscriptionEntity), subscriptionEntity.User.Username);
            }
        }

        public void ExportUsersSubscriptionsAndSchemaDetails(out Dictionary<string, List<SubscriptionInfo>> usersSubscriptions, out SchemaDetailsInfo schemaDetails)
        {
            usersSubscriptions = new Dictionary<string, List<SubscriptionInfo>>();
            schemaDetails = null;

            try
            {
                // Seeds an empty list for every user first, so users with no subscriptions still
                // appear in the result.
                foreach (User user in data.User)
                {
                    usersSubscriptions[user.Username] = new List<SubscriptionInfo>();
                }

                foreach (Subscription subscription in data.Subscription.Include("User"))
                {
                    // The list for each subscription's owner was created in the first loop, so
                    // this only appends.
                    usersSubscriptions[subscription.User.Username].Add(ConvertToInfo(subscription));
                }

                ObjectQuery<SchemaDetail> schemaDetailsObjectQuery = data.SchemaDetail;
                SchemaDetail schemaDetailsQueryResult = schemaDetailsObjectQuery.FirstOrDefault();
                // Becomes null when the table has no SchemaDetail row.
                schemaDetails = ConvertToSchemaDetailsInfo(schemaDetailsQueryResult);
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        #region Expression Utility Methods
        /// <summary>
        /// Constructs a lambda expression that tests whether its parameter is one of a sequence of acceptable values.
        /// </summary>
        /// <example>
        /// <code>
        /// Dim strings = { "foo", "bar", "wiggle" }
        /// Dim valueSelector = Function(s As String) s
        /// Dim predicate = BuildInExpression(valueSelector, strings)
        /// Dim result As System.Linq.Expressions.Expression(Of System.Func(Of String, Boolean)) = Function(s) s = "foo" OrElse s = "bar" OrElse s = "wiggle"
        /// Assert.AreEqual(result.ToString, predicate.ToString)
        /// </code>
        /// </example>
        /// <remarks>This is a handy way of avoiding a bunch of repetitive or:= statements.</remarks>
        /// <typeparam name="TElement">The type of the sequence on which the predicate will operate.</typeparam>
        /// <typeparam name="TValue">The type of the acceptable values for TElement.</typeparam>
        /// <param name="valueSelector">A function that selects the value that will be compared to the members of the sequence.</param>
        /// <param name="values">The sequence of acceptable values.</param>
        /// <returns>A lambda expression that tests whether its parameter is one of a sequence of acceptable values.</returns>
        private static Expression<Func<TElement, bool>> BuildInExpression<TElement, TValue>(Expression<Func<TElement, TValue>> valueSelector, IEnumerable<TValue> values)
        {
            // Both arguments are required; values is enumerated twice, once by Any and once by
            // Select.
            if (valueSelector == null)
            {
                throw new ArgumentNullException("valueSelector");
            }

            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            if (!values.Any())
            {
                // Returned for an empty sequence, because Aggregate without a seed would throw on
                // no elements.
                return e => false;
            }

            // Reuses the selector's body in every comparison. For values "a" and "b" with s =>
            // s.SubscriptionRef, the result is s.SubscriptionRef == "a" | s.SubscriptionRef ==
            // "b".
            var equals = values.Select(value => Expression.Equal(valueSelector.Body, Expression.Constant(value, typeof(TValue))));
            Expression body = equals.Aggregate<Expression>(Expression.Or);

            // The lambda's body is the entire chain of Or clause we jsut built. It's parameter is just take from the expression we were
            // given (s => ...).
            var param = valueSelector.Parameters.Single();
            // The lambda must reuse the selector's own parameter object, because its body refers
            // to that exact ParameterExpression.
            return Expression.Lambda<Func<TElement, bool>>(body, param);
        }
        #endregion

        public SubscriptionInfo GetSubscription(UserData userData, string resourceId)
        {
            if (string.IsNullOrEmpty(userData?.UserId))
            {
                throw new ArgumentOutOfRangeException("userData");
            }

            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentOutOfRangeException("resourceId");
            }

            try
            {
                // A missing subscription gives null here, and ConvertToInfo passes that null back
                // to the caller.
                Subscription subscription = GetDbSubscription(userData, resourceId);

                return ConvertToInfo(subscription);
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        public SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties)
        {
            if (string.IsNullOrEmpty(userData?.UserId))
            {
                throw new ArgumentOutOfRangeException("userData");
            }

            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentOutOfRangeException("resourceId");
            }

            // Checks run before any database work, so oversized input never touches the context.
            if (properties.Properties.Count > PropertyLimit)
            {
                TraceHelper.Tracer.WriteInformation("SubscriptionProperties - '{0}' - has more entries than the property limit", properties.Properties.Count);
                throw new ArgumentOutOfRangeException("SubscriptionProperties", properties.Properties.Count, "has more entries than the property limit");
            }

            // Each property must pass the key-length and total-values-length limits; the first
            // failing key is logged and reported.
            foreach (SubscriptionProperty property in properties.Properties.ToList())
            {
                if (!checkPropertyKeyAndValuesLengths(property))
                {
                    TraceHelper.Tracer.WriteInformation("SubscriptionProperties - '{0}' - contains a property with a longer key or values than is allowed", property.Key);
                    throw new ArgumentOutOfRangeException("SubscriptionProperties", property.Key, "contains a property with a longer key or values than is allowed");
                }
            }

            try
            {
                // A subscription already present for this user and resource makes the method
                // return null instead of creating a duplicate.
                Subscription subscription = GetDbSubscription(userData, resourceId);
                if (subscription != null)
                {
                    return null;
                }

                // Runs before the subscription insert, because CreateDbSubscription requires the
                // user row and throws when it is missing.
                EnsureUserExists(userData);

                string subscriptionId = this.idGenerator.GenerateId(SubscriptionRefSize);
                // May throw SubscriptionConflictReasonException when the serialized XML is longer
                // than MaximumAllowedPropertiesSize.
                string metadata = SerializeMetaData(properties);
                CreateDbSubscription(userData, resourceId, subscriptionId, status, metadata);

                // Reads the row back so the returned info carries the generated SubscriptionRef
                // and the stored status and properties.
                SubscriptionInfo newSubscription = ConvertToInfo(GetDbSubscription(userData, resourceId));
                return newSubscription;
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        /// <summary>
        /// compare the length of the property key and the total of all property values
        /// to what SQL can store in the database
        /// SQL will raise an exception if we try to add these to the database under the entity framework
        /// </summary>
        /// <param name="propertyToCheck">SubscriptionProperty object whose key and values length are checked</param>
        /// <returns>true if key and length are acceptable</returns>
        private bool checkPropertyKeyAndValuesLengths(SubscriptionProperty propertyToCheck)
        {
            // For example, a 101-character key fails here. Values "abc" plus a 998-character
            // string total 1001 and fail the second check, while a total of exactly 1000 passes.
            if (propertyToCheck.Key.Length > MaxPropertyKeyLength)
            {
                return false;
            }

            int total = 0;

            foreach (string s in propertyToCheck.Values)
            {
                total += s.Length;
            }

            if (total > MaxPropertyValuesLength)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creating a user saves and completes the current scope, then disposes it, so the user row
        /// is committed on its own. A new scope is opened whether or not creation succeeded.
        /// </summary>
        private void EnsureUserExists(UserData userData)
        {
            User user = GetDbUser(userData);
            if (user == null)
            {
                try
                {
                    CreateDbUser(userData);
                    SaveChanges();
                    this.transaction.Dispose();
                }
                catch (UpdateException e)
                {
                    // What should be done in a race condition (idempotency)
                    TraceHelper.Tracer.WriteInformation("Ignoring error on creating user '{0}' (assume it was created in a different transaction) : {1}", userData.UserId, e);
                }
                this.transaction = CreateTransaction();
            }
        }

        public OperationResult RemoveSubscription(UserData userData, string resourceId)
        {
            // Unlike GetSubscription, userData is not null-checked here before UserId is read.
            if (string.IsNullOrEmpty(userData.UserId))
            {
                throw new ArgumentOutOfRangeException("userName");
            }

            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentOutOfRangeException("resourceId");
            }

            try
            {
                Subscription subscription = GetDbSubscription(userData, resourceId);
                if (subscription == null)
                {
                    return OperationResult.Missing;
                }

                // The deletion is sent to the database right away but stays uncommitted until
                // SaveChanges completes the scope.
                this.data.DeleteObject(subscription);
                SavePendingDbChanges();

                return OperationResult.Success;
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData)
        {
            if (string.IsNullOrEmpty(userData.UserId))
            {
                throw new ArgumentOutOfRangeException("userData");
            }

            if (string.IsNullOrEmpty(resourceId))
            {
                throw new ArgumentOutOfRangeException("resourceId");
            }

            // Property limits are enforced only when new properties are supplied; a status-only
            // update skips them.
            if (updateData.Properties != null)
            {
                if (updateData.Properties.Properties.Count > PropertyLimit)
                {
                    TraceHelper.Tracer.WriteInformation("SubscriptionProperties - '{0}' - has more entries than the property limit", updateData.Properties.Properties.Count);
                    throw new ArgumentOutOfRangeException("SubscriptionProperties", updateData.Properties.Properties.Count, "has more entries than the property limit");
                }

                foreach (SubscriptionProperty property in updateData.Properties.Properties.ToList())
                {
                    if (!checkPropertyKeyAndValuesLengths(property))
                    {
                        TraceHelper.Tracer.WriteInformation("SubscriptionProperties - '{0}' - contains a property with a longer key or values than is allowed", property.Key);
                        throw new ArgumentOutOfRangeException("SubscriptionProperties", property.Key, "contains a property with a longer key or values than is allowed");
                    }
                }
            }

            try
            {
                // A missing subscription gives Missing rather than an exception.
                return UpdateSubscription(GetDbSubscription(userData, resourceId), updateData);
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            if (string.IsNullOrEmpty(subscriptionId))
            {
                throw new ArgumentOutOfRangeException("subscriptionId");
            }

            if (updateData == null)
            {
                throw new ArgumentNullException("updateData");
            }

            try
            {
                // Looks the subscription up by its SubscriptionRef instead of by user and
                // resource.
                return UpdateSubscription(GetDbSubscription(subscriptionId), updateData);
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        /// <summary>
        /// Shared by both public overloads. A null Status or Properties leaves that column
        /// unchanged. Changes are saved to the context but not committed.
        /// </summary>
        private OperationResult UpdateSubscription(Subscription subscription, SubscriptionUpdateData updateData)
        {
            if (subscription == null)
            {
                return OperationResult.Missing;
            }

            if (updateData.Status != null)
            {
                subscription.Status = AdoSubscriptionStatusConverter.ConvertStatusToInt(updateData.Status);
            }
            if (updateData.Properties != null)
            {
                subscription.Metadata = GetNewMetaData(subscription.Metadata, updateData.Properties, updateData.Merge);
            }

            SavePendingDbChanges();

            return OperationResult.Success;
        }

        /// <summary>
        /// Merge reads the stored properties, adds the update's entries through AddProperties and
        /// serializes the combined set. Otherwise the update's properties replace the stored ones
        /// outright. Both paths pass through the size check in SerializeMetaData.
        /// </summary>
        private static string GetNewMetaData(string originalMetaData, SubscriptionProperties updateProperties, bool merge)
        {
            string result;

            if (merge)
            {
                SubscriptionProperties properties = DeserializeMetaData(originalMetaData);
                properties.AddProperties(updateProperties.Properties);
                result = SerializeMetaData(properties);
            }
            else //overwrite
            {
                result = SerializeMetaData(updateProperties);
            }

            return result;
        }

        /// <summary>
        /// A null argument serializes as an empty SubscriptionProperties, so Metadata always holds
        /// valid XML that DeserializeMetaData can read back.
        /// </summary>
        public static string SerializeMetaData(SubscriptionProperties properties)
        {
            using (var stringWriter = new StringWriter())
            {
                string serializedMetaData;
                using (var xmlWriter = XmlWriter.Create(stringWriter, SubscriptionPropertiesXmlWriterSettings))
                {
                    SubscriptionProperties allProperties = properties ?? new SubscriptionProperties();
                    // A new filtered set is built only when at least one entry fails
                    // ShouldBeWrittenToDatabase; otherwise the original object is serialized as
                    // is.
                    if (!(IsNullOrEmpty(allProperties.Properties) || allProperties.Properties.All(ShouldBeWrittenToDatabase)))
                    {
                        //limit the metadata to properties that will be written to the db (has key and has values)
                        allProperties = new SubscriptionProperties(allProperties.Properties.Where(ShouldBeWrittenToDatabase));
                    }

                    SubscriptionPropertiesXmlSerializer.Serialize(xmlWriter, allProperties);
                }

                // Read after the inner using has disposed the XmlWriter, which flushes its
                // buffered output into the StringWriter.
                serializedMetaData = stringWriter.ToString();

                // Make sure the serialized properties don't exceed our maximum allowed size.  A custom resource could
                //  possibly send tons of data to us, so our response should be to reject the update.  We reject the
                //  current response by throwing a SubscriptionConflictReasonException.
                if (serializedMetaData.Length > MaximumAllowedPropertiesSize)
                {
                    // For example, a 4097-character result is logged and rejected, while 4096
                    // characters are accepted.
                    Tracer.WriteVerbose("Serialized metadata {0} characters exceeds limit of {1}", serializedMetaData.Length, MaximumAllowedPropertiesSize);
                    DazzleResources.Subscription.SubscriptionLogger.LogDataConflictPropertiesTooLarge(serializedMetaData.Length, MaximumAllowedPropertiesSize);
                    throw new SubscriptionConflictReasonException(ConflictReasons.PropertiesSizeLimitExceeded);
                }

                return serializedMetaData;
            }
        }

        /// <summary>
        /// Keeps a property only if it is non-null, has a non-empty key and has at least one value;
        /// values that are empty strings still count.
        /// </summary>
        private static bool ShouldBeWrittenToDatabase(SubscriptionProperty property)
        {
            return (property != null && !string.IsNullOrEmpty(property.Key) && !(IsNullOrEmpty(property.Values)));
        }

        private static bool IsNullOrEmpty<T>(IEnumerable<T> values)
        {
            return ((values == null) || (!values.Any()));
        }

        /// <summary>
        /// Null or empty metadata gives an empty SubscriptionProperties instead of null, so callers
        /// can add to the result directly.
        /// </summary>
        public static SubscriptionProperties DeserializeMetaData(string metadata)
        {
            if (string.IsNullOrEmpty(metadata))
            {
                return new SubscriptionProperties();
            }

            using (var stringReader = new StringReader(metadata))
            {
                return SubscriptionPropertiesXmlSerializer.Deserialize(stringReader) as SubscriptionProperties;
            }
        }

        #region Database Utility Methods

        /// <summary>
        /// RequiresNew starts an independent transaction even when an ambient one already exists,
        /// and ReadCommitted sets its isolation level.
        /// </summary>
        private static TransactionScope CreateTransaction()
        {
            return new TransactionScope(TransactionScopeOption.RequiresNew,
                                        new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted });
        }

        /// <summary>
        /// Only optimistic concurrency failures are translated into
        /// SubscriptionsDataConflictException; any other exception propagates unchanged.
        /// </summary>
        private void SavePendingDbChanges()
        {
            try
            {
                this.data.SaveChanges();
            }
            catch (OptimisticConcurrencyException e)
            {
                Tracer.TraceInformation("data update failed due to optimistic locking {0}", e);
                throw new SubscriptionsDataConflictException("data out of sync, please try again", e);
            }
        }

        private User GetDbUser(UserData userData)
        {
            // Exact string equality on Username; null is returned when no user matches.
            return data.User.FirstOrDefault(u => u.Username.Equals(userData.UserId));
        }

        private void CreateDbUser(UserData userData)
        {
            var user = new User { Username = userData.UserId };
            this.data.AddToUser(user);

            // Saved immediately, so EnsureUserExists can catch an insert failure at this point.
            SavePendingDbChanges();
        }

        private Subscription GetDbSubscription(string subscriptionRef)
        {
            return this.data.Subscription.FirstOrDefault(s => s.SubscriptionRef.Equals(subscriptionRef));
        }

        private Subscription GetDbSubscription(UserData userData, string resourceId)
        {
            // Both conditions must hold, so the same resource id under another user is not
            // matched.
            return this.data.Subscription.FirstOrDefault(s =>
                s.ResourceId.Equals(resourceId)
                && s.User.Username.Equals(userData.UserId)
            );
        }

        private void CreateDbSubscription(UserData userData, string resourceId, string subscriptionRef, string status, string metadata)
        {
            // The user is looked up again so the new subscription is attached to the tracked User
            // entity instead of a detached copy.
            User user = GetDbUser(userData);
            if (user == null)
            {
                throw new SubscriptionsDataConflictException("Missing user for name: " + userData.UserId);
            }

            var subscription = new Subscription
            {
                ResourceId = resourceId,
                SubscriptionRef = subscriptionRef,
                User = user,
                Status = AdoSubscriptionStatusConverter.ConvertStatusToInt(status),
                Metadata = metadata
            };
            this.data.AddToSubscription(subscription);

            SavePendingDbChanges();
        }

        // Create a new SubscriptionsEntities instance with the correct connection information
        private SubscriptionEntities CreateData()
        {
            try
            {
                // The unmasked string goes to the context, while only the masked one is written to
                // the trace.
                string connectionRef = string.Format(EntityConnectionStringFormat, this.connectionString, this.providerName);
                Tracer.WriteVerbose("Entity connection string: '{0}'", string.Format(EntityConnectionStringFormat, GetConnectionStringForLog(), this.providerName));
                return new SubscriptionEntities(connectionRef);
            }
            catch (EntityException e)
            {
                throw CreateDataSourceException(e);
            }
        }

        // Connection string with any password hidden, for tracing and logging
        private string GetConnectionStringForLog()
        {
            try
            {
                // The builder parses key/value pairs, so a password can be masked wherever it
                // appears in the string.
                var builder = new DbConnectionStringBuilder { ConnectionString = this.connectionString };
                foreach (string key in new[] { "Password", "Pwd" })
                {
                    if (builder.ContainsKey(key))
                    {
                        // Only the value is replaced; the key stays visible in the log.
                        builder[key] = "*****";
                    }
                }
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                // A string that cannot be parsed is not echoed, and the logging path itself does
                // not fail.
                return "<unparsable connection string>";
            }
        }

        #endregion

        #region Error Handling

        /// <summary>
        /// Used only by the constructor. It logs through both the tracer and SubscriptionLogger and
        /// returns the exception for the caller to throw.
        /// </summary>
        private SubscriptionsDataSourceException CreateDataSourceUnavailableException(Exception exception)
        {
            string loggedConnectionString = GetConnectionStringForLog();
           Tracer.WriteError("Data source unavailable with connectionString='{0}'\r\n and providerName='{1}'\r\nError:{2}", loggedConnectionString, this.providerName, exception);
            DazzleResources.Subscription.SubscriptionLogger.LogDataSourceUnavailable(loggedConnectionString, this.providerName, exception);
            return new SubscriptionsDataSourceUnavailableException("Error accessing data source", exception);
        }

        /// <summary>
        /// Same logging as the unavailable case, but it returns the general data source exception
        /// for failures after construction.
        /// </summary>
        private SubscriptionsDataSourceException CreateDataSourceException(Exception exception)
        {
            string loggedConnectionString = GetConnectionStringForLog();
            Tracer.WriteError("Error accessing data source with connectionString='{0}'\r\n and providerName='{1}'\r\nError:{2}", loggedConnectionString, this.providerName, exception);
            DazzleResources.Subscription.SubscriptionLogger.LogDataSourceError(loggedConnectionString, this.providerName, exception);
            return new SubscriptionsDataSourceException("Error accessing data source", exception);
        }

        #endregion
        

        #region Conversions

        private static List<SubscriptionInfo> ConvertToInfos(IEnumerable<Subscription> subscriptions)
        {
            if (subscriptions == null)
            {
                return new List<SubscriptionInfo>();
            }
            // Nulls from ConvertToInfo are filtered out, so the list holds only real
            // subscriptions.
            return subscriptions.Select(ConvertToInfo).Where(s => s != null).ToList();
        }

        /// <summary>
        /// Maps SubscriptionRef to SubscriptionId and deserializes Metadata back into properties.
        /// </summary>
        private static SubscriptionInfo ConvertToInfo(Subscription subscription)
        {
            if (subscription == null)
            {
                return null;
            }
            return new SubscriptionInfo
            {
                ResourceId = subscription.ResourceId,
                SubscriptionId = subscription.SubscriptionRef,
                Status = AdoSubscriptionStatusConverter.ConvertStatusFromInt(subscription.Status),
                Properties = DeserializeMetaData(subscription.Metadata)
            };
        }

        /// <summary>
        /// Null input yields null; export relies on this when the SchemaDetail table is empty.
        /// </summary>
        private static SchemaDetailsInfo ConvertToSchemaDetailsInfo(SchemaDetail schemaDetails)
        {
            if (schemaDetails == null)
            {
                return null;
            }
            return new SchemaDetailsInfo
            {
                VersionMajor = schemaDetails.MajorVersion,
                VersionMinor = schemaDetails.MinorVersion,
                Details = schemaDetails.Details
            };
        }

        #endregion
    }
}
