/*
 * Holds one name/value pair from configuration, with both attributes required and the name marked
 * as the key; both are read and written as strings through the ConfigurationElement indexer.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public class SimplePropertyElement : ConfigurationElement
    {
        private const string NameElementName = "name";
        private const string ValueElementName = "value";

        [ConfigurationProperty(NameElementName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string Name
        {
            get { return (string)this[NameElementName]; }
            set { this[NameElementName] = value; }
        }

        /// <summary>
        /// Value defaults to an empty string, unlike the underscore default used for names.
        /// </summary>
        [ConfigurationProperty(ValueElementName, IsKey = false, IsRequired = true, DefaultValue = "")]
        public string Value
        {
            get { return (string)this[ValueElementName]; }
            set { this[ValueElementName] = value; }
        }
    }
}
