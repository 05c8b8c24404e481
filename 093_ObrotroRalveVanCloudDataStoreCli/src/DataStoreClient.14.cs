/*
 * Builds a customer's effective feature map by fetching control-plane, edition, customer-feature
 * and customer-canary keys in one bulk request, checking each key's status code, and merging the
 * three feature layers. The canary status read from the customer's keys is passed into the
 * filtering of both edition and control-plane features, so it has to be read before those layers
 * are built.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Obrotro.RalveVan.Cloud.DataStore.Models;
using Obrotro.RalveVan.Cloud.Profiles.Cwc;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        private async Task<Dictionary<string, Dictionary<string, string>>> GetMergedFeaturesAsync(string customerId,
            string edition,
            string feature = "*")
        {

            var controlPlaneId = await GetControlPlaneIdAsync(customerId);
            var cpkey = string.Format("controlplanes/{0}/features/{1}", controlPlaneId, feature).ToLowerInvariant();
            var editionkey = string.Format("controlplanes/{0}/editions/{1}/{2}", controlPlaneId, edition, feature).ToLowerInvariant();
            var customerFeaturekey = string.Format("controlplanes/{0}/customers/{1}/features/{2}", controlPlaneId, customerId, feature).ToLowerInvariant();
            var customerCanaryKey = string.Format("controlplanes/{0}/customers/{1}/canary", controlPlaneId, customerId).ToLowerInvariant();

            // All four keys go into a single bulk query, so one round trip serves every layer plus
            // the canary flag.
            var inputQueryParams = CreateBulkQueryParams(customerId, edition, cpkey, editionkey, customerFeaturekey, customerCanaryKey);
            dynamic response = await HkmvClient.BulkGetAsync(inputQueryParams, HierarchicalKeyMultiValueKeyOutputFormat.Default);
            var output = response?.ToObject<List<BulkQueryParamsResponse>>();
            // A null or empty response list counts as a failed call, not as "no features".
            if (output == null || !(output.Count > 0))
            {
                throw new Exception("DataStore.Client.GetMergedFeatures: HTTP REST BulkGet Call returned an invalid response");
            }

            // The first result must return 200. Any later result may also return 404, which lets a
            // missing edition or customer key count as an absent layer instead of an error.
            if (output[0].HttpStatusCode != 200)
            {
                throw new Exception(string.Format("DataStore.Client.GetMergedFeatures: HTTP REST Call for key {0} failed with StatusCode:{1}", output[0].Key, output[0].HttpStatusCode));
            }

            for (var index = 1; index < output.Count; index++)
            {
                if (output[index].HttpStatusCode != 200 && output[index].HttpStatusCode != 404)
                {
                    throw new Exception(string.Format("DataStore.Client.GetMergedFeatures: HTTP REST Call for key {0} failed with StatusCode:{1}", output[index].Key, output[index].HttpStatusCode));
                }
            }

            // These defaults stand in when customerId or edition is empty. Empty dictionaries
            // still go into the merge list in their layer positions.
            var canaryEnabled = Status.Default;
            var customerFeatures = new Dictionary<string, Dictionary<string, string>>();
            var editionFeatures = new Dictionary<string, Dictionary<string, string>>();
            // customerId is allocated when we call GetCustomerProfile, so it can never really be null in real scenarios, but we'll code
            // defensively here
            if (!string.IsNullOrEmpty(customerId))
            {
                // Get the Canary Status for this customer
                canaryEnabled = CustomerOption(output, customerCanaryKey);
                // Get the CustomerFeatures
                customerFeatures = CustomerFeatures(output, customerFeaturekey, feature);
            }

            if (!string.IsNullOrEmpty(edition))
            {
                // Get the Features for the customer's Edition
                editionFeatures = CanaryFeatures(output, editionkey, customerId, canaryEnabled, feature);
            }
            // Control-plane features are read whatever the customerId and edition are, and they
            // use the same canary status as the edition layer.
            var cpFeatures = CanaryFeatures(output, cpkey, customerId, canaryEnabled, feature);

            // The position of each dictionary in this list is the layer order handed to the merge.
            var inputDictionary = new List<Dictionary<string, Dictionary<string, string>>>();
            inputDictionary.Add(cpFeatures); //controlplane features
            inputDictionary.Add(editionFeatures); //edition features
            inputDictionary.Add(customerFeatures); //customer features

            return EffectiveFeatureMerge(inputDictionary);
        }

    }
}
