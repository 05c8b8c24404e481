/*
 * Pairs a subscription key with its sequence number, sortable by key.
 */
using System;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication
{
    [Serializable]
    public struct SubscriptionEntryInfo : IComparable<SubscriptionEntryInfo>
    {
        public string Key;
        public uint Sequence;

        /// <summary>
        /// Compares keys ordinally and ignores Sequence, so entries with equal keys compare as
        /// equal.
        /// </summary>
        public int CompareTo(SubscriptionEntryInfo other)
        {
            return string.CompareOrdinal(Key, other.Key);
        }
    }
}
