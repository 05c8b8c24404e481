/*
 * Read-only contract for store configuration. It lists provisioned shards, then looks up a shard's
 * stores, a single store, a store by domain or by customer, and gateway settings.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Customer;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Gateway;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Shard;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    public interface IStoreConfigurationServiceClient
    {
        /// <summary>
        /// Base address the client was constructed with.
        /// </summary>
        string BaseUri { get; }

        Task<CcShardsSummary> GetAllProvisionedShardsAsync();
        Task<CcShardConfiguration> GetShardConfigurationsAsync(string shardId);
        Task<CcStoreConfiguration> GetShardStoreConfigurationAsync(string shardId, string storeId);
        Task<CcStoreConfiguration> GetStoreConfigurationByDomainAsync(string domain);
        Task<CcCustomerConfiguration> GetCustomerStoreConfigurationsAsync(string customerId);
        /// <summary>
        /// The gateway lookups take an identifier as input; this one resolves the address from the
        /// customer ID, and the next one takes a full URI from the caller.
        /// </summary>
        Task<CcNetScalerGateway> GetNetScalerGatewayConfigurationByCustomerAsync(string customerId, CcGatewayIdentifier gatewayIdentifier);
        Task<CcNetScalerGateway> GetNetScalerGatewayConfigurationByUriAsync(string uri, CcGatewayIdentifier gatewayIdentifier);
    }
}
