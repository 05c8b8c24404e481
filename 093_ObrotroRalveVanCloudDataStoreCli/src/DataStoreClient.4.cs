using Obrotro.RalveVan.Cloud.DataStore.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        /// <summary>
        ///     Return a list of all customers to a control plane. This uses the HKMV API's bulk fetch capabilities.
        /// </summary>
        /// <param name="limit"> Maximum number of customers to fetch</param>
        /// <returns> List of customers</returns>
        public List<HierarchicalKeyMultiValue> GetAllCustomers(int limit = 1000)
        {
            List<HierarchicalKeyMultiValue> customers = new List<HierarchicalKeyMultiValue>();
            // The enumeration is blocked on with .Result, so a failed request surfaces as an
            // AggregateException here. A null response or a node with no children yields an empty
            // list, never null. The limit caps how many entries the service returns, so customers
            // beyond it are silently left out.
            dynamic allCustomers = HkmvClient.EnumerateAsync($"controlplanes/{GetControlPlaneId()}/customers/", limit, 0, 2).Result?.ToObject<HierarchicalKeyMultiValue>();
            if (allCustomers?.Children != null)
            {
                foreach (var child in allCustomers.Children)
                {
                    // Children that carry a symbolic link target are skipped, so a customer
                    // reachable by a link is not counted twice; only entries with a null or empty
                    // target are returned.
                    if (string.IsNullOrEmpty(child.SymbolicLinkTarget))
                    {
                        customers.Add(child);
                    }
                }
            }
            return customers;
        }


        /// <summary>
        ///     List control plane Ids
        /// </summary>
        /// <param name="customerId"> Optional Customer ID </param>
        /// <returns> Control Plane ID </returns>
        public string GetControlPlaneId(string customerId = null)
        {
            // The lookup by customer runs only when a customer ID is given and the client has no
            // control plane ID of its own. Otherwise the client's value is returned as is, which
            // may be null when no customer ID is passed.
            if (customerId != null && HkmvClient.ControlPlaneId == null)
            {
                // The wildcard matches this customer under every control plane, and
                // ExtractControlPlane picks the ID out of the matched keys.
                string id = ExtractControlPlane(GetKeyValueWildAsync($"controlplanes/*/customers/{customerId}", 0, 100).Result);
                if (id != null)
                {
                    return id;
                }

                // Reaching here means the customer was found under no control plane.
                // ArgumentNullException is what callers receive for an unknown customer, not a
                // lookup-specific exception.
                throw new ArgumentNullException($"No ControlPlaneId initialized for hkmvclient for customer {customerId}");
            }

            return HkmvClient.ControlPlaneId;
        }

        /// <summary>
        ///     Gets service bus connection string
        /// </summary>
        /// <returns> Service bus connection string</returns>
        public string GetServiceBusConnectionString()
        {
            // Null when the service returns no service bus connection record; indexing on the
            // result is guarded by the null-conditional operator.
            return HkmvClient.GetServiceBusConnection()?["connectionString"];
        }

        /// <summary>
        ///     Pings the service
        /// </summary>
        /// <returns> Ping result </returns>
        public string Ping()
        {
            return HkmvClient.Ping();
        }

        /// <summary>
        /// Returns key/values from the VPC node.
        /// </summary>
        /// <returns></returns>
        public Task<Dictionary<string, string>> GetVpcAsync()
        {
            // The VPC node is read with a deeper fetch (2) than the other control plane nodes,
            // which use 1.
            return GetControlPlaneValuesAsync("vpc", 2);
        }

        /// <summary>
        ///     Returns key/values from the Amazon node.
        /// </summary>
        /// <returns></returns>
        public Task<Dictionary<string, string>> GetAmazonAsync()
        {
            return GetControlPlaneValuesAsync("amazon", 1);
        }

        /// <summary>
        ///     Returns key/values from the ad node.
        /// </summary>
        /// <returns></returns>
        public Task<Dictionary<string, string>> GetAdAsync()
        {
            return GetControlPlaneValuesAsync("ad", 1);
        }

        /// <summary>
        ///     Returns key/values from the netscaler node.
        /// </summary>
        /// <returns></returns>
        public Task<Dictionary<string, string>> GetNetScalerAsync()
        {
            //This is a control plane key/value.
            return GetControlPlaneValuesAsync("netscaler", 1);
        }

        /// <summary>
        ///     Returns key/values from the bastion node.
        /// </summary>
        /// <returns></returns>
        public Task<Dictionary<string, string>> GetBastionAsync()
        {
            return GetControlPlaneValuesAsync("bastion", 1);
        }

        /// <summary>
        ///     Returns all databases and their connection info.
        /// </summary>
        /// <returns> JSON object indicating all database records </returns>
        public Task<hkmv> GetDatabasesAsync()
        {
            // Depth 2 and a limit of 100 mean only the first 100 database records, with one level
            // of children each, come back.
            return GetKeyValueAsync("databases", 2,
                100);
        }

        /// <summary>
        ///     Returns database information for a given customer.
        /// </summary>
        /// <param name="customerId"> Customer Id </param>
        /// <returns> JSON object describing database </returns>
        public Task<hkmv> GetDatabaseForCustomerAsync(string customerId)
        {
            // The customer's primary database is read from the customer path with the same depth
            // and limit as the full database list.
            return GetKeyValueAsync($"customers/{customerId}/primarydb", 2,
                100);
        }

        /// <summary>
        ///     Get database with credentials
        /// </summary>
        /// <param name="dbname"> DB Name </param>
        /// <returns> DB Credentials </returns>
        public Task<Dictionary<string, string>> GetDatabaseCredentialsAsync(string dbname)
        {
            return GetKeyValueAsync<Dictionary<string, string>>($"databases/{dbname}/credentials");
        }

        /// <summary>
        ///     Get customer's database with credentials
        /// </summary>
        /// <param name="customerId"> Customer ID </param>
        /// <returns> DB Credentials </returns>
        public Task<Dictionary<string, string>> GetDatabaseCredentialsForCustomerAsync(string customerId)
        {
            return GetKeyValueAsync<Dictionary<string, string>>($"customers/{customerId}/primarydb/credentials");
        }

        /// <summary>
        ///     Returns all items of type Service Values
        /// </summary>
        /// <returns> Service values </returns>
        public Task<Dictionary<string, object>> GetResourceProviderAsync()
        {
            return GetServiceValuesAsync("resourceprovider", 1);
        }

        /// <summary>
        ///     Returns all items of type Service Values
        /// </summary>
        /// <returns> Service values </returns>
        public Task<Dictionary<string, object>> GetConfigServiceAsync()
        {
            return GetServiceValuesAsync("configservice", 1);
        }

        /// <summary>
        ///     Returns all items of type Service Values
        /// </summary>
        /// <returns> Service values </returns>
        public Task<Dictionary<string, object>> GetRdsAsync()
        {
            return GetServiceValuesAsync("rds", 1);
        }

        /// <summary>
        ///     Returns all items of type Service Values
        /// </summary>
        /// <returns> Service values </returns>
        public Task<Dictionary<string, object>> GetCwcAsync()
        {
            return GetServiceValuesAsync("cwc", 1);
        }

        /// <summary>
        /// Retrieves the provisioning data for a customer
        /// </summary>
        /// <param name="customerId">The customer ID</param>
        /// <returns>The dictionary containing the provisioning data for the customer</returns>
        public async Task<Dictionary<string, string>> GetProvisioningDataForCustomerAsync(string customerId)
        {
            // The control plane ID is resolved from the customer first, so this works even when
            // the client was created without a control plane ID. A missing record gives null
            // rather than an empty dictionary.
            dynamic result = await HkmvClient.GetAsync($"controlplanes/{await GetControlPlaneIdAsync(customerId)}/customers/{customerId}/provisioning", 100, 0, 1);
            return result?.Values.ToObject<Dictionary<string, string>>();
        }

        /// <summary>
        /// Sets the provisioning data for a customer
        /// </summary>
        /// <param name="customerId">The customer ID</param>
        /// <param name="data">The provisioning data</param>
        /// <returns>The provisioning data for the customer that has been set</returns>
        public async Task<Dictionary<string, string>> SetProvisioningDataForCustomerAsync(string customerId, Dictionary<string, string> data)
        {
            // Conditions is null, so the patch is applied without a precondition and the last
            // writer wins.
            var patchdata = new PatchValueAndConditionsParams
            {
                Values = JToken.FromObject(data),
                Conditions = null
            };

            // The data is merged into the existing provisioning node rather than replacing it.
            // Keys not present in data keep their stored values, and the merged node is returned.
            dynamic result = await HkmvClient.PatchAsync($"controlplanes/{await GetControlPlaneIdAsync(customerId)}/customers/{customerId}/provisioning", patchdata, MergeArrayHandling.Merge);
            return result?.Values.ToObject<Dictionary<string, string>>();
        }

        /// <summary>
        /// Retrieves the ptah data for a customer
        /// </summary>
        /// <param name="customerId">The customer ID</param>
        /// <returns>The dictionary containing the ptah data for the customer</returns>
        public async Task<Dictionary<string, string>> GetPtahDataForCustomerAsync(string customerId)
        {
            // The ptah data is a child of the provisioning node. It is fetched separately because
            // the provisioning read uses depth 1 and returns only that node's own values.
            dynamic result = await HkmvClient.GetAsync($"controlplanes/{await GetControlPlaneIdAsync(customerId)}/customers/{customerId}/provisioning/ptah", 100, 0, 1);
            return result?.Values.ToObject<Dictionary<string, string>>();
        }
    }
}
