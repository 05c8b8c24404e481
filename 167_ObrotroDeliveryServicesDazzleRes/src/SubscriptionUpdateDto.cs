/*
 * A client's subscription update request, with updateType and updateDataMode attributes, a data
 * list of properties, and client name and address elements. It satisfies IClientParameters and
 * gives null for DeviceId. IsValid checks the property keys before the update is applied.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [XmlRoot("subscriptionupdate", Namespace = Constants.DazzleSubscriptionsNamespace)]
    public class SubscriptionUpdateDto : IClientParameters
    {
        const string RootElement = "subscriptionupdate";

        [XmlAttribute("updateType")]
        public SubscriptionUpdateTypeDto UpdateType { get; set; }

        [XmlAttribute("updateDataMode")]
        public DataUpdateModeDto UpdateDataMode { get; set; }

        [XmlArray("data", Order = 1)]
        [XmlArrayItem("property")]
        public List<SubscriptionPropertyDto> Properties { get; set; }

        [XmlIgnore]
        public bool ShouldSerializeProperties
        {
            get { return Properties != null; }
        }

        [XmlElement(ElementName = "clientName", Order = 2)]
        public string ClientName { get; set; }

        /// <summary>
        /// Follows the XmlSerializer Specified pattern: while ClientName is null, the clientName
        /// element is left out.
        /// </summary>
        [XmlIgnore]
        public bool ClientNameSpecified
        {
            get { return ClientName != null; }
        }

        [XmlElement(ElementName = "clientAddress", Order = 3)]
        public string ClientAddress { get; set; }

        [XmlIgnore]
        public bool ClientAddressSpecified
        {
            get { return ClientAddress != null; }
        }

        [XmlIgnore]
        public string DeviceId
        {
            // Always null; XmlIgnore keeps it out of reading and writing.
            get { return null; }
        }

        public bool IsValid()
        {
            return HasValidProperties();
        }

        private static bool HasDuplicates<T>(IEnumerable<T> values)
        {
            // Groups equal values and reports whether any group has more than one member; an empty
            // sequence gives false.
            return values.GroupBy(entry => entry).Any(group => group.Count() > 1);
        }

        /// <summary>
        /// A null list is valid, and any null or empty key fails. Keys are then compared after
        /// ToUpperInvariant, so "Color" and "COLOR" count as duplicates and fail.
        /// SubscriptionPropertiesDto.IsValid compares keys case-sensitively, so it is more lenient.
        /// A null entry throws NullReferenceException.
        /// </summary>
        private bool HasValidProperties()
        {
            if (Properties == null)
                return true;

            if (Properties.Any(prop => string.IsNullOrEmpty(prop.PropertyKey)))
                return false;

            return !HasDuplicates(Properties.Select((property) => property.PropertyKey.ToUpperInvariant()));
        }
    }
}
