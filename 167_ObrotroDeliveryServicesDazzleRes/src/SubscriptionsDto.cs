/*
 * A subscriptions root that holds subscription elements directly, with no wrapper element. Clone
 * builds a new instance with the list passed through CopyUtilities.CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    [XmlRoot(ElementName = RootElement, Namespace = Constants.DazzleSubscriptionsNamespace)]
    public class SubscriptionsDto : ICloneable
    {
        const string RootElement = "subscriptions";

        /// <summary>
        /// Using XmlElement on a list writes each item as a sibling subscription element under the
        /// root.
        /// </summary>
        [XmlElement("subscription")]
        public List<SubscriptionDto> Subscriptions { get; set; }
        
        public object Clone()
        {
            return new SubscriptionsDto
            {
                Subscriptions = CopyUtilities.CloneList(Subscriptions)
            };
        }
    }
}
