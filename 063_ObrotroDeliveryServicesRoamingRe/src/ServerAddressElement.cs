/*
 * Configuration element for one server address held in a path attribute. The attribute is the key,
 * and an absent attribute reads as localhost.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public class ServerAddressElement : ConfigurationElement
    {
        private const string PathAttributeName = "path";

        [ConfigurationProperty(PathAttributeName, IsKey = true, IsRequired = true, DefaultValue = "localhost")]
        public string Path
        {
            get { return (string) base[PathAttributeName]; }
            set { base[PathAttributeName] = value; }
        }
    }
}
