/*
 * The result of a subscription operation, written as a subscriptionResult root whose
 * subscriptionid, resourceid, status and data elements match SubscriptionDto in name and order.
 * Clone returns a new instance with the same scalar values and the property list passed through
 * CopyUtilities.CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    [XmlRoot(ElementName = RootElement, Namespace = Constants.DazzleSubscriptionsNamespace)]
    public class SubscriptionResultDto : ICloneable
    {
        internal const string RootElement = "subscriptionResult";

        const string SubscriptionIdElement = "subscriptionid";

        const string ResourceIdElement = "resourceid";

        const string StatusElement = "status";

        [XmlElement(SubscriptionIdElement, Order = 1)]
        public string SubscriptionId { get; set; }

        [XmlElement(ResourceIdElement, Order = 2)]
        public string ResourceId { get; set; }

        /// <summary>
        /// A non-nullable enum that is always present in the output; by default it is Unsubscribed,
        /// written as notSubscribed.
        /// </summary>
        [XmlElement(StatusElement, Order = 3)]
        public SubscriptionStatusDto Status { get; set; }

        /// <summary>
        /// A data wrapper containing property items, the same layout that SubscriptionPropertiesDto
        /// builds with repeated elements.
        /// </summary>
        [XmlArray("data", Order = 4)]
        [XmlArrayItem("property")]
        public List<SubscriptionPropertyDto> Properties { get; set; }

        [XmlIgnore]
        public bool ShouldSerializeProperties
        {
            get { return Properties != null; }
        }
        
        public object Clone()
        {
            return new SubscriptionResultDto
            {
                SubscriptionId = SubscriptionId,
                ResourceId = ResourceId,
                Status = Status,
                Properties = CopyUtilities.CloneList(Properties)
            };
        }
    }
}
