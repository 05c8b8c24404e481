/*
 * One subscription written as a subscription root in the subscriptions namespace, with
 * subscriptionid, resourceid, status and a data wrapper of property elements in that order.
 * SubscriptionsDto collects these, and Clone copies every member, passing the property list
 * through CopyUtilities.CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    [XmlRoot(ElementName = RootElement, Namespace = Constants.DazzleSubscriptionsNamespace)]
    public class SubscriptionDto : ICloneable
    {
        internal const string RootElement = "subscription";

        const string SubscriptionIdElement = "subscriptionid";

        const string ResourceIdElement = "resourceid";

        const string StatusElement = "status";

        /// <summary>
        /// XmlSerializer requires every element member to set Order once any one does, so a new
        /// element here needs an Order value too.
        /// </summary>
        [XmlElement(SubscriptionIdElement, Order = 1)]
        public string SubscriptionId { get; set; }

        [XmlElement(ResourceIdElement, Order = 2)]
        public string ResourceId { get; set; }

        /// <summary>
        /// Status is a non-nullable enum, so it always has a value; a new instance holds
        /// Unsubscribed, which is written as notSubscribed.
        /// </summary>
        [XmlElement(StatusElement, Order = 3)]
        public SubscriptionStatusDto Status { get; set; }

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
            return new SubscriptionDto
            {
                SubscriptionId = SubscriptionId,
                ResourceId = ResourceId,
                Status = Status,
                Properties = CopyUtilities.CloneList(Properties)
            };
        }
    }
}
