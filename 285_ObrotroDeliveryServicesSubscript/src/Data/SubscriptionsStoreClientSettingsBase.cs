/*
 * Settable holder for those two values, returned empty by the parser when no section is found.
 */
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data
{
    public class SubscriptionsStoreClientSettingsBase : ISubscriptionsStoreClientSettings
    {
        public bool Enabled { get; set; }

        public IClientEndpoint Endpoint { get; set; }
    }
}
