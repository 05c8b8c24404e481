/*
 * Maps a configuration section whose child elements form the service collection directly, with no
 * wrapping element.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ServiceMonitor.Configuration
{
    public class ServiceMonitorSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true)]
        public ServiceElementCollection Services
        {
            get { return (ServiceElementCollection)this[""]; }
            set { this[""] = value; }
        }
    }
}
