/*
 * Represents one required directory property name in the required properties collection. The name
 * is the element's key, and the collection's ToArray returns these names in order.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration
{
    public class RequiredPropertyElement : ConfigurationElement
    {
        /// <summary>
        /// Public constant for the XML attribute that holds the property name.
        /// </summary>
        public const string PropertyAttribute = "property";

        /// <summary>
        /// Gets or sets the Required Property.
        /// </summary>
        /// <value>The Required Property.</value>
        [ConfigurationProperty(PropertyAttribute,
                               IsRequired = true,
                               IsKey = true,
                               DefaultValue = "_")]
        [PathNamePropertyAttribute]
        public string RequiredProperty
        {
            get { return this[PropertyAttribute] as string; }
            set { this[PropertyAttribute] = value; }
        }
    }
}
