/*
 * An update request that targets a subscription by its id: a subscriptionupdatebyid root carrying
 * the id, the new status and a data wrapper of properties.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [XmlRoot("subscriptionupdatebyid", Namespace = Constants.DazzleSubscriptionsNamespace)]
    public class SubscriptionUpdateByIdDto
    {
        const string RootElement = "subscriptionupdatebyid";

        const string SubscriptionIdElement = "subscriptionid";

        const string SecurityDataElement = "securitydata";

        const string StatusElement = "status";
        
        [XmlElement(SubscriptionIdElement, Order = 1)]
        public string SubscriptionId { get; set; }

        /// <summary>
        /// Order values only set relative position, so the gap between 1 and 3 still places status
        /// right after subscriptionid.
        /// </summary>
        [XmlElement(StatusElement, Order = 3)]
        public SubscriptionStatusDto Status { get; set; }

        [XmlArray("data", Order = 4)]
        [XmlArrayItem("property")]
        public List<SubscriptionPropertyDto> Data { get; set; }

        [XmlIgnore]
        public bool ShouldSerializeData
        {
            get { return Data != null; }
        }
    }
}
