using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
    /// <summary>
    /// This is a public XML element for persistance of a Claim.
    /// </summary>
    [Serializable()]
    public class Claim
    {
        /// <summary>
        /// The type attribute name.
        /// </summary>
        public const string TypeAttributeName = "type";

        /// <summary>
        /// The value attribute name.
        /// </summary>
        public const string ValueAttributeName = "value";

        /// <summary>
        /// The valueType attribute name.
        /// </summary>
        public const string ValueTypeAttributeName = "valueType";

        /// <summary>
        /// The issuer attribute name.
        /// </summary>
        public const string IssuerAttributeName = "issuer";

        /// <summary>
        /// The original attribute name.
        /// </summary>
        public const string OriginalAttributeName = "original";

        /// <summary>
        /// The properties element name.
        /// </summary>
        public const string PropertiesElementName = "properties";

        /// <summary>
        /// The property element name.
        /// </summary>
        public const string PropertyElementName = "property";

        /// <summary>
        /// The local claim type.
        /// </summary>
        private string claimType = string.Empty;

        /// <summary>
        /// The local claim value.
        /// </summary>
        private string claimValue = string.Empty;

        /// <summary>
        /// The local value type.
        /// </summary>
        private string valueType = string.Empty;

        /// <summary>
        /// The local issuer.
        /// </summary>
        private string issuer = string.Empty;

        /// <summary>
        /// The local originator.
        /// </summary>
        private string original = string.Empty;

        /// <summary>
        /// Creates a new instance of the <see cref="Claim" /> class.
        /// </summary>
        public Claim()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Claim" /> class from a <see cref="Claim" /> object.
        /// </summary>
        /// <param name="claim">A claim to make into an Xml serializable version.</param>
        /// <exception cref="ArgumentNullException"><paramref name="claim" /> is null.</exception>
        public Claim(Security.Claims.Claim claim)
        {
            if (claim == null)
            {
                throw new ArgumentNullException(nameof(claim));
            }

            // Writes the backing fields directly, so the setters' empty checks do not run here.
            claimType = claim.ClaimType;
            claimValue = claim.Value;
            valueType = claim.ValueType;
            issuer = claim.Issuer;
            original = claim.OriginalIssuer;
            List<ClaimProperty> localProps;
            // Properties is always non-null after this constructor, an empty list when there are
            // none. Order follows the dictionary's enumeration.
            if (claim.Properties != null && claim.Properties.Count > 0)
            {
                localProps = new List<ClaimProperty>(claim.Properties.Count);
                foreach (KeyValuePair<string, string> prop in claim.Properties)
                {
                    localProps.Add(new ClaimProperty(name: prop.Key, value: prop.Value));
                }
            }
            else
            {
                localProps = new List<ClaimProperty>();
            }

            this.Properties = localProps;
        }

        /// <summary>
        /// Gets or sets the claim type.
        /// </summary>
        /// <value>
        /// The claim type.
        /// </value>
        /// <exception cref="ArgumentNullException">
        /// claimType
        /// or
        /// value
        /// </exception>
        [XmlAttribute(AttributeName = TypeAttributeName, DataType = "string")]
        public string ClaimType
        {
            get { return this.claimType; }

            set
            {
                // XmlSerializer calls this setter when deserializing, so an empty attribute fails
                // deserialization. A missing attribute never calls it and leaves string.Empty.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(TypeAttributeName, TypeAttributeName);
                }
                this.claimType = value;
            }
        }

        /// <summary>
        /// Gets or sets the claim value.
        /// </summary>
        /// <value>
        /// The claim value.
        /// </value>
        /// <exception cref="ArgumentNullException">
        /// claimValue
        /// or
        /// value
        /// </exception>
        [XmlAttribute(AttributeName = ValueAttributeName, DataType = "string")]
        public string ClaimValue
        {
            get { return this.claimValue; }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // The parameter name is "claimValue", not the attribute name used by the other
                    // setters.
                    throw new ArgumentNullException(nameof(claimValue), ValueAttributeName);
                }
                this.claimValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the class value.
        /// </summary>
        /// <value>
        /// The type of the class value.
        /// </value>
        /// <exception cref="ArgumentNullException">
        /// valueType
        /// or
        /// value
        /// </exception>
        [XmlAttribute(AttributeName = ValueTypeAttributeName, DataType = "string")]
        public string ValueType
        {
            get { return this.valueType; }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(ValueTypeAttributeName, ValueTypeAttributeName);
                }
                this.valueType = value;
            }
        }

        /// <summary>
        /// Gets or sets the issuer.
        /// </summary>
        /// <value>
        /// The issuer.
        /// </value>
        /// <exception cref="ArgumentNullException">
        /// issuer
        /// or
        /// value
        /// </exception>
        [XmlAttribute(AttributeName = IssuerAttributeName, DataType = "string")]
        public string Issuer
        {
            get { return this.issuer; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(IssuerAttributeName, IssuerAttributeName);
                }
                this.issuer = value;
            }
        }

        /// <summary>
        /// Gets or sets the original issuer of the claim.
        /// </summary>
        /// <value>
        /// The original.
        /// </value>
        /// <exception cref="ArgumentNullException">
        /// original
        /// or
        /// value
        /// </exception>
        [XmlAttribute(AttributeName = OriginalAttributeName, DataType = "string")]
        public string Original
        {
            get { return this.original; }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(OriginalAttributeName, OriginalAttributeName);
                }
                this.original = value;
            }
        }

        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        [XmlArray(ElementName = PropertiesElementName, IsNullable = false)]
        [XmlArrayItem(ElementName = PropertyElementName)]
        public List<ClaimProperty> Properties { get; set; }

        /// <summary>
        /// Obtains the properties as a key-value pair.
        /// </summary>
        /// <returns>Propertry dictionary.</returns>
        public IDictionary<string, string> PropertyDictionary()
        {
            // Properties is null after the parameterless constructor unless assigned, and then the
            // foreach throws.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (ClaimProperty prop in this.Properties)
            {
                // Add throws ArgumentException on a duplicate name, so names must be unique within
                // a claim.
                dict.Add(prop.Name, prop.Value);
            }
            return dict;
        }
    }
}
