/*
 * Defines the source from which ConfigSyncService reads the desired stores.
 */
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Models;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Clients
{
    public interface IMultiTenantShardClient
    {
        DesiredStore[] GetDesiredStores();
    }
}
