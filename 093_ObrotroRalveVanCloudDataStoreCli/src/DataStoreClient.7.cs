/*
 * Reads and writes control-plane entries through HkmvClient, addressing each entry by the path
 * "controlplanes/{controlplane}/{key}". Overloads that take no control plane fill in
 * HkmvClient.ControlPlaneId and forward to the fuller form. Reads turn the returned JSON into
 * HierarchicalKeyMultiValue, then either pass it through ConvertToDict or map its Values onto a
 * caller-chosen type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;
using Obrotro.RalveVan.Cloud.DataStore.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        public hkmv GetKeyValue(string controlplane, string key, int depth, int limit = 100)
        {
            string cp = $"controlplanes/{controlplane}/{key}";
            // The call blocks on .Result until the async get finishes; the offset is fixed at 0,
            // and depth sets how far below the key the response reaches.
            dynamic value = HkmvClient.GetAsync(cp, limit, 0, depth).Result;
            dynamic result = value == null ? null : value.ToObject<HierarchicalKeyMultiValue>();
            // A null response gives null here rather than an exception.
            if (result != null)
            {
                return ConvertToDict(result);
            }
            return null;
        }

        public Task<T> GetKeyValueAsync<T>(string key)
        {
            return GetKeyValueAsync<T>(HkmvClient.ControlPlaneId, key);
        }

        public async Task<T> GetKeyValueAsync<T>(string controlplane, string key)
        {
            string cp = $"controlplanes/{controlplane}/{key}";
            // Limit 100, offset 0 and depth 0 fetch the entry itself without its children.
            dynamic value = await HkmvClient.GetAsync(cp, 100, 0, 0);
            // An entry with no Values returns default(T), which is null for reference types and 0
            // for int.
            if (value != null && value.Values != null)
            {
                // Only the Values part is mapped onto T; the rest of the entry is discarded.
                return value.ToObject<HierarchicalKeyMultiValue>().Values.ToObject<T>();
            }
            return default(T);
        }

        public Task<hkmv> GetKeyValueAsync(string key)
        {
            // The entry itself (depth 0), with its values, as 130's cloud forms read a customer's state.
            return GetKeyValueAsync(key, 0);
        }

        public Task<hkmv> GetKeyValueAsync(string key, int depth, int limit = 100)
        {
            return GetKeyValueAsync(HkmvClient.ControlPlaneId, key, depth, limit);
        }

        public async Task<hkmv> GetKeyValueAsync(string controlplane, string key, int depth, int limit = 100)
        {
            HierarchicalKeyMultiValueClient hkmvClient = HkmvClient;
            string cp = $"controlplanes/{controlplane}/{key}";
            dynamic value = await hkmvClient.GetAsync(cp, limit, 0, depth);
            if (value != null)
            {
                return ConvertToDict(value.ToObject<HierarchicalKeyMultiValue>());
            }
            return null;
        }

        public Dictionary<string, dynamic> SetKeyValue(string key, dynamic data, string conditions = null, MergeArrayHandling mergeArrayHandling = MergeArrayHandling.Merge)
        {
            return SetKeyValue(HkmvClient.ControlPlaneId, key, data, conditions, mergeArrayHandling);
        }

        public Dictionary<string, dynamic> SetKeyValue(string controlplane, string key, dynamic data, string conditions = null, MergeArrayHandling mergeArrayHandling = MergeArrayHandling.Merge)
        {
            // Delegates to the generic form with T fixed to Dictionary<string, dynamic>.
            return SetKeyValue<Dictionary<string, dynamic>>(controlplane, key, data, conditions, mergeArrayHandling);
        }

        public T SetKeyValue<T>(string key, dynamic data, string conditions = null, MergeArrayHandling mergeArrayHandling = MergeArrayHandling.Merge)
        {
            // The conditions and mergeArrayHandling arguments pass through unchanged; arrays merge
            // unless the caller says otherwise.
            return SetKeyValue<T>(HkmvClient.ControlPlaneId, key, data, conditions, mergeArrayHandling);
        }
    }
}
