/*
 * Defines the JSON document stored for each user in the subscriptions collection: the ids the
 * manager filters on, last read and write dates as yyyy-MM-dd strings, and the embedded list of
 * subscription entries.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionDocDb
{
    public class UserEntry
    {
        public UserEntry()
        {
        }

        public UserEntry(string deploymentId, string customerId, string userId, string lastRead, string lastWrite, string friendlyUserId, List<SubscriptionInfo> subscriptions = null)
        {
            DeploymentId = deploymentId;
            CustomerId = customerId;
            UserId = userId;
            LastRead = lastRead;
            LastWrite = lastWrite;
            FriendlyUserId = friendlyUserId;
            // A null result from the conversion is replaced by an empty list, so entries built
            // with this constructor always have a non-null Subscriptions.
            Subscriptions = SubEntry.ToDataObject(subscriptions) ?? new List<SubEntry>();
        }

        [JsonProperty("deploymentId")]
        public string DeploymentId { get; set; }

        [JsonProperty("customerId")]
        public string CustomerId { get; set; }

        /// <summary>
        /// userId, customerId and deploymentId are the three fields the manager's query filters on.
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("lastRead")]
        public string LastRead { get; set; }

        [JsonProperty("lastWrite")]
        public string LastWrite { get; set; }

        [JsonProperty("subscriptions")]
        public List<SubEntry> Subscriptions { get; set;  }

        /// <summary>
        /// Serialised as "id", the Cosmos DB document id that the manager uses to build the
        /// document URI for replaces.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("friendlyId")]
        public string FriendlyUserId { get; set; }

        /// <summary>
        /// Compares subscriptions pairwise in list order, so the same entries in a different order
        /// are unequal; Id is not compared, and this overload does not override object.Equals.
        /// </summary>
        public bool Equals(UserEntry comparer)
        {
            if (Subscriptions.Count != comparer.Subscriptions.Count)
            {
                return false;
            }
            for (int i = 0; i < Subscriptions.Count; i++)
            {
                if (!Subscriptions[i].Equals(comparer.Subscriptions[i]))
                {
                    return false;
                }
            }

            return CustomerId == comparer.CustomerId
                && DeploymentId == comparer.DeploymentId
                && LastRead == comparer.LastRead
                && LastWrite == comparer.LastWrite
                && UserId == comparer.UserId
                && FriendlyUserId == comparer.FriendlyUserId;
        }
    }
}
