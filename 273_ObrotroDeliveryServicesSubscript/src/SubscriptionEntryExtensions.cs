using System;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsStore.Helpers;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication;

namespace Obrotro.DeliveryServices.SubscriptionsStore
{
    public static class SubscriptionEntryExtensions
    {
        /// <summary>
        /// Keys are user name, separator, resource id. A user name that itself contains this
        /// separator is split at its first occurrence when read back.
        /// </summary>
        private const string SubscriptionKeySeparator = "::::";

        /// <summary>
        /// Updates the status and its properties from an existing db subscription entry you specify in dbSubscription.
        /// The properties will be written as a XML string to the property data member of the db subscription.
        /// </summary>
        /// <param name="entry">subscription entry to update</param>
        /// <param name="updateData">subscription to update</param>
        /// <returns>SubscriptionEntry with udpated data</returns>
        public static SubscriptionEntry Update(this SubscriptionEntry entry, SubscriptionUpdateData updateData)
        {
            // SubscriptionEntry is a struct passed by value, so these changes reach the caller
            // only through the returned copy. A null Status keeps the stored status.
            entry.Properties = GetUpdatedProperties(entry.Properties, updateData.Properties, updateData.Merge);
            if (updateData.Status != null)
            {
                entry.Status = updateData.Status;
            }

            // increment the sequence number, which uniquely identifies the change.
            entry.Sequence++;
            // This is UTC and is set on every update, even when no property or status changed.
            entry.UpdatedDate = DateTime.UtcNow;
            return entry;
        }

        /// <summary>
        /// Converts the DB subscription to a SubscriptionInfo object
        /// </summary>
        public static SubscriptionInfo FromDbSubscription(this SubscriptionEntry dbSubscription)
        {
            var subscription = new SubscriptionInfo
            {
                ResourceId = dbSubscription.ResourceId,
                SubscriptionId = dbSubscription.SubscriptionId,
                Status = dbSubscription.Status,
                Properties = FromDbProperties(dbSubscription.Properties),
            };

            return subscription;
        }
 
        /// <summary>
        /// For example, GetKey("user1", "res1") gives "user1::::res1".
        /// </summary>
        public static string GetKey(this string userName, string resourceId)
        {
            return String.Format("{0}{1}{2}", userName, SubscriptionKeySeparator, resourceId);
        }

        public static string GetUserNameFromKey(this string key)
        {
            if (String.IsNullOrEmpty(key))
            {
                return null;
            }
            // The separator has no letters, so the case-insensitive search matches the same text
            // an ordinal search would. A key starting with the separator yields an empty user
            // name.
            int index = key.IndexOf(SubscriptionKeySeparator, StringComparison.OrdinalIgnoreCase);
            if (index == -1)
            {
                // Null, empty, or separator-less keys give null rather than throwing.
                return null;
            }
            return key.Substring(0, index);
        }

        /// <summary>
        /// The trailing separator matters. The prefix "user1::::" does not match keys of "user10",
        /// while a bare "user1" prefix would.
        /// </summary>
        public static string GetKeyPrefix(this string userName)
        {
            return String.Format("{0}{1}", userName, SubscriptionKeySeparator);
        }

        public static SubscriptionEntry CreateDbSubscription(this string resourceId, string subscriptionId, string status, SubscriptionProperties properties)
        {
            // New entries have no DeletedDate, so they start as not deleted.
            var subscription = new SubscriptionEntry
            {
                Sequence = 0,
                ResourceId = resourceId,
                SubscriptionId = subscriptionId,
                Status = status,
                Properties = ToDbProperties(properties),
                UpdatedDate = DateTime.UtcNow
            };
            return subscription;
        }

        private static string GetUpdatedProperties(string dbProperties, SubscriptionProperties updateProperties, bool merge)
        {
            // Null update properties keep the stored XML unchanged in both merge and replace
            // modes.
            if (updateProperties == null)
            {
                return dbProperties;
            }

            SubscriptionProperties subscriptionProperties;
            if (merge)
            {
                // If merging properties, get the existing properties and then merge
                subscriptionProperties = FromDbProperties(dbProperties);

                // Remove the remote host property, to not overwrite the old value.
                if (subscriptionProperties.HasProperty(ReplicatedSubscriptionManager.SynchronisedFromHostPropertyKey))
                {
                    SubscriptionsStoreTracer.Tracer.WriteVerbose("[SubscriptionEntryExtentions.cs: GetUpdatedProperties] Remove remote host property ({0})...", ReplicatedSubscriptionManager.SynchronisedFromHostPropertyKey);
                    subscriptionProperties.RemoveProperty(ReplicatedSubscriptionManager.SynchronisedFromHostPropertyKey);
                }
                subscriptionProperties.AddProperties(updateProperties.Properties);

            }
            else
            {
                // In replace mode the stored properties are discarded entirely, including any
                // synchronised-from-host value.
                subscriptionProperties = updateProperties;
            }

            return ToDbProperties(subscriptionProperties);
        }

        /// <summary>
        /// Translates a subscription's saved properties from an XML string.
        /// </summary>
        /// <param name="propertiesString">
        /// A XML string of properties.
        /// </param>
        /// <returns>
        /// A subscription properties object. Returns null if the string is null or empty, or if the string is not parsable.
        /// </returns>
        public static SubscriptionProperties FromDbProperties(this string propertiesString)
        {
            return XmlParser<SubscriptionProperties>.Parse(propertiesString);
        }

        /// <summary>
        /// Writes out a subscription's properties as a string.
        /// Assumes each entry is saved by reference
        /// </summary>
        /// <returns>
        /// Returns null if the properties list is empty or if there is an error serializing the properties.
        /// </returns>
        public static string ToDbProperties(this SubscriptionProperties properties)
        {
            return XmlFormatter<SubscriptionProperties>.Format(properties);
        }
    }
}
