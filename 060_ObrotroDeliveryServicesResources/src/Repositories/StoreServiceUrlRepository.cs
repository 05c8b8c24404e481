/*
 * Builds the URLs and client address used for store requests. The enumeration URL is found once by
 * asking the endpoints service under the first configured store URL for the endpoint with a fixed
 * id, and it is kept in a Lazy. Every URL handed out gets the cloud customer's auth domain
 * appended as an AD query value when a cloud customer is present.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Mvc.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Lib;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServicesClients.Endpoints;
using Obrotro.StoreFrontConfiguration.Interfaces;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Repositories
{
    public class StoreServiceUrlRepository : IStoreServiceUrlRepository
    {
        private const string EndpointsServiceUrlPath = "endpoints/v1";
        private const string ResourceEnumerationEndpointId = "ListResourcesWithAutoProvision";
        private readonly Lazy<string> resourceEnumerationUrl;
        private readonly MPSFarmConfig farmConfig;
        private readonly GlobalConfiguration globalConfig;
        private readonly IEndpointsClient endPointClient;
        private readonly ICloudCustomer cloudCustomer;

        public StoreServiceUrlRepository(MPSFarmConfig farmConfig, GlobalConfiguration globalConfig, IEndpointsClient endPointClient, ICloudCustomer cloudCustomer = null)
        {
            if (globalConfig == null)
            {
                throw new ArgumentNullException("globalConfig");
            }

            if (farmConfig == null)
            {
                throw new ArgumentNullException("farmConfig");
            }

            this.farmConfig = farmConfig;
            this.globalConfig = globalConfig;
            this.endPointClient = endPointClient;
            this.cloudCustomer = cloudCustomer;
            // PublicationOnly does not cache a thrown exception, so a failed lookup is retried on
            // the next access; concurrent first accesses may each call the endpoints service, and
            // the first value stored wins.
            this.resourceEnumerationUrl = new Lazy<string>(LoadResourceEnumerationUrl, System.Threading.LazyThreadSafetyMode.PublicationOnly);
        }

        public static IStoreServiceUrlRepository CreateDefaultInstance(MPSFarmConfig farmConfig, GlobalConfiguration globalConfig)
        {
            return new StoreServiceUrlRepository(farmConfig, globalConfig, new EndpointsClient(), ServiceLocation.GetInstanceOrDefault<ICloudCustomer>());
        }

        public virtual string GetResourceEnumerationUrl()
        {
            return AppendAuthDomain(this.resourceEnumerationUrl.Value);
        }

        public virtual string GetResourceImageUrl(string imageUrl)
        {
            return AppendAuthDomain(imageUrl);
        }

        public virtual string GetPreLaunchUrl(string preLaunchUrl)
        {
            return AppendAuthDomain(preLaunchUrl);
        }

        public virtual string GetClientAddress(Context context)
        {
            // Configuration decides whether a client-supplied address may be used; a null address
            // gives a null string.
            var address = context.ClientDeviceInfo.getAddress(this.globalConfig.TrustClientSuppliedAddresses);
            return address != null ? address.ToString() : null;
        }

        private string LoadResourceEnumerationUrl()
        {
            // First throws if no service URLs are configured; only the first one is used.
            var storeUrl = this.farmConfig.ServiceUrls.First();
            // Without the trailing slash, combining ".../app/store" with the relative path would
            // replace the last segment and give ".../app/endpoints/v1" instead of
            // ".../app/store/endpoints/v1".
            if (!storeUrl.EndsWith("/"))
            {
                storeUrl = storeUrl + "/";
            }

            var endpointsServiceUrl = new Uri(new Uri(storeUrl), EndpointsServiceUrlPath).ToString();
            // Endpoints with the right id but no URL are skipped, and the first remaining match is
            // taken.
            var enumerationUrl = endPointClient.List(endpointsServiceUrl)
                .Endpoints
                .Where(endpoint => endpoint.Id == ResourceEnumerationEndpointId && endpoint.Url != null)
                .Select(endpoint => endpoint.Url)
                .FirstOrDefault();
            // When no usable endpoint is found, an enumeration failure is logged and thrown, and
            // through the Lazy it reaches whoever asked for the enumeration URL.
            if (enumerationUrl == null)
            {
                Exception ex;
                Logging.StoreServicesSourceLogger.LogEnumerationFailure(out ex);
                TraceHelper.Tracer.WriteError(ex.Message);
                throw ex;
            }
            return enumerationUrl;
        }

        private string AppendAuthDomain(string url)
        {
            // Without a cloud customer the URL is returned unchanged.
            if (cloudCustomer == null)
            {
                return url;
            }

            return UriHelpers.AppendQueryStringValue(url, "AD", cloudCustomer.AuthDomain);
        }
    }
}
