/*
 * Kinds of subscription update, written with lower-case XML names; UpdateSubscription has the same
 * value as Update.
 */
using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    public enum SubscriptionUpdateTypeDto
    {
        [XmlEnum(Name = "subscribe")]
        Subscribe,

        [XmlEnum(Name = "unsubscribe")]
        Unsubscribe,

        [XmlEnum(Name = "update")]
        Update,

        /// <summary>Another name of Update; it is not written.</summary>
        [XmlIgnore]
        UpdateSubscription = Update
    }
}
