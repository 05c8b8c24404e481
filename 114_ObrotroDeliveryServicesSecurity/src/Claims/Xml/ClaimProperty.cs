using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
    /// <summary>
    /// This class represents a property of a claim.
    /// </summary>
    [Serializable()]
    public class ClaimProperty
    {
        /// <summary>
        /// The name attribute name.
        /// </summary>
        public const string NameAttributeName = "name";

        /// <summary>
        /// The value attribute name.
        /// </summary>
        public const string ValueAttributeName = "value";

        /// <summary>
        /// The local property name.
        /// </summary>
        private string propertyName = string.Empty;

        /// <summary>
        /// The local property value.
        /// </summary>
        private string propertyValue = string.Empty;

        /// <summary>
        /// Creates a new instance of the <see cref="ClaimProperty" /> class.
        /// </summary>
        public ClaimProperty() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimProperty" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public ClaimProperty(string name, string value)
        {
            // The name must be non-empty. A null value is stored as an empty string, so Value is
            // never null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(NameAttributeName);
            }
            this.propertyName = name;
            this.propertyValue = value ?? string.Empty;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        /// <exception cref="ArgumentNullException">
        /// name - name
        /// or
        /// value
        /// </exception>
        [XmlAttribute(AttributeName = NameAttributeName, DataType = "string")]
        public string Name
        {
            get { return this.propertyName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(NameAttributeName, NameAttributeName);
                }
                this.propertyName = value;
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        /// <exception cref="ArgumentNullException">
        /// value - value
        /// or
        /// value
        /// </exception>
        [XmlAttribute(AttributeName = ValueAttributeName, DataType = "string")]
        public string Value
        {
            get { return this.propertyValue; }
            set
            {
                // Unlike Name, an empty value is allowed and only null is rejected, so ""
                // round-trips through XML.
                if (value == null)
                {
                    throw new ArgumentNullException(ValueAttributeName, ValueAttributeName);
                }
                this.propertyValue = value;
            }
        }
    }
}
