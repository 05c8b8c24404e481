using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// A collection of resource set configurations
    /// </summary>
    [ConfigurationCollection(typeof(LocalisedResxConfig))]
    public class LocalisedResxConfigCollection : ConfigurationElementCollection<string, LocalisedResxConfig>
    {
        
    }
}
