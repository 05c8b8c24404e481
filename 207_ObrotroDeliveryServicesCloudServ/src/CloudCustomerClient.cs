using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CloudServices.Configuration.Model;
using Obrotro.DeliveryServices.CloudServices.Interfaces;
using Obrotro.DeliveryServices.CloudUtilities;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Exceptions;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.CloudServices
{
    /// <summary>
    /// Fills an ICloudCustomer from the StoreFront configuration service once, retrying on errors
    /// that are neither a missing store nor an HTTP request failure.
    /// </summary>
    public class CloudCustomerClient : ICloudCustomerClient
    {
        /// <summary>
        /// Canary names are compared without regard to case wherever they are checked.
        /// </summary>
        public const string SiteAggregationCanary = "storefrontsiteaggregation";
        public const string XenMobileAggregationCanary = "storefrontxenmobileaggregation";
        public const string XenMobileProduct = "XenMobile";
        public const string PreferencesCanary = "StorefrontPreferences";
        public const string AutoLaunchDesktopCanary = "StorefrontAutoLaunchDesktop";

        private readonly IStoreConfigurationServiceClient sfConfigClient;
        private readonly Tracer tracer;
        private readonly int retries = 3;

        /// <summary>
        /// Product names that need the site aggregation canary before their feeds are kept; lookups
        /// ignore case.
        /// </summary>
        public static HashSet<string> OnPremProductNames { get; } = new HashSet<string>(new []
        {
            "XD7OnPrem", "XA65OnPrem", "XAXDOnPrem"
        }, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudCustomerClient"/> class.
        /// </summary>
        /// <param name="configurationServiceClient">The HTTP client for calling the CC storefront configuration service</param>
        /// <param name="dsTracer">An optional tracer</param>
        public CloudCustomerClient(IStoreConfigurationServiceClient configurationServiceClient, Tracer dsTracer = null)
        {
            sfConfigClient = configurationServiceClient;
            tracer = dsTracer ?? TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "CCClient");
        }

        /// <summary>
        /// Asynchronously gets data about a customer from Obrotro Cloud, using the StoreFront Store ID
        /// </summary>
        /// <param name="storeId">The ID of the store</param>
        /// <param name="cloudCustomer">The CC customer object to populate</param>
        /// <param name="canaryClient">The CC feature canary client</param>
        /// <returns>Task</returns>
        /// <exception cref="InvalidAudienceException">Thrown if the customer cannot be retrieved from CC</exception>
        public virtual async Task GetAsync(int storeId, ICloudCustomer cloudCustomer, IFeatureCanary canaryClient)
        {
            tracer.WriteVerbose($"[CloudCustomerClient] GetAsync(storeId:{storeId})");

            // The store id is sent as a string together with the customer's shard id, so ShardId
            // must already be set on the customer.
            await PopulateCustomerData(() => sfConfigClient.GetShardStoreConfigurationAsync(cloudCustomer.ShardId, storeId.ToString()), cloudCustomer, canaryClient);
        }

        /// <summary>
        ///  Asynchronously gets data about a customer from Obrotro Cloud, using the StoreFront GUID and StoreFront host address
        /// </summary>
        /// <param name="hostbase">Hostbase for the StoreFront</param>
        /// <param name="cloudCustomer">The CC customer object to populate</param>
        /// <param name="canaryClient">The CC feature canary client</param>
        /// <returns>Task</returns>
        /// <exception cref="InvalidAudienceException">Thrown if the customer cannot be retrieved from CC</exception>
        public virtual async Task GetAsync(string hostbase, ICloudCustomer cloudCustomer, IFeatureCanary canaryClient)
        {
            try
            {
                tracer.WriteVerbose($"[CloudCustomerClient] GetAsync(hostbase:{hostbase} servicetemplateuri:{cloudCustomer.ServiceTemplateUri})");
                await PopulateCustomerData(() => sfConfigClient.GetStoreConfigurationByDomainAsync(hostbase), cloudCustomer, canaryClient);
            }
            catch (Exception ex)
            {
                tracer.WriteError($"[CloudCustomerClient] Exception thrown by GetAsync(hostbase:{hostbase}): {ex}");
                // Rethrown after logging so callers still see InvalidAudienceException and other
                // failures unchanged.
                throw;
            }
        }

        /// <summary>
        /// Populates the customer data into the supplied ICloudCustomer object
        /// </summary>
        /// <param name="sfConfigMethod">The HTTP client method to call to retrieve the data</param>
        /// <param name="customerData">The ICloudCustomer object to fill in</param>
        /// <returns>Task</returns>
        protected async Task PopulateCustomerData(
            Func<Task<CcStoreConfiguration>> sfConfigMethod,
            ICloudCustomer customerData, 
            IFeatureCanary canaryClient)
        {
            // An already populated CloudCustomer needs no call to CC.
            if (customerData.IsPopulated)
            {
                return;
            }

            // With retries at 3 the call runs at most three times; only exceptions reaching the
            // general catch lead to another attempt.
            for (var i = 0; i < retries; i++) // Retry loop to catch the odd 500/throttling issue
            {
                try
                {

                    var sfConfigModel = await sfConfigMethod();

                    if (sfConfigModel == null)
                    {
                        // A null configuration means no store was found, so it becomes an audience
                        // error, which is rethrown at once and never retried.
                        throw new InvalidAudienceException();
                    }

                    customerData.ObrotroCloudCustomerId = sfConfigModel.CustomerId;

                    // Canaries are fetched before the feeds are filtered, because FeedEnabled and
                    // the preference flags both read this list.
                    customerData.FeatureCanaries = await canaryClient.GetAllFeatureCanaryAsync(customerData.ObrotroCloudCustomerId);

                    // Mandatory fields. Any missing and we have a problem
                    customerData.AuthDomain = sfConfigModel.AuthDomain;
                    // Throws if StoreFrontDomains is null or empty; that exception falls into the
                    // general catch and is retried like a service error.
                    customerData.StoreFrontDomain = sfConfigModel.StoreFrontDomains[0];
                    customerData.Etag = sfConfigModel.ETag;
                    customerData.StoreGuid = sfConfigModel.StoreGuid;
                    customerData.DisabledServices = sfConfigModel.DisabledServices;

                    // Local wrapper so the LINQ Where can pass a single feed while the canaries
                    // and store configuration are captured.
                    bool FeedEnabled(CcFeed feed) => CloudCustomerClient.FeedEnabled(feed, customerData.FeatureCanaries, sfConfigModel);

                    if (sfConfigModel.Feeds != null)
                    {
                        foreach (var ccFeed in sfConfigModel.Feeds.WhereNotNull().Where(FeedEnabled))
                        {
                            // Feeds are appended, not replaced. If a later step throws and the
                            // attempt is retried, feeds added earlier stay and get added again.
                            customerData.Feeds.Add(new CloudCustomerFeed(
                                ccFeed.Guid,
                                ccFeed.Hosts,
                                ccFeed.Service,
                                ccFeed.Product,
                                ccFeed.FeedType,
                                ccFeed.HostSelection,
                                ccFeed.AuthCapabilities,
                                ccFeed.Keywords,
                                ccFeed.Properties));
                        }

                        // Optional fields. It is not possible to get the default values from CC, so log an error if
                        // the data is missing.
                        if (sfConfigModel.UserStyle != null)
                        {
                            customerData.UserStyle.BackgroundColor = sfConfigModel.UserStyle.BackgroundColor;
                            customerData.UserStyle.TextColor = sfConfigModel.UserStyle.TextColor;
                            customerData.UserStyle.LinkColor = sfConfigModel.UserStyle.LinkColor;
                            customerData.UserStyle.HeaderLogo = sfConfigModel.UserStyle.HeaderLogo;
                            customerData.UserStyle.LogonLogo = sfConfigModel.UserStyle.LogonLogo;
                        }
                        else
                        {
                            tracer.WriteError($"[CloudCustomerClient] PopulateCustomerData: Customer {customerData.ObrotroCloudCustomerId} has no style data.");
                        }
                    }

                    // A preference is on only when its canary is enabled and the store turns it
                    // on; a missing Preferences block counts as off.
                    customerData.Preferences.FavoritesEnabled = CanaryEnabled(PreferencesCanary, customerData.FeatureCanaries) && (sfConfigModel.Preferences?.FavoritesEnabled ?? false);
                    customerData.Preferences.AutoLaunchDesktopEnabled = CanaryEnabled(AutoLaunchDesktopCanary, customerData.FeatureCanaries) && (sfConfigModel.Preferences?.AutoLaunchDesktopEnabled ?? false);
                    // Set last, so a failed attempt leaves IsPopulated false and a later call
                    // tries again.
                    customerData.IsPopulated = true;

                    break;
                }
                catch (InvalidAudienceException)
                {
                    throw;
                }
                catch (HttpClientRequestException hce)
                {
                    // A 404 means the store does not exist and becomes an audience error; any
                    // other HTTP failure is rethrown without retry.
                    if (hce.HttpResponseMessage != null && hce.HttpResponseMessage.StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new InvalidAudienceException();
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Only the final attempt rethrows; earlier ones just log a warning and loop
                    // again.
                    if (i + 1 == retries)
                    {
                        tracer.WriteError($"[CloudCustomerClient] PopulateCustomerData: An error was received from the StoreFront Configuration service, all retries failed. {ex}");
                        throw;
                    }
                    else
                    {
                        tracer.WriteWarning($"[CloudCustomerClient] PopulateCustomerData: An error was received from the StoreFront Configuration service, attempt will be retried. {ex}");
                    }
                }
            }
        }

        private static bool CanaryEnabled(string canaryvalue, List<string> canaries)
        {
            return canaries.Any(itm => itm.Equals(canaryvalue, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A feed is dropped if its product is in DisabledServices, or is an on-prem product while
        /// the site aggregation canary is off.
        /// </summary>
        private static bool FeedEnabled(CcFeed feed, IEnumerable<string> canaries, CcStoreConfiguration storeConfiguration)
        {
            if (storeConfiguration.DisabledServices != null &&
                storeConfiguration.DisabledServices.Contains(feed.Product, StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }

            if (OnPremProductNames.Contains(feed.Product) && !canaries.Contains(SiteAggregationCanary, StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }
    }
}
