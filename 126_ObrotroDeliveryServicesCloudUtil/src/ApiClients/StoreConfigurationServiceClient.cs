/*
 * Calls the store configuration service over HTTP. The factory builds an instance with a JSON
 * wrapper and a service-key generator made from service credentials, unless a process-wide
 * override has been set. Each query first derives a resource locator from the base URI, then gets
 * headers for that locator from the base class, then sends the request through the shared HTTP
 * wrapper and returns the deserialized model. Most queries are GETs; the gateway lookups POST an
 * identifier and read the gateway back.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Auth;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Customer;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Gateway;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Shard;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ResourceLocators;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    public class StoreConfigurationServiceClient : CcServiceClientBase, IStoreConfigurationServiceClient
    {
        /// <summary>
        /// Static, so setting it affects every later CreateDefaultInstance call in the process;
        /// while it is non-null the factory returns it and ignores all its arguments, and setting
        /// it back to null restores normal construction.
        /// </summary>
        public static IStoreConfigurationServiceClient OverrideClient { get; set; }
        public StoreConfigurationServiceClient(string baseUri, IHttpClientWrapper httpClient, IServiceKeyGenerator serviceKeyGenerator):base(baseUri, httpClient, serviceKeyGenerator)
        {
            // The request methods build locators from _baseUri rather than from this property.
            this.BaseUri = baseUri;
        }

        /// <summary>
        /// serviceInstanceId defaults to null and is passed through unchanged; the HTTP wrapper is
        /// created with Json for both media type arguments.
        /// </summary>
        public static IStoreConfigurationServiceClient CreateDefaultInstance(string baseUri, string serviceName, string privateKey, string serviceInstanceId = null)
        {
            return OverrideClient ?? new StoreConfigurationServiceClient(baseUri, 
                HttpClientWrapper.CreateDefaultInstance(MediaTypes.Json, MediaTypes.Json),
                new CcServiceKeyGenerator(new AuthAccessCredentials
                {
                    ServiceName = serviceName,
                    ServiceInstanceId = serviceInstanceId,
                    PrivateKey = privateKey
                }, false));
        }

        public string BaseUri { get; }

        public async Task<CcShardsSummary> GetAllProvisionedShardsAsync()
        {
            string resourceLocator = StoreConfigurationResourceLocators.AllShards(this._baseUri);
            // Headers are computed per locator, so each request gets headers for its own URI;
            // ToList copies them into the IList the wrapper expects.
            var headers = this.GetDefaultHeaders(resourceLocator);
            return await this._httpClient.GetAsync<CcShardsSummary>(resourceLocator, headers.ToList());
        }

        public async Task<CcShardConfiguration> GetShardConfigurationsAsync(string shardId)
        {
            // Locator for all stores of one shard; shardId goes to the locator builder without any
            // check here.
            string resourceLocator = StoreConfigurationResourceLocators.ShardStores(shardId, this._baseUri);
            var headers = this.GetDefaultHeaders(resourceLocator);
            return await this._httpClient.GetAsync<CcShardConfiguration>(resourceLocator, headers.ToList());
        }

        public async Task<CcStoreConfiguration> GetShardStoreConfigurationAsync(string shardId, string storeId)
        {
            string resourceLocator = StoreConfigurationResourceLocators.ShardStore(shardId, storeId, this._baseUri);
            var headers = this.GetDefaultHeaders(resourceLocator);
            return await this._httpClient.GetAsync<CcStoreConfiguration>(resourceLocator, headers.ToList());
        }


        public async Task<CcCustomerConfiguration> GetCustomerStoreConfigurationsAsync(string customerId)
        {
            string resourceLocator = StoreConfigurationResourceLocators.CustomerStores(customerId, this._baseUri);
            var headers = this.GetDefaultHeaders(resourceLocator);
            return await this._httpClient.GetAsync<CcCustomerConfiguration>(resourceLocator, headers.ToList());
        }

        public async Task<CcStoreConfiguration> GetStoreConfigurationByDomainAsync(string domain)
        {
            string resourceLocator = StoreConfigurationResourceLocators.DomainStore(domain, this._baseUri);
            var headers = this.GetDefaultHeaders(resourceLocator);
            return await this._httpClient.GetAsync<CcStoreConfiguration>(resourceLocator, headers.ToList());
        }

        public async Task<CcNetScalerGateway> GetNetScalerGatewayConfigurationByCustomerAsync(string customerId, CcGatewayIdentifier gatewayIdentifier)
        {
            // The customer ID selects the address, the gateway identifier is sent as the POST
            // body, and the response is read back as the gateway configuration.
            string resourceLocator = StoreConfigurationResourceLocators.CustomerGateway(customerId, this._baseUri);
            var headers = this.GetDefaultHeaders(resourceLocator);
            return await this._httpClient.PostAndReadAsync<CcGatewayIdentifier, CcNetScalerGateway>(resourceLocator, gatewayIdentifier, headers.ToList());
        }

        public async Task<CcNetScalerGateway> GetNetScalerGatewayConfigurationByUriAsync(string uri, CcGatewayIdentifier gatewayIdentifier)
        {
            // Unlike the other calls, no locator is built: the caller's URI is used unchanged both
            // for the headers and as the request target.
            var headers = this.GetDefaultHeaders(uri);
            return await this._httpClient.PostAndReadAsync<CcGatewayIdentifier, CcNetScalerGateway>(uri, gatewayIdentifier, headers.ToList());
        }
    }
}
