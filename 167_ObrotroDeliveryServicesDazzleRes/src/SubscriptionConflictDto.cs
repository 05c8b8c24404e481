/*
 * A conflict payload written as a subscriptionConflict root in the subscriptions namespace, with a
 * reason attribute and a data wrapper of property elements; Clone passes the property list through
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
    public class SubscriptionConflictDto : ICloneable
    {
        internal const string RootElement = "subscriptionConflict";

        internal const string ReasonAttribute = "reason";

        [XmlAttribute(ReasonAttribute)]
        public string Reason { get; set; }
        
        /// <summary>
        /// Reports whether Reason is set; XmlIgnore keeps this flag itself out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool ShouldSerializeReason
        {
            get { return Reason != null; }
        }

        [XmlArray("data", Order = 1)]
        [XmlArrayItem("property")]
        public List<SubscriptionPropertyDto> Properties { get; set; }

        [XmlIgnore]
        public bool ShouldSerializeProperties
        {
            get { return Properties != null; }
        }
        
        /// <summary>
        /// Reason is a string and is immutable, so sharing it between the original and the copy is
        /// harmless.
        /// </summary>
        public object Clone()
        {
            return new SubscriptionConflictDto
            {
                Reason = Reason,
                Properties = CopyUtilities.CloneList(Properties)
            };
        }
    }
}
