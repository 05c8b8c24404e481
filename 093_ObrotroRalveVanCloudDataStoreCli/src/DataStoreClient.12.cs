using Obrotro.RalveVan.Cloud.DataStore;
using Obrotro.RalveVan.Cloud.DataStore.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    /// <summary>
    /// Client for accessing the Datastore service
    /// </summary>
    public sealed partial class DataStoreClient : IDataStoreClient
    {

        #region Public Methods and Operators

        /// <summary>
        /// Get the customer service profile for the specified customer
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <returns>The customer service profile, synchronously</returns>
        /// <seealso cref="GetCustomerServiceProfileAsync"/>
        /// <seealso cref="SetCustomerServiceProfile"/>
        /// <seealso cref="SetCustomerServiceProfileAsync"/>
        public CustomerServiceProfile GetCustomerServiceProfile(string customerId)
        {
            // A null or empty id returns null before any store call, so callers must handle a null
            // profile.
            if (string.IsNullOrEmpty(customerId))
            {
                return null;
            }

            // The trailing slash makes the read target the licensing key itself, for example
            // controlplanes/cp1/customers/c1/licensing/.
            string path = string.Format("controlplanes/{0}/customers/{1}/licensing/", GetControlPlaneId(customerId), customerId);
            // Blocks on the asynchronous call; a failure surfaces wrapped in an AggregateException
            // rather than the original exception.
            var values = HkmvClient.GetAsync(path).Result;
            // Null store results or values give a null profile instead of throwing.
            dynamic resource = values?.Values?.ToObject<CustomerServiceProfile>();

            return resource;
        }

        /// <summary>
        /// Get the customer service profile for the specified customer
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <returns>A task with the customer service profile</returns>
        /// <seealso cref="GetCustomerServiceProfile"/>
        /// <seealso cref="SetCustomerServiceProfile"/>
        /// <seealso cref="SetCustomerServiceProfileAsync"/>
        public async Task<CustomerServiceProfile> GetCustomerServiceProfileAsync(string customerId)
        {
            // A null or empty id returns null before any store call, so callers must handle a null
            // profile.
            if (string.IsNullOrEmpty(customerId))
            {
                return null;
            }

            string path = string.Format("controlplanes/{0}/customers/{1}/licensing/", await GetControlPlaneIdAsync(customerId), customerId);
            var result = await HkmvClient.GetAsync(path);
            dynamic srvcProfile = result?.Values?.ToObject<CustomerServiceProfile>();

            return srvcProfile;
        }

        /// <summary>
        /// Set a customer service profile for the specified customer
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <param name="preApproved">
        /// An indicator whether the customer has been preapproved for pay-per-use services like controlplane
        /// </param>
        /// <returns>The set customer service profile, synchronously</returns>
        /// <seealso cref="GetCustomerServiceProfile"/>
        /// <seealso cref="GetCustomerServiceProfileAsync"/>
        /// <seealso cref="SetCustomerServiceProfileAsync"/>
        public CustomerServiceProfile SetCustomerServiceProfile(string customerId, bool preApproved)
        {
            // Only PreApproved is sent; with the merge patch, other licensing values such as
            // Edition are left in the stored profile.
            Dictionary<string, bool> data = new Dictionary<string, bool>() { { "PreApproved", preApproved } };
            PatchValueAndConditionsParams patchdata = new PatchValueAndConditionsParams()
            {
                Values = JToken.FromObject(data),
                Conditions = null
            };

            // The write path has no trailing slash, unlike the read path, and customerId is not
            // checked for null or empty before use.
            string keyPath = string.Format("controlplanes/{0}/customers/{1}/licensing", GetControlPlaneId(customerId), customerId);
            var resource = HkmvClient.PatchAsync(keyPath, patchdata, MergeArrayHandling.Merge, HierarchicalKeyMultiValueKeyOutputFormat.Values).Result;

            // A null patch result is treated as the licensing key not existing yet, so the same
            // data is written with a plain set to create it.
            if (resource == null)
            {
                resource = HkmvClient.SetAsync(keyPath, data, false, HierarchicalKeyMultiValueKeyOutputFormat.Values).Result;
            }

            dynamic csp = resource?.Values?.ToObject<CustomerServiceProfile>();
            return csp;
        }

        /// <summary>
        /// Set a customer service profile for the specified customer
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <param name="preApproved">
        /// An indicator whether the customer has been preapproved for pay per use services like controlplane
        /// </param>
        /// <returns>A task with the set customer service profile</returns>
        /// <seealso cref="GetCustomerServiceProfile"/>
        /// <seealso cref="GetCustomerServiceProfileAsync"/>
        /// <seealso cref="SetCustomerServiceProfile"/>
        public async Task<CustomerServiceProfile> SetCustomerServiceProfileAsync(string customerId, bool preApproved)
        {
            Dictionary<string, bool> data = new Dictionary<string, bool>() { { "PreApproved", preApproved } };
            PatchValueAndConditionsParams patchdata = new PatchValueAndConditionsParams()
            {
                Values = JToken.FromObject(data),
                Conditions = null
            };

            string keyPath = string.Format("controlplanes/{0}/customers/{1}/licensing", await GetControlPlaneIdAsync(customerId), customerId);
            var resource = await HkmvClient.PatchAsync(keyPath, patchdata, MergeArrayHandling.Merge, HierarchicalKeyMultiValueKeyOutputFormat.Values);

            // A null patch result is treated as the licensing key not existing yet, so the same
            // data is written with a plain set to create it.
            if (resource == null)
            {
                resource = await HkmvClient.SetAsync(keyPath, data, false, HierarchicalKeyMultiValueKeyOutputFormat.Values);
            }

            dynamic csp = resource?.Values?.ToObject<CustomerServiceProfile>();
            return csp;
        }

        /// <summary>
        /// Get the service edition for the specified customer
        /// </summary>
        /// <returns>The service edition, synchronously</returns>
        /// <seealso cref="GetEditionAsync"/>
        public string GetEdition()
        {
            // The edition is fetched only when the cached value is an empty string; a null cache
            // is returned as null and a non-empty one is reused without another lookup.
            if (_edition != null && _edition.Length == 0)
            {
                _edition = GetEdition(HkmvClient.CustomerId);
            }

            return _edition;
        }

        /// <summary>
        /// Get the service edition for the specified customer
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <returns>The service edition, synchronously</returns>
        /// <seealso cref="GetEditionAsync"/>
        public string GetEdition(string customerId)
        {
            if (string.IsNullOrEmpty(customerId))
            {
                return null;
            }

            string path = string.Format("controlplanes/{0}/customers/{1}/licensing/", GetControlPlaneId(customerId), customerId);
            var value = HkmvClient.GetAsync(path).Result;

            // Indexing the dictionary throws KeyNotFoundException when the stored licensing values
            // have no Edition entry; a missing key or empty values yields null instead.
            return value?.Values?.ToObject<Dictionary<string, string>>()["Edition"];
        }

        /// <summary>
        /// Get the service edition for the specified customer
        /// </summary>
        /// <returns>A task with the service edition</returns>
        /// <seealso cref="GetEdition"/>
        public async Task<string> GetEditionAsync()
        {
            // The edition is fetched only when the cached value is an empty string; null stays
            // null and a non-empty value is reused, so a stored edition is read at most once per
            // instance.
            if (_edition != null && _edition.Length == 0)
            {
                _edition = await GetEditionAsync(HkmvClient.CustomerId);
            }

            return _edition;
        }

        /// <summary>
        /// Get the service edition for the specified customer
        /// </summary>
        /// <param name="customerId">The customer id</param>
        /// <returns>A task with the service edition</returns>
        /// <seealso cref="GetEdition"/>
        public async Task<string> GetEditionAsync(string customerId)
        {
            // There is no empty-customer guard here, unlike the synchronous overload, so a null or
            // empty id still reaches the control plane lookup and the store.
            string path = string.Format("controlplanes/{0}/customers/{1}/licensing/", await GetControlPlaneIdAsync(customerId), customerId);
            var result = await HkmvClient.GetAsync(path);

            // Indexing the dictionary throws KeyNotFoundException when the stored licensing values
            // have no Edition entry; a missing key or empty values yields null instead.
            return result?.Values?.ToObject<Dictionary<string, string>>()["Edition"];
        }

        /// <summary>
        /// Gets the merged effectively applicable feature values w.r.t. specified feature, service edition,
        /// documental feature etc
        /// </summary>
        /// <param name="feature">Optional feature. If not specified, the features are not merged effectively</param>
        /// <returns>A dictionary object as a feature summary. </returns>
        public Dictionary<string, string> GetFeature(string feature)
        {
            string edition = GetEdition();
            Dictionary<string, Dictionary<string, string>> features = GetMergedFeatures(HkmvClient.CustomerId, edition, feature);
            // An empty result means no merged features were found, and null is returned; a
            // non-empty result without an entry for this feature throws KeyNotFoundException.
            if (features.Count <= 0)
            {
                return null;
            }

            return features[feature];
        }

        /// <summary>
        /// Gets the merged effectively applicable feature values w.r.t. specified feature, service edition,
        /// documental feature etc
        /// </summary>
        /// <param name="feature">Optional feature. If not specified, the features are not merged effectively</param>
        /// <returns>A dictionary object as a feature summary.</returns>
        public async Task<Dictionary<string, string>> GetFeatureAsync(string feature)
        {
            string edition = await GetEditionAsync();
            Dictionary<string, Dictionary<string, string>> features = await GetMergedFeaturesAsync(HkmvClient.CustomerId, edition, feature);
            // An empty result yields null; a non-empty result without an entry for this feature
            // throws KeyNotFoundException.
            return features.Count > 0 ? features[feature] : null;
        }

        #endregion Public Methods and Operators
    }
}
