using System;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication
{
    /// <summary>
    /// A setting's key and sequence, which peers compare to find the settings they lack or hold older.
    /// </summary>
    [Serializable]
    public struct SettingEntryInfo : IComparable<SettingEntryInfo>
    {
        public string Key;
        public uint Sequence;

        public int CompareTo(SettingEntryInfo other)
        {
            return string.CompareOrdinal(Key, other.Key);
        }
    }
}
