/*
 * A data root that holds repeated property elements directly. This is the same layout that the
 * other DTOs build with XmlArray data and XmlArrayItem property. IsValid checks the list before it
 * is used.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    [XmlRoot("data", Namespace = Constants.DazzleSubscriptionsNamespace)]
    public class SubscriptionPropertiesDto
    {
        [XmlElement(SubscriptionPropertyDto.PropertyElement)]
        public List<SubscriptionPropertyDto> Properties { get; set; }

        [XmlIgnore]
        public bool ShouldSerializeProperties
        {
            get { return Properties != null; }
        }

        /// <summary>
        /// A null list counts as valid. Otherwise the check fails on the first entry that has a
        /// null key, a null values list or a null value, or whose key exactly repeats an earlier
        /// key; "a" and "A" both pass. A null entry throws NullReferenceException.
        /// </summary>
        public bool IsValid()
        {
            if (Properties != null)
            {
                // Only the keys matter here; the stored bool is only a placeholder.
                var propertyNameFilter = new Dictionary<string, bool>(StringComparer.Ordinal);
                foreach (var property in Properties)
                {
                    if (property.PropertyKey == null || property.Values == null || property.Values.Contains(null))
                    {
                        return false;
                    }
                    if (propertyNameFilter.ContainsKey(property.PropertyKey))
                    {
                        return false;
                    }
                    propertyNameFilter.Add(property.PropertyKey, false);
                }
            }
            return true;
        }
    }
}
