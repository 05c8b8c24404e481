using System;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsStore
{

    /// <summary>
    /// A structure representing a row entry in the database table.
    /// Note: Serializable as this is used in the replication system as well
    /// </summary>
    [Serializable]
    public struct SubscriptionEntry
    {
        public string SubscriptionId;
        /// <summary>
        /// Sequence starts at 0 when an entry is created and goes up by one on each Update. As a
        /// uint in unchecked code, it wraps to 0 after 4294967295.
        /// </summary>
        public uint Sequence;
        public string ResourceId;
        public string Status;
        public string Properties;
        public DateTime? DeletedDate;
        public DateTime? UpdatedDate;

        /// <summary>
        /// An entry counts as deleted exactly when DeletedDate has a value, whatever its Status
        /// says.
        /// </summary>
        public bool IsDeleted()
        {
            return DeletedDate.HasValue;
        }
    }
}
