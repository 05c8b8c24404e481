using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{

    /// <summary>
    /// Serializable representation of a subscription status
    /// </summary>
    [Serializable]
    public enum SubscriptionStatusDto
    {
        /// <summary>The resource has not been subscribed</summary>
        [XmlEnum(Name = "notSubscribed")]
        Unsubscribed,

        /// <summary>The resource has been subscribed</summary>
        [XmlEnum(Name = "subscribed")]
        Subscribed,

        /// <summary>The subscription required approval and is currently pending</summary>
        [XmlEnum(Name = "pending")]
        Pending,

        /// <summary>The subscription required approval and was approved</summary>
        [XmlEnum(Name = "approved")]
        Approved,

        /// <summary>The subscription required approval and was denied</summary>
        [XmlEnum(Name = "denied")]
        Denied,

        /// <summary>
        /// Status names are written to the wire as given by XmlEnum, so changing them breaks
        /// existing clients. The member order decides the numeric values.
        /// </summary>
        [XmlEnum(Name = "pendingUnsubscribe")]
        PendingUnsubscribe,

        /// <summary>
        /// Unsubscribed stays first because it is the value 0, which is also the default for a
        /// missing status.
        /// </summary>
        [XmlEnum(Name = "subscribedPendingUnsubscribe")]
        SubscribedPendingUnsubscribe,

        /// <summary>The resource is recommended to the user</summary>
        [XmlEnum(Name = "recommended")]
        Recommended,

        /// <summary>The resource is mandatory for the user</summary>
        [XmlEnum(Name = "mandatory")]
        Mandatory,

        /// <summary>The resource has been subscribed and marked as a favorite</summary>
        [XmlEnum(Name = "favoriteAndSubscribed")]
        FavoriteAndSubscribed
    }
}
