/*
 * Fetches the list of resources from the store's enumeration endpoint for a request context. The
 * request is first sent without a token; if the store answers with an authentication challenge,
 * the challenge is tagged with the cloud customer's auth domain when one exists, exchanged for a
 * delegated token, and the request is repeated once with that token. A missing token or a second
 * challenge is logged and thrown to the caller. The synchronous and async methods follow the same
 * steps.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Models;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Security;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.StoreFrontConfiguration.Interfaces;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Repositories
{
    /// <summary>
    /// Unlike the icon repository, nothing here catches failures, so every authentication error
    /// reaches the caller.
    /// </summary>
    public class StoreServiceResourceRepository : IStoreServiceResourceRepository
    {
        private readonly IStoreServicesResourceClient resourcesClient;
        private readonly ICloudCustomer cloudCustomer;
        private readonly IStoreServiceUrlRepository storeServiceUrlRepository;
        private readonly IDelegatedTokenClient delegatedTokenClient;

        /// <summary>
        /// Every argument except cloudCustomer must be non-null; farmConfig is only checked, not
        /// kept.
        /// </summary>
        public StoreServiceResourceRepository(MPSFarmConfig farmConfig, GlobalConfiguration globalConfig,
            IStoreServicesResourceClient resourcesClient, IStoreServiceUrlRepository storeServiceUrlRepository,
            IDelegatedTokenClient delegatedTokenClient, ICloudCustomer cloudCustomer = null)
        {
            if (globalConfig == null)
            {
                throw new ArgumentNullException("globalConfig");
            }

            if (farmConfig == null)
            {
                throw new ArgumentNullException("farmConfig");
            }

            if (resourcesClient == null)
            {
                throw new ArgumentNullException("resourcesClient");
            }

            if (storeServiceUrlRepository == null)
            {
                throw new ArgumentNullException("storeServiceUrlRepository");
            }

            if (delegatedTokenClient == null)
            {
                throw new ArgumentNullException("delegatedTokenClient");
            }

            this.resourcesClient = resourcesClient;
            this.cloudCustomer = cloudCustomer;
            this.storeServiceUrlRepository = storeServiceUrlRepository;
            this.delegatedTokenClient = delegatedTokenClient;
            // Each construction passes the configured request limit and network timeout to
            // HttpHelpers, so the values handed over are those of the most recently built
            // instance.
            HttpHelpers.Initialize(globalConfig.RequestLimitCount,
                TimeSpan.FromMilliseconds(globalConfig.NetworkTimeoutMillis));
        }

        /// <summary>
        /// Wires default collaborators as the icon repository does; the cloud customer comes from
        /// the service locator and may be absent.
        /// </summary>
        public static IStoreServiceResourceRepository CreateDefaultInstance(MPSFarmConfig farmConfig,
            GlobalConfiguration globalConfig)
        {
            return new StoreServiceResourceRepository(farmConfig, globalConfig,
                StoreServicesResourceClient.CreateDefaultInstance(),
                StoreServiceUrlRepository.CreateDefaultInstance(farmConfig, globalConfig),
                new DelegatedTokenClientWrapper(), 
                ServiceLocation.GetInstanceOrDefault<ICloudCustomer>());
        }

        /// <summary>
        /// Returns the Resources list from the store's reply, making at most one anonymous request
        /// and one token request per call.
        /// </summary>
        public List<ResourceDto> GetResourceDtos(Context context)
        {
            Dictionary<string, string> requestHeaders;

            // Unlike the request from SF server, the request from WPM to ss server could not pass the forward to non-DS headers.
            // (e.g. the 'Via' or 'X-Forwarded-For'), so we need compose the forward headers from the request.
            requestHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContextBaseUtilities.Current.Request);
            // The incoming User-Agent is added to the forwarded headers when present;
            // Dictionary.Add throws ArgumentException if the headers already hold that key.
            if ((HttpContextBaseUtilities.Current != null) && (HttpContextBaseUtilities.Current.Request.UserAgent != null))
            {
                requestHeaders.Add("User-Agent", HttpContextBaseUtilities.Current.Request.UserAgent);
            }

            // The same headers and client address go with both the anonymous and the token
            // request.
            var clientAddress = storeServiceUrlRepository.GetClientAddress(context);
            var authenticatedResource = resourcesClient.GetResources(storeServiceUrlRepository.GetResourceEnumerationUrl(), null, true, requestHeaders, 
                    clientAddress, context.ClientDeviceInfo.ClientName);
            // A challenge, not an exception, signals that the anonymous request was refused.
            if (authenticatedResource.AuthChallenge != null)
            {
                // Tags the challenge with the auth domain before the token request; the
                // enumeration URL already carries the same domain as its AD query value.
                if (cloudCustomer != null)
                {
                    // Add AD for WSS on embedded token request
                    authenticatedResource.AuthChallenge.AddAthenaAuthDomain(cloudCustomer.AuthDomain);
                }
                var delegatedToken = this.delegatedTokenClient.GetDelegatedToken(authenticatedResource.AuthChallenge, context.ClaimsPrincipal);

                // With no token there is no second attempt; the logged exception is thrown as it
                // is.
                if (delegatedToken == null)
                {
                    Exception ex;
                    Logging.StoreServicesSourceLogger.LogAuthenticationFailure(out ex);
                    TraceHelper.Tracer.WriteError(ex.Message);
                    throw ex;
                }

                // The enumeration URL is read again; its lazy value is already loaded, so only the
                // AD query value is appended anew.
                authenticatedResource = resourcesClient.GetResources(storeServiceUrlRepository.GetResourceEnumerationUrl(), delegatedToken, true, 
                    requestHeaders, clientAddress, context.ClientDeviceInfo.ClientName);
                //Neither client or delegate work. Throw
                if (authenticatedResource.AuthChallenge != null)
                {
                    Exception ex;
                    Logging.StoreServicesSourceLogger.LogAuthenticationFailure(out ex);
                    TraceHelper.Tracer.WriteError(ex.Message);
                    throw ex;
                }
            }

            // Reached only when the last reply carried no challenge.
            return authenticatedResource.Resource.Resources;
        }

        /// <summary>
        /// Async form of GetResourceDtos; the resource requests are awaited, while header building
        /// and the token request stay synchronous.
        /// </summary>
        public async Task<List<ResourceDto>> GetResourceDtosAsync(Context context)
        {
            Dictionary<string, string> requestHeaders;

            // Unlike the request from SF server, the request from WPM to ss server could not pass the forward to non-DS headers.
            // (e.g. the 'Via' or 'X-Forwarded-For'), so we need compose the forward headers from the request.
            requestHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContextBaseUtilities.Current.Request);
            if ((HttpContextBaseUtilities.Current != null) && (HttpContextBaseUtilities.Current.Request.UserAgent != null))
            {
                requestHeaders.Add("User-Agent", HttpContextBaseUtilities.Current.Request.UserAgent);
            }

            var clientAddress = storeServiceUrlRepository.GetClientAddress(context);
            var authenticatedResource = await resourcesClient.GetResourcesAsync(storeServiceUrlRepository.GetResourceEnumerationUrl(), null, true, requestHeaders,
                    clientAddress, context.ClientDeviceInfo.ClientName);
            if (authenticatedResource.AuthChallenge != null)
            {
                if (cloudCustomer != null)
                {
                    // Add AD for WSS on embedded token request
                    authenticatedResource.AuthChallenge.AddAthenaAuthDomain(cloudCustomer.AuthDomain);
                }

                var delegatedToken = this.delegatedTokenClient.GetDelegatedToken(authenticatedResource.AuthChallenge, context.ClaimsPrincipal);

                if (delegatedToken == null)
                {
                    Exception ex;
                    Logging.StoreServicesSourceLogger.LogAuthenticationFailure(out ex);
                    TraceHelper.Tracer.WriteError(ex.Message);
                    throw ex;
                }

                authenticatedResource = await resourcesClient.GetResourcesAsync(storeServiceUrlRepository.GetResourceEnumerationUrl(), delegatedToken, true,
                    requestHeaders, clientAddress, context.ClientDeviceInfo.ClientName);
                //Neither client or delegate work. Throw
                if (authenticatedResource.AuthChallenge != null)
                {
                    Exception ex;
                    Logging.StoreServicesSourceLogger.LogAuthenticationFailure(out ex);
                    TraceHelper.Tracer.WriteError(ex.Message);
                    throw ex;
                }
            }

            return authenticatedResource.Resource.Resources;
        }
    }
}
