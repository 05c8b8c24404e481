// Plain stand-in for the Redis cache data store of a cloud deployment: no Redis deployment is described anywhere in
// this code, so none is found locally and the web tier uses its configured data store service.
namespace Obrotro.DeliveryServices.RedisCacheDataStore
{
    using Obrotro.DeliveryServices.DataStore.Contract;

    public static class RedisCacheDataStoreClient
    {
        public static IForwardingDataStore CreateFromLocalDeployment()
        {
            return null;
        }
    }
}
