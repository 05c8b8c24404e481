namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    using Obrotro.RalveVan.Cloud.DataStore.Models;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;


    /// <summary>
    /// The DataStore Client
    /// </summary>
    /// <seealso cref="Obrotro.RalveVan.Cloud.DataStore.Client.IDataStoreClient" />
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        //  PTAH

        /// <summary>
        /// Sets the ptah data for customer asynchronous.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public async Task<Dictionary<string, string>> SetPtahDataForCustomerAsync(string customerId, Dictionary<string, string> data)
        {
            // Only values are sent. A null Conditions means the patch is applied without any
            // precondition on the stored state.
            var patchdata = new PatchValueAndConditionsParams()
            {
                Values = JToken.FromObject(data),
                Conditions = null
            };

            // The control plane id is looked up for the customer before the patch path is built,
            // which costs one extra await.
            var response = await HkmvClient.PatchAsync($"controlplanes/{await GetControlPlaneIdAsync(customerId)}/customers/{customerId}/provisioning/ptah", patchdata);

            // A null response yields null instead of throwing.
            return response?.Values.ToObject<Dictionary<string, string>>();
        }

        //  ConfigServices

        /// <summary>
        /// Gets the vpc.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetVpc()
        {
            // The vpc section is read two levels deep, while the other control plane sections are
            // read one level deep.
            return GetControlPlaneValues("vpc", 2);
        }

        /// <summary>
        /// Gets the amazon.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetAmazon()
        {
            return GetControlPlaneValues("amazon", 1);
        }

        /// <summary>
        /// Gets the ad.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetAd()
        {
            return GetControlPlaneValues("ad", 1);
        }

        /// <summary>
        /// Gets the net scaler.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetNetScaler()
        {
            return GetControlPlaneValues("netscaler", 1);
        }

        /// <summary>
        /// Gets the bastion.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetBastion()
        {
            return GetControlPlaneValues("bastion", 1);
        }

        //  Databases

        /// <summary>
        /// Gets the databases.
        /// </summary>
        /// <returns></returns>
        public hkmv GetDatabases()
        {
            // Depth 2 returns each database and one further level beneath it. At most 100 children
            // are returned.
            return GetKeyValue("databases", depth: 2, limit: 100);
        }

        /// <summary>
        /// Gets the database for customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        public hkmv GetDatabaseForCustomer(string customerId)
        {
            return GetKeyValue($"customers/{customerId}/primarydb", depth: 2, limit: 100);
        }

        /// <summary>
        /// Gets the database credentials.
        /// </summary>
        /// <param name="dbname">The dbname.</param>
        /// <returns></returns>
        public Dictionary<string, string> GetDatabaseCredentials(string dbname)
        {
            return GetKeyValue<Dictionary<string, string>>($"databases/{dbname}/credentials");
        }

        /// <summary>
        /// Gets the database credentials for customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        public Dictionary<string, string> GetDatabaseCredentialsForCustomer(string customerId)
        {
            return GetKeyValue<Dictionary<string, string>>($"customers/{customerId}/primarydb/credentials");
        }

        /// <summary>
        /// Gets the database connection.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="server">if set to <c>true</c> [server].</param>
        /// <returns></returns>
        public string GetDatabaseConnection(string customerId, bool server = false)
        {
            // Blocks on the async version. Calling this from a context with a synchronization
            // context can deadlock.
            return GetDatabaseConnectionAsync(customerId, server).Result;
        }

        /// <summary>
        /// Gets the database connection asynchronous.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="server">if set to <c>true</c> [server].</param>
        /// <returns></returns>
        public async Task<string> GetDatabaseConnectionAsync(string customerId, bool server = false)
        {
            var pdb = await GetDatabaseForCustomerAsync(customerId);
            if (pdb != null)
            {
                var info = pdb.Children.FirstOrDefault(i => i.Self == "instance");
                // Takes the first child named "instance" and reads its "name" value as the server
                // name; if no such child exists, info is null and this line throws
                // NullReferenceException.
                var dbinstance = info.Values["name"].ToObject<string>();

                if (server)
                {
                    // The credentials location is built from the instance's link target by
                    // replacing "/info" with "/credentials". This assumes the link target ends in
                    // an "/info" segment.
                    var credloc = info.SymbolicLinkTarget.Replace("/info", "/credentials");
                    // Cuts the path so it starts at the "dbinstances" segment. The +1 drops the
                    // leading slash. If "/dbinstances" is absent, IndexOf returns -1 and the whole
                    // path, including its leading character, is kept.
                    var dbservloc = credloc.Substring(credloc.IndexOf("/dbinstances") + 1);
                    var creds = await GetKeyValueAsync<Dictionary<string, string>>(dbservloc);

                    var dbusername = creds["username"];
                    var dbpassword = creds["password"];

                    // Server mode omits Initial Catalog, so the connection string targets the
                    // server rather than one database.
                    return $"Server={dbinstance};User Id={dbusername};Password={dbpassword}";
                }
                else
                {
                    // The database name is the last segment of the primarydb link target. For
                    // example, "x/databases/sales" yields "sales".
                    var dbname = pdb.SymbolicLinkTarget.Split('/');
                    string database = dbname[dbname.Length - 1];

                    // In database mode the credentials come from the "credentials" child already
                    // fetched with the primarydb tree, so no second request is made. Server mode
                    // makes an extra fetch under dbinstances instead.
                    var creds = pdb.Children.FirstOrDefault(i => i.Self == "credentials");
                    var dbusername = creds.Values["username"];
                    var dbpassword = creds.Values["password"];

                    return $"Server={dbinstance};Initial Catalog={database};User Id={dbusername};Password={dbpassword}";
                }
            }
            // Returns null only when the customer has no primarydb entry. Missing children or
            // missing keys throw instead.
            return null;
        }

        /// <summary>
        /// Gets the DDCs for customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        public DDCList GetDDCsForCustomer(string customerId = null)
        {
            return GetDDCsForCustomerAsync(customerId).Result;
        }

        /// <summary>
        /// Gets the DDCs for customer asynchronous.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">
        /// No customerId specified
        /// or
        /// No domainName found for ddcs
        /// </exception>
        public async Task<DDCList> GetDDCsForCustomerAsync(string customerId = null)
        {
            if (string.IsNullOrEmpty(customerId))
            {
                // An empty or null customerId falls back to the customer bound to HkmvClient. An
                // ArgumentNullException is thrown only when neither is set.
                if (!string.IsNullOrEmpty(HkmvClient.CustomerId))
                {
                    customerId = HkmvClient.CustomerId;
                }
                else
                {
                    throw new ArgumentNullException("No customerId specified");
                }
            }

            var ddcList = new DDCList();

            // Depth 1 fetches the ddcs node plus its direct children, one per controller. The
            // limit of 100 caps how many children are returned.
            var result = await GetKeyValueAsync($"customers/{customerId}/ddcs", depth: 1, limit: 100);
            // When the ddcs key is missing or has no values, an empty DDCList is returned with no
            // revision, hostname or instances set. This case does not throw.
            if (result?.Values != null)
            {
                ddcList.Revision = result.Revision;
                ddcList.LastModified = result.LastModified;
                var domain = default(string);
                var ddcattribs = result.Values.ToObject<Dictionary<string, string>>();
                // A ddcs node that has values but no domainName is treated as an error, not as an
                // empty list.
                if (ddcattribs.TryGetValue("domainName", out domain))
                {
                    // The FQDN is the customer id prefixed to the domain. For example, customer
                    // "c1" and domain "example.net" give "c1.example.net".
                    ddcList.HostnameFqdn = $"{customerId}.{domain}";
                    // Each child's Self name becomes the dictionary key, and a child without
                    // values maps to null. Duplicate Self names would make ToDictionary throw.
                    ddcList.Instances = result.Children.ToDictionary(x => x.Self, x => x.Values?.ToObject<DDC>());
                }
                else
                {
                    throw new ArgumentNullException("No domainName found for ddcs");
                }
            }

            return ddcList;
        }

        //  Services

        /// <summary>
        /// Gets the resource provider.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetResourceProvider()
        {
            return GetServiceValues("resourceprovider", 1);
        }

        /// <summary>
        /// Gets the configuration service.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetConfigService()
        {
            return GetServiceValues("configservice", 1);
        }

        /// <summary>
        /// Gets the RDS.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetRds()
        {
            return GetServiceValues("rds", 1);
        }

        /// <summary>
        /// Gets the CWC.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetCwc()
        {
            return GetServiceValues("cwc", 1);
        }


        /// <summary>
        /// Gets the control plane metadata.
        /// </summary>
        /// <returns>Returns control plane metadata</returns>
        public Dictionary<string, Dictionary<string, object>> GetControlPlaneMetadata()
        {
            var metadata = new Dictionary<string, Dictionary<string, object>>();

            // Uses the client's own control plane, with a trailing slash so each relative key can
            // be appended directly.
            var cp = $"controlplanes/{GetControlPlaneId()}/";

            //  The list of keys to query
            List<BulkQueryParams> keys = new List<BulkQueryParams>
            {
                new BulkQueryParams() { Key = cp + "ad", Depth = 2 },
                new BulkQueryParams() { Key = cp + "netscaler", Depth = 2 },
                new BulkQueryParams() { Key = cp + "bastion", Depth = 2 },
                new BulkQueryParams() { Key = cp + "amazon", Depth = 1 },
                new BulkQueryParams() { Key = cp + "vpc", Depth = 2 },
                new BulkQueryParams() { Key = cp + "services/ptah", Depth = 1 },
                new BulkQueryParams() { Key = cp + "services/resourceprovider", Depth = 1 },
                new BulkQueryParams() { Key = cp + "services/configservice", Depth = 1 }
            };

            // Blocks on the async bulk call. All eight keys are fetched in one request instead of
            // one round trip per section.
            var bulkresult = HkmvClient.BulkGetAsync(keys).Result;
            if (bulkresult != null)
            {
                foreach (var item in bulkresult)
                {
                    // Entries with no result are skipped, so the returned dictionary can hold
                    // fewer than eight sections.
                    if (item.Result != null)
                    {
                        // Keyed by each result's Self name. Two results with the same Self would
                        // make Add throw ArgumentException.
                        metadata.Add(item.Result.Self, item.Result.Values.ToObject<Dictionary<string, object>>());
                    }
                }
            }
            return metadata;

        }

        /// <summary>
        /// Gets the provisioning data for customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        public Dictionary<string, string> GetProvisioningDataForCustomer(string customerId)
        {
            // The control plane is resolved from the customer id, not from the client's default
            // control plane.
            return GetKeyValueAsync<Dictionary<string, string>>(GetControlPlaneId(customerId), $"customers/{customerId}/provisioning").Result;
        }

        /// <summary>
        /// Sets the provisioning data for customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public Dictionary<string, string> SetProvisioningDataForCustomer(string customerId, Dictionary<string, string> data)
        {
            // MergeArrayHandling.Merge tells the write to merge the given keys into existing
            // provisioning data. Passing null means no conditions are applied to the write.
            return SetKeyValueAsync<Dictionary<string, string>>(GetControlPlaneId(customerId), $"customers/{customerId}/provisioning", data, null, MergeArrayHandling.Merge).Result;
        }

        /// <summary>
        /// Gets the ptah data for customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns></returns>
        public Dictionary<string, string> GetPtahDataForCustomer(string customerId)
        {
            return GetKeyValueAsync<Dictionary<string, string>>(GetControlPlaneId(customerId), $"customers/{customerId}/provisioning/ptah").Result;
        }

        /// <summary>
        /// Sets the ptah data for customer.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public Dictionary<string, string> SetPtahDataForCustomer(string customerId, Dictionary<string, string> data)
        {
            return SetKeyValueAsync<Dictionary<string, string>>(GetControlPlaneId(customerId), $"customers/{customerId}/provisioning/ptah", data, null, MergeArrayHandling.Merge).Result;
        }

        /// <summary>
        /// Asynchronous operation to get the secret for a hierarchical key value (async).
        /// </summary>
        /// <param name="controlplane">The control plane.</param>
        /// <param name="key">The key.</param>
        /// <param name="secretName">Name of the secret.</param>
        /// <returns>A hierarchical key value.</returns>
        public Task<HierarchicalKeyMultiValueSecret> GetKeySecretAsync(string controlplane, string key, string secretName)
        {
            return this.HkmvClient.GetSecretAsync($"controlplanes/{controlplane}/{key}", secretName);
        }

        /// <summary>
        /// Asynchronous operation to return an IList of secret names
        /// under the given key below the directory for the specified
        /// control plane. The skip and limit parameters specify the
        /// starting point in that list and the number of secret names
        /// returned.
        /// </summary>
        /// <param name="controlplane">The control plane.</param>
        /// <param name="key">The key.</param>
        /// <param name="skip">The skip.</param>
        /// <param name="limit">The limit.</param>
        /// <returns>An Ilist of secret names.</returns>
        public Task<IList<HierarchicalKeyMultiValueSecret>> GetKeySecretsAsync(string controlplane, string key, int skip, int limit)
        {
            return this.HkmvClient.GetSecretsAsync($"controlplanes/{controlplane}/{key}", skip, limit);
        }

    }
}
