using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    /// <summary>
    /// Numbering starts at 1, so a value of 0 is not any defined member. This lets an unset status
    /// be told apart from a set one.
    /// </summary>
    [Serializable]
    public enum SubscriptionsStatusDto
    {
        [XmlEnum(Name = "disabled")]
        Disabled = 1,

        [XmlEnum(Name = "enabled")]
        Enabled = 2,

        [XmlEnum(Name = "unavailable")]
        Unavailable = 3,

        /// <summary>Another name of Enabled: the subscriptions are populated.</summary>
        [XmlIgnore]
        Populated = Enabled,

        /// <summary>A full enumeration that carried no subscriptions status.</summary>
        [XmlEnum(Name = "full")]
        Full = 4
    }
}
