/*
 * Writes, deletes and aliases keys under the path "controlplanes/{id}/{key}" through HkmvClient.
 * Each set first sends a patch carrying the caller's conditions and merge handling, and sends a
 * plain set only when that patch returns null. The Values token of the reply is converted to the
 * type the caller asks for. Synchronous methods block on the async client calls with .Result,
 * while the async ones await them; delete and alias methods look up the control plane through
 * GetControlPlaneId.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.RalveVan.Cloud.DataStore.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
#pragma warning disable 1998

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        public T SetKeyValue<T>(
            string controlplane,
            string key,
            object data,
            string conditions = null,
            MergeArrayHandling mergeArrayHandling = MergeArrayHandling.Merge)
        {
            // The data is turned into a JToken before any request, so data that cannot be
            // serialized throws before anything is sent.
            var patchParams = new PatchValueAndConditionsParams()
            {
                Values = JToken.FromObject(data),
                Conditions = conditions,
            };

            dynamic result = HkmvClient.PatchAsync(
                $"controlplanes/{controlplane}/{key}", 
                patchParams, 
                mergeArrayHandling).Result;

            // A null patch result leads to a plain set of the raw data, which sends neither the
            // conditions nor the merge handling.
            if (result == null)
            {
                result = HkmvClient.SetAsync(
                    $"controlplanes/{controlplane}/{key}",
                    data).Result;
            }

            // Yields default(T) when there is no result or it has no Values, such as 0 when T is
            // int.
            return result?.Values != null ? result.Values.ToObject<T>() : default(T);
        }

        public Task<T> SetKeyValueAsync<T>(
            string key,
            object data,
            string conditions = null,
            MergeArrayHandling mergeArrayHandling = MergeArrayHandling.Merge)
        {
            // This overload uses HkmvClient.ControlPlaneId, not GetControlPlaneId as the delete
            // methods do.
            return SetKeyValueAsync<T>(HkmvClient.ControlPlaneId, key, data, conditions, mergeArrayHandling);
        }

        public async Task<T> SetKeyValueAsync<T>(
            string controlplane,
            string key,
            object data,
            string conditions = null,
            MergeArrayHandling mergeArrayHandling = MergeArrayHandling.Merge)
        {
            var patchParams = new PatchValueAndConditionsParams()
            {
                Values = JToken.FromObject(data),
                Conditions = conditions,
            };

            dynamic result = await HkmvClient.PatchAsync(
                $"controlplanes/{controlplane}/{key}", 
                patchParams, 
                mergeArrayHandling);

            if (result == null)
            {
                result = await HkmvClient.SetAsync(
                    $"controlplanes/{controlplane}/{key}",
                    data);
            }

            return result?.Values.ToObject<T>();
        }

        public Dictionary<string,object> DeleteKey(
            string key,
            bool recursive)
        {
            dynamic result = HkmvClient.DeleteAsync(
                $"controlplanes/{GetControlPlaneId()}/{key}",
                recursive).Result;
            // Returns null when there is no result or no Values, not an empty dictionary.
            return result?.Values?.ToObject<Dictionary<string, object>>();
        }

        public Dictionary<string, object> DeleteKeyValues(
            string key,
            string[] values)
        {
            dynamic result = HkmvClient.DeleteValuesAsync(
                $"controlplanes/{GetControlPlaneId()}/{key}",
                values).Result;
            return result?.Values?.ToObject<Dictionary<string, object>>();
        }

        public async Task<string> SetCustomerAliasAsync(string customerId, string alias)
        {
            // The alias and its target share one prefix. For example, customer "c1" with alias
            // "acme" makes customers/acme a link to customers/c1.
            string aliasPrefix = $"controlplanes/{GetControlPlaneId(customerId)}/customers/";
            dynamic result = await HkmvClient.SetSymbolicLinkAsync(aliasPrefix + alias,
                                                                   aliasPrefix + customerId);

            // The caller gets the HRef of the created link.
            return result.HRef;
        }

        public string SetCustomerAlias(string customerId, string alias)
        {
            string aliasPrefix = $"controlplanes/{GetControlPlaneId(customerId)}/customers/";
            dynamic result = HkmvClient.SetSymbolicLinkAsync(aliasPrefix + alias,
                                                             aliasPrefix + customerId).Result;
            return result.HRef;
        }
    }
}
