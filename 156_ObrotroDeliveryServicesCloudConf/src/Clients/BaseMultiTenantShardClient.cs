/*
 * Base for multi-tenant shard clients, giving subclasses one shared tracer and the shard id to
 * fall back on when configuration supplies none.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Clients
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public abstract class BaseMultiTenantShardClient
    {
        protected static readonly Tracer Tracer = TraceHelper.Tracer;

        protected const string DefaultShardId = "shard1";
    }
}
