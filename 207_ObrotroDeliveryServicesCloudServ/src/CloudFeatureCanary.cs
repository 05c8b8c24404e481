namespace Obrotro.DeliveryServices.CloudServices
{
    using Obrotro.CloudServices.ServiceRuntime.ApiClient;
    using Obrotro.DeliveryServices.CloudServices.Interfaces.Model;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.CloudServices.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using DeliveryServices.CloudServices;

    public class CloudFeatureCanary : IFeatureCanary
    {
        private const string FeatureCustomerEnabledPath = "/featurecustomer/enabled";
        private readonly ServiceClient serviceClient;
        /// <summary>
        /// Cached after the first successful fetch and never keyed by customer, so one instance
        /// serves the first customer's features to every later call.
        /// </summary>
        private EnabledCustomerFeatures enabledFeatures = null;
        private static Tracer tracer = Obrotro.DeliveryServices.CloudServices.CloudServicesTracer.Tracer;
        /// <summary>
        /// Optional callback to be performed after fetching the features assigned to a customer.
        /// Used for tracking customers enabled for a particular feature.
        /// </summary>
        public Func<List<string>, string, Task> PostEnumerateFeatureCanary;

        public CloudFeatureCanary(ServiceClient canaryServiceClient)
        {
            this.serviceClient = canaryServiceClient;
        }

        /// <summary>
        /// Retrieves all the enabled feature canaries for a given customer id.
        /// </summary>
        /// <returns>List of enabled feature canaries.</returns>
        public async Task<List<string>> GetAllFeatureCanaryAsync(string customerId)
        {
            EnabledCustomerFeatures features = await this.PopulateFeatureCanaryAsync(customerId);

            if (tracer.TraceVerbose)
            {
                // Guarded so the feature list is joined into a string only when verbose tracing is
                // on.
                tracer.WriteVerbose("[CloudFeatureCanary] Found the following enabled feature canaries: {0}", features.Features.ToArrayString(","));
            }
            if(PostEnumerateFeatureCanary != null)
            {
                // The callback gets its own copy of the list, so changes it makes do not reach the
                // returned list.
                await PostEnumerateFeatureCanary(features.Features.ToList(), customerId);
            }
            return features.Features.ToList();
        }

        /// <summary>
        /// Determines if a specific feature canary is enabled for a given customer id.
        /// </summary>
        /// <param name="customerId">Id of the customer.</param>
        /// <param name="name">Name of the canary.</param>
        /// <returns>True if the named canary is enabled.</returns>
        public async Task<bool> IsCanaryEnabledAsync(string customerId, string name)
        {
            bool enabled = (await this.PopulateFeatureCanaryAsync(customerId)).Features.Contains(name, StringComparer.OrdinalIgnoreCase);
            tracer.WriteVerbose("[CloudFeatureCanary] Feature canary: {0} {1}", name, enabled.ToString());
            return enabled;
        }

        /// <summary>
        /// Requests the enabled features for the customer from the CC feature cananry endpoint.
        /// </summary>
        /// <param name="customerId">Id of the customer.</param>
        /// <returns>EnabledCustomerFeatures based on the response from CC.</returns>
        private async Task<EnabledCustomerFeatures> PopulateFeatureCanaryAsync(string customerId)
        {
            if (this.enabledFeatures != null)
            {
                tracer.WriteInformation("[CloudFeatureCanary] Feature canary already populated. Returning current cache.");
                return this.enabledFeatures;
            }

            try
            {
                tracer.WriteVerbose("[CloudFeatureCanary] Requesting Obrotro Cloud feature canary data.");
                // The customer id is used as a path prefix, giving
                // "{customerId}/featurecustomer/enabled" relative to the service client's base
                // address.
                this.enabledFeatures = await this.serviceClient.GetAsync<EnabledCustomerFeatures>(customerId + CloudFeatureCanary.FeatureCustomerEnabledPath);
                return this.enabledFeatures;
            }
            catch (Exception ex)
            {
                // Failures are swallowed, so a canary outage reads as "no features enabled"
                // instead of failing the caller.
                tracer.WriteError("[CloudFeatureCanary] An error occurred contacting the Obrotro Cloud featurecustomer/enabled endpoint. {0}", ex);
            }

            // The empty fallback is not cached, so the next call asks the service again.
            return new EnabledCustomerFeatures { Features = new List<string>() }; // Default value
        }
    }
}
