/*
 * Single entry point for getting a shard client; it always returns a config-service client built
 * from app settings and registry values.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Clients
{
    public static class MultiTenantShardClientFactory
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public static IMultiTenantShardClient GetClient()
        {
            IMultiTenantShardClient client = ConfigServiceMultiTenantShardClient.CreateDefaultInstance();
            return client;
        }
    }
}
