/*
 * Fetches the current customer's admin customer keys from the control plane and returns
 * credentials built from the first child entry whose VirtualSiteId matches the given id, or an
 * unfilled CWCCredentials when nothing matches.
 */
using Obrotro.RalveVan.Cloud.DataStore.Models;
using Obrotro.RalveVan.Cloud.Profiles.Cwc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        public CWCCredentials GetAdminCredentialsForVirtualSiteId(Guid virtualSiteId)
        {
            var retVal = new CWCCredentials();

            // Result blocks the calling thread until the request finishes.
            var data = HkmvClient.GetAsync(string.Format(
                "controlplanes/{0}/customers/{1}/services/xaexpress/admincustomerkeys",
                GetControlPlaneId(),
                HkmvClient.CustomerId)).Result;

            if (data != null && data.Children != null)
            {
                foreach (dynamic child in data.Children)
                {
                    // Each child's Values are read as string pairs, so the key checks below run on
                    // plain strings.
                    var keys = child.Values.ToObject<Dictionary<string, string>>();

                    // && short-circuits, so the Guid is parsed only when VirtualSiteId exists; a
                    // malformed value throws FormatException.
                    if (keys.ContainsKey("VirtualSiteId") &&
                        new Guid(keys["VirtualSiteId"]) == virtualSiteId &&
                        keys.ContainsKey("InstanceId") &&
                        keys.ContainsKey("ServiceName") &&
                        keys.ContainsKey("PrivateKey"))
                    {
                        // CustomerId comes from the child's Self, not from its values.
                        retVal.CustomerId = child.Self;
                        retVal.InstanceId = keys["InstanceId"];
                        retVal.ServiceName = keys["ServiceName"];
                        retVal.ServiceKey = keys["PrivateKey"];
                        // Stopping here keeps the first match.
                        break;
                    }
                }
            }

            // If the request returns nothing, has no Children, or no child matches, the object
            // comes back with no fields set.
            return retVal;
        }
    }
}
