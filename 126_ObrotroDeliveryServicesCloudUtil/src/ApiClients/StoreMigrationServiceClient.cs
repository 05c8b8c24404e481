using System;
using System.Linq;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Auth;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ResourceLocators;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    /// <summary>
    /// Client for the store migration service.
    /// </summary>
    public interface IStoreMigrationServiceClient : IDisposable
    {
        /// <summary>
        /// Creates a store.
        /// </summary>
        /// <param name="shardId">The ID of the shard to create the store in.</param>
        /// <param name="store">The store to create.</param>
        Task CreateStoreAsync(string shardId, CcStoreConfiguration store);

        /// <summary>
        /// Updates a store.
        /// </summary>
        /// <param name="shardId">The ID of the shard of the store to update.</param>
        /// <param name="storeId">The ID of the store to update.</param>
        /// <param name="store">The store configuration details.</param>
        Task UpdateStoreAsync(string shardId, string storeId, CcStoreConfiguration store);

        /// <summary>
        /// Deletes a store.
        /// </summary>
        /// <param name="shardId">The ID of the shard of the store to delete.</param>
        /// <param name="storeId">The ID of the store to delete.</param>
        /// <returns></returns>
        Task DeleteStoreAsync(string shardId, string storeId);
    }

    /// <summary>
    /// Client for the store migration service.
    /// </summary>
    public class StoreMigrationServiceClient : CcServiceClientBase, IStoreMigrationServiceClient
    {
        /// <summary>
        /// baseUri must be non-empty, or the base constructor throws.
        /// </summary>
        public StoreMigrationServiceClient(string baseUri, IHttpClientWrapper httpClient, IServiceKeyGenerator serviceKeyGenerator) : base(baseUri, httpClient, serviceKeyGenerator)
        {
        }

        /// <summary>
        /// Each instance gets its own wrapper, which is released through
        /// IStoreMigrationServiceClient.Dispose.
        /// </summary>
        public static IStoreMigrationServiceClient CreateDefaultInstance(string baseUri, string serviceName, string privateKey, string serviceInstanceId = null)
        {
            return new StoreMigrationServiceClient(
                baseUri,
                HttpClientWrapper.CreateDefaultInstance(MediaTypes.Json, MediaTypes.Json),
                new CcServiceKeyGenerator(
                    new AuthAccessCredentials() { ServiceName = serviceName, ServiceInstanceId = serviceInstanceId, PrivateKey = privateKey }));
        }

        /// <summary>
        /// Creation is a POST to the shard's store collection.
        /// </summary>
        public async Task CreateStoreAsync(string shardId, CcStoreConfiguration store)
        {
            // The catch rethrows with the original stack trace, so failures reach the caller
            // unchanged.
            try
            {
                string resourceLocator = MigrationServiceResourceLocators.ShardStores(shardId, this._baseUri);
                // Headers are signed for the exact locator that is sent, so both must use the same
                // string.
                var headers = this.GetDefaultHeaders(resourceLocator);
                await _httpClient.PostAsync(resourceLocator, store, headers.ToList(), MediaTypes.None);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Update is a PUT to the store's own locator, which is the same locator that delete uses.
        /// </summary>
        public async Task UpdateStoreAsync(string shardId, string storeId, CcStoreConfiguration store)
        {
            try
            {
                string resourceLocator = MigrationServiceResourceLocators.ShardStore(shardId, storeId, this._baseUri);
                // Headers must be built from this locator, because the service key depends on the
                // URI.
                var headers = this.GetDefaultHeaders(resourceLocator);
                await _httpClient.PutAsync(resourceLocator, store, headers.ToList(), MediaTypes.None);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Delete sends no body, only the signed default headers.
        /// </summary>
        public async Task DeleteStoreAsync(string shardId, string storeId)
        {
            try
            {
                string resourceLocator = MigrationServiceResourceLocators.ShardStore(shardId, storeId, this._baseUri);
                // Headers must be built from this locator, because the service key depends on the
                // URI.
                var headers = this.GetDefaultHeaders(resourceLocator);
                await _httpClient.DeleteAsync(resourceLocator, headers.ToList(), MediaTypes.None);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
