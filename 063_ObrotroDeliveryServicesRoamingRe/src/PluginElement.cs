/*
 * Describes a configuration element identified by one required name attribute, which is exposed as
 * a string through the ConfigurationElement indexer.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public class PluginElement : ConfigurationElement
    {
        private const string NameElementName = "name";

        [ConfigurationProperty(NameElementName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string Name
        {
            get { return (string)this[NameElementName]; }
            set { this[NameElementName] = value; }
        }
    }
}
