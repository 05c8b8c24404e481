/*
 * Returns feature settings as nested string dictionaries for the current customer, a given
 * customer, or the control plane with no customer. Each public method resolves an edition where
 * one is needed, then passes the customer id and edition to one shared merge routine. The
 * synchronous merge blocks on the asynchronous one, and the feature filter defaults to "*".
 */
namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public sealed partial class DataStoreClient : IDataStoreClient
    {


        #region Customer Features

        public Dictionary<string, Dictionary<string, string>> GetFeatures()
        {
            string edition = GetEdition();

            // Pairs the client's own CustomerId with the parameterless edition lookup.
            return this.GetMergedFeatures(this.HkmvClient.CustomerId, edition);
        }

        #endregion

        #region Customer Features for Add-on

        public Dictionary<string, Dictionary<string, string>> GetFeaturesForCust(string customerId)
        {
            string edition = GetEdition(customerId);

            return this.GetMergedFeatures(customerId, edition);
        }

        public async Task<Dictionary<string, Dictionary<string, string>>> GetFeaturesForCustAsync(string customerId)
        {
            string edition = await GetEditionAsync(customerId);

            // Passes "*" explicitly, the same filter the synchronous path gets by default.
            return await this.GetMergedFeaturesAsync(customerId, edition, "*");
        }

        #endregion

        #region Control Plane Features

        public Dictionary<string, Dictionary<string, string>> GetFeaturesForControlPlane(string edition = null)
        {
            // Customer id is always null here, and the edition stays null when the caller omits
            // it.
            return this.GetMergedFeatures(null, edition);
        }

        #endregion

        #region Common Features

        private Dictionary<string, Dictionary<string, string>> GetMergedFeatures(string customerId, string edition, string feature = "*")
        {
            // Result blocks the calling thread until the async merge finishes, and any failure
            // surfaces wrapped in an AggregateException.
            return this.GetMergedFeaturesAsync(customerId, edition, feature).Result;
        }

        #endregion
    }
}
