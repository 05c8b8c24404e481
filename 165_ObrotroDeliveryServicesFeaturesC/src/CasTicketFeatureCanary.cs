/*
 * Exposes an optional boolean isEnabled attribute on a configuration element, read and written
 * through the base indexer under the shared IsEnabledName key.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.Features.CloudStore.Configuration
{
    public class CasTicketFeatureCanary : ConfigurationElement
    {
        public const string IsEnabledName = "isEnabled";

        [ConfigurationProperty(IsEnabledName, IsKey = false)]
        public bool IsEnabled
        {
            get
            {
                return (bool) this[IsEnabledName];
            }
            set
            {
                this[IsEnabledName] = value;
            }
        }
    }
}
