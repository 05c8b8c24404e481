/*
 * Reads soak test results and customer records from a hierarchical key store through HkmvClient,
 * converting each dynamic response into a HierarchicalKeyMultiValue. Soak test paths are keyed by
 * customer id alone, while customer paths sit under a control-plane id from GetControlPlaneId. The
 * synchronous methods make the same requests and block on Result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.RalveVan.Cloud.DataStore.Models;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        #region -- Public Methods --

        /// <summary>
        /// GetSoakTestResultsAsync
        /// </summary>
        /// <param name="customerId">customerId</param>
        /// <returns>Hierarchical key multi values</returns>
        public async Task<HierarchicalKeyMultiValue> GetSoakTestResultsAsync(string customerId)
        {
            dynamic result = await this.HkmvClient.GetAsync(
                string.Format("services/soaktest/{0}", customerId), 1, 0);

            // A null response yields null rather than throwing, since the null-conditional skips
            // ToObject.
            return result?.ToObject<HierarchicalKeyMultiValue>();
        }

        /// <summary>
        /// GetSoakTestResults
        /// </summary>
        /// <param name="customerId">customerId</param>
        /// <returns>Hierarchical key multi values</returns>
        public HierarchicalKeyMultiValue GetSoakTestResults(string customerId)
        {
            // Blocking on Result holds the calling thread until the request finishes, and a
            // failure surfaces wrapped in an AggregateException.
            dynamic result = this.HkmvClient.GetAsync(
                string.Format("services/soaktest/{0}", customerId), 1, 0).Result;

            return result?.ToObject<HierarchicalKeyMultiValue>();
        }

        /// <summary>
        /// EnumerateCustomers
        /// </summary>
        /// <param name="limit">Enumerate customer want to return</param>
        /// <returns>Customer id list</returns>
        public List<string> EnumerateCustomers(int limit = 1000)
        {
            List<string> customerIds = new List<string>();

            // GetControlPlaneId is given null because no single customer is in scope here, and
            // limit is passed straight to the enumeration request.
            dynamic result = this.HkmvClient.EnumerateAsync("controlplanes/" + GetControlPlaneId(null) + "/customers", limit, 0).Result;

            result = result?.ToObject<HierarchicalKeyMultiValue>();

            // A missing response or one without children leaves the list empty instead of
            // throwing.
            if (result?.Children != null)
            {
               foreach (var item in result.Children)
               {
                   // Symbolic-link children are skipped, so children A with no target and B with a
                   // target give just [A].
                   if (string.IsNullOrEmpty(item.SymbolicLinkTarget))
                   {
                       customerIds.Add(item.Self);
                   }
               }
            }

            return customerIds;
        }

        /// <summary>
        /// GetCustomer
        /// </summary>
        /// <param name="customerId">customerId</param>
        /// <returns>Hierarchical key multi values</returns>
        public HierarchicalKeyMultiValue GetCustomer(string customerId)
        {
            // Unlike the enumeration, this resolves the control-plane id from the requested
            // customer's id.
            dynamic result = this.HkmvClient.GetAsync(
                string.Format("controlplanes/{0}/customers/{1}", GetControlPlaneId(customerId), customerId), 100, 0).Result;

            return result?.ToObject<HierarchicalKeyMultiValue>();
        }
        #endregion
    }
}
