/*
 * Reads control planes and customers from the hierarchical key/multi-value store through
 * HkmvClient, using paths under "controlplanes/". Customer lookups first resolve a control-plane
 * id: the client's configured ControlPlaneId wins, and a wildcard search over all control planes
 * runs only when it is unset and a customer id is given. Enumerations drop children that carry a
 * symbolic link target.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.RalveVan.Cloud.DataStore.Models;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        public async Task<IList<string>> EnumerateControlPlanesAsync(int limit = 1000)
        {
            var controlplanes = new List<string>();
            var resp = await HkmvClient.EnumerateAsync("controlplanes", limit, 0, 1);

            var obj = resp?.ToObject<HierarchicalKeyMultiValue>();
            if (obj != null && obj.Children != null)
            {
                foreach (var item in obj.Children)
                {
                    // Symbolic-link children are skipped, so only direct control planes are
                    // listed, each by its Self value.
                    if (String.IsNullOrEmpty(item.SymbolicLinkTarget))
                        controlplanes.Add(item.Self);
                }
            }

            return controlplanes;
        }

        public async Task<HierarchicalKeyMultiValue> GetCustomerAsync(string customerId)
        {
            // The control-plane id is resolved before the get, so a customer with no resolvable
            // control plane fails with GetControlPlaneIdAsync's exception.
            var resp = await HkmvClient.GetAsync($"controlplanes/{await GetControlPlaneIdAsync(customerId)}/customers/{customerId}", 100);

            return resp.ToObject<HierarchicalKeyMultiValue>();
        }

        public async Task<List<HierarchicalKeyMultiValue>> GetAllCustomersAsync(int limit = 1000)
        {
            var customers = new List<HierarchicalKeyMultiValue>();
            // No customer id is passed, so the path uses HkmvClient.ControlPlaneId as it stands.
            var resp = await HkmvClient.EnumerateAsync($"controlplanes/{await GetControlPlaneIdAsync()}/customers/", limit, 0, 2);

            var obj = resp?.ToObject<HierarchicalKeyMultiValue>();
            if (obj != null && obj.Children != null)
            {
                foreach (var item in obj.Children)
                {
                    if (String.IsNullOrEmpty(item.SymbolicLinkTarget))
                        customers.Add(item);
                }
            }

            return customers;
        }

        public async Task<string> GetControlPlaneIdAsync(string customerId = null)
        {
            // A configured id is returned even when a customer id is given, skipping the search.
            if (customerId == null || HkmvClient.ControlPlaneId != null)
            {
                return HkmvClient.ControlPlaneId;
            }

            // The wildcard matches the customer under every control plane; ExtractControlPlane
            // picks the id from those results.
            var kvs = await GetKeyValueWildAsync($"controlplanes/*/customers/{customerId}", 0, 100).ConfigureAwait(false);
            var controlplane = ExtractControlPlane(kvs);
            if (controlplane != null)
                return controlplane;
            // Reached when the search yields no control plane for this customer.
            throw new ArgumentNullException($"No ControlPlaneId initialized for hkmvclient for customer {customerId}");
        }
    }
}
