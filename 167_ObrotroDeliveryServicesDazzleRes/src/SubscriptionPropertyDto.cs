/*
 * One keyed property with a list of string values, written as a property element with a key
 * attribute and repeated value elements. The PropertyKey and Values setters reject a null key, a
 * null list and a list that contains null. Every constructor assigns through those setters. Clone
 * uses the copy constructor, which passes the values through CopyUtilities.CloneList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    [Serializable]
    [XmlRoot("property", Namespace = Constants.DazzleSubscriptionsNamespace)]
    public class SubscriptionPropertyDto : ICloneable
    {
        public const string ArrayElement = "data";
        public const string PropertyElement = "property";

        private const string PropertyAttributeName = "key";
        private const string ValueElementName = "value";

        [XmlIgnore] 
        string propertyKey;
        [XmlIgnore] 
        List<String> values;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor. This one starts with an empty key and
        /// an empty list, so neither getter returns null.
        /// </summary>
        public SubscriptionPropertyDto()
        {
            PropertyKey = String.Empty;
            Values = new List<String>();
        }

        /// <summary>
        /// The key string is shared with the source because strings are immutable, while the values
        /// list goes through CloneList.
        /// </summary>
        public SubscriptionPropertyDto(SubscriptionPropertyDto toCopy)
        {
            if (toCopy == null)
            {
                throw new ArgumentNullException("toCopy");
            }
            PropertyKey = toCopy.PropertyKey;
            Values = CopyUtilities.CloneList(toCopy.Values);
        }

        /// <summary>
        /// A null name throws before anything is assigned, so a failed construction never leaves a
        /// half-set key.
        /// </summary>
        public SubscriptionPropertyDto(String name, IEnumerable<String> values)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            PropertyKey = name;
            Values = CopyUtilities.CloneList(values);
        }

        /// <summary>
        /// The cast to IEnumerable&lt;String&gt; selects the other constructor; without it, the
        /// call would resolve back to this same params constructor. Example: new
        /// SubscriptionPropertyDto("k", "a", "b") forwards the array { "a", "b" }.
        /// </summary>
        public SubscriptionPropertyDto(String name, params String[] values)
            : this(name, (IEnumerable<String>)values)
        {
        }

        [XmlAttribute(AttributeName = PropertyAttributeName, Namespace = Constants.DazzleSubscriptionsNamespace)]
        public String PropertyKey
        {
            get { return propertyKey; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(ValueElementName);
                }
                propertyKey = value;
            }
        }

        [XmlElement(ValueElementName)]
        public List<String> Values
        {
            get { return values; }
            set
            {
                // An empty list is accepted. The Contains scan walks every element, so each
                // assignment takes time proportional to the list length.
                if (value == null || value.Contains((String)null))
                {
                    throw new ArgumentNullException(ValueElementName);
                }
                values = value;
            }
        }

        public object Clone()
        {
            return new SubscriptionPropertyDto(this);
        }
    }
}
