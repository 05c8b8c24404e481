/*
 * Posts configuration change events for a customer to the registry service. The target URI comes
 * from RegistryServiceResourceLocators, built from the customer ID and the base URI. The request
 * is signed with headers from CcServiceClientBase and sent through the wrapper's PostAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Auth;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Events;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ResourceLocators;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// Client for the registry service.
    /// </summary>
    public interface IRegistryServiceClient
    {
        /// <summary>
        /// Creates a configuration change event.
        /// </summary>
        /// <param name="customerId">Customer ID</param>
        /// <param name="resource">The event object.</param>
        Task CreateChangeEvent(string customerId, CcConfigurationChangeEvent resource);
    }

    /// <summary>
    /// Client for the registry service.
    /// </summary>
    public class RegistryServiceClient : CcServiceClientBase, IRegistryServiceClient
    {
        /// <summary>
        /// The base constructor rejects a null or empty baseUri, a null httpClient and a null
        /// serviceKeyGenerator.
        /// </summary>
        public RegistryServiceClient(string baseUri, IHttpClientWrapper httpClient, IServiceKeyGenerator serviceKeyGenerator) : base(baseUri, httpClient, serviceKeyGenerator)
        {
        }

        /// <summary>
        /// Each instance gets its own new JSON wrapper with the wrapper's default timeout, and
        /// Dispose releases it along with the client.
        /// </summary>
        public static RegistryServiceClient CreateDefaultInstance(string baseUri, string serviceName, string privateKey, string serviceInstanceId = null)
        {
            return new RegistryServiceClient(
                baseUri,
                HttpClientWrapper.CreateDefaultInstance(MediaTypes.Json, MediaTypes.Json),
                new CcServiceKeyGenerator(
                    new AuthAccessCredentials() { ServiceName = serviceName, ServiceInstanceId = serviceInstanceId, PrivateKey = privateKey }));
        }

        /// <inheritdoc />
        public async Task CreateChangeEvent(string customerId, CcConfigurationChangeEvent resource)
        {
            // Any exception from building the locator, signing or posting reaches the caller
            // unchanged.
            try
            {
                // The resource locator is computed first because the signed headers depend on that
                // exact URI.
                string resourceLocator = RegistryServiceResourceLocators.ChangeEvent(customerId, this._baseUri);
                IEnumerable<KeyValuePair<string, string>> headers = this.GetDefaultHeaders(resourceLocator);
                // The event object is the request body, and the default headers are materialized
                // into a list for the wrapper.
                await _httpClient.PostAsync(resourceLocator, resource, headers.ToList(), MediaTypes.None);
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }
        }
    }
}
