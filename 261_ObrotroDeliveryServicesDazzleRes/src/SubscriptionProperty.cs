/*
 * One named property with a list of string values; its setters validate both, and XML maps the key
 * as an attribute and each value as a repeated element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    [Serializable]
    public class SubscriptionProperty : ICloneable
    {
        private const string KeyAttribute = "key";

        private const string ValueElement = "value";

        private string key;

        private List<string> values;

        [XmlAttribute(KeyAttribute)]
        public string Key
        {
            get { return this.key; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // A null or empty key throws ArgumentNullException, with ValueElement passed
                    // as the parameter name.
                    throw new ArgumentNullException(ValueElement);
                }
                this.key = value;
            }
        }

        [XmlElement(ValueElement)]
        public List<string> Values
        {
            get { return this.values; }
            set
            {
                // Rejects a null list or any null element; empty lists and empty strings are
                // allowed.
                if (value == null || value.Any(v => v == null))
                {
                    throw new ArgumentOutOfRangeException(ValueElement);
                }

                this.values = value;
            }
        }

        /// <summary>
        /// Copies the value list so the clone's values can change on their own; a property with an
        /// unset Key or Values makes the setters here throw.
        /// </summary>
        public object Clone()
        {
            return new SubscriptionProperty
            {
                Key = this.Key,
                Values = this.Values == null ? null : new List<string>(this.Values)
            };
        }
    }
}
