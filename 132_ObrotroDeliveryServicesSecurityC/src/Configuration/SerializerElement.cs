/*
 * Describes one serializer entry: the directory attribute it applies to, which is the element key,
 * and the type name that SerializerCollection instantiates.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration
{
    public class SerializerElement : ConfigurationElement
    {
        const string AttributePropertyName = "attribute";

        [ConfigurationProperty(AttributePropertyName,
                               IsRequired = true,
                               IsKey = true,
                               DefaultValue = "_")]
        [PathNamePropertyAttribute]
        public string AttributeName
        {
            get { return this[AttributePropertyName] as string; }
            set { this[AttributePropertyName] = value; }
        }

        const string SerializerPropertyName = "serializer";

        /// <summary>
        /// Optional here, but a missing or unloadable type makes SerializerCollection throw.
        /// </summary>
        [ConfigurationProperty(
             SerializerPropertyName,
             IsRequired = false)]
        public string SerializerType
        {
            get { return this[SerializerPropertyName] as string; }
            set { this[SerializerPropertyName] = value; }
        }
    }
}
