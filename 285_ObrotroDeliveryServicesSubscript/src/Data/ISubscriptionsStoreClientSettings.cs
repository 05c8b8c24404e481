/*
 * Read-only view of the subscriptions store client's on/off flag and endpoint.
 */
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data
{
    public interface ISubscriptionsStoreClientSettings
    {
        bool Enabled { get; }
        IClientEndpoint Endpoint { get; }
    }
}
