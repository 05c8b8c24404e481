namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    using System;

    /// <summary>
    /// A stored setting entry.
    /// </summary>
    [Serializable]
    public struct SettingEntry
    {
        /// <summary>
        /// Serializer used to store the payload data
        /// </summary>
        public string PayloadSerializer { get; set; }

        /// <summary>
        /// Gets or sets the payload data.
        /// </summary>
        /// <value>
        /// The payload data.
        /// </value>
        public string PayloadData { get; set; }

        /// <summary>
        /// Sequence number that is incremented whenever the item is updated.
        /// </summary>
        public uint Sequence;
    }
}
