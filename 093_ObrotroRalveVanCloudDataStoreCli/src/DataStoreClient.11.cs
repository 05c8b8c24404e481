/*
 * Reads entries from a hierarchical key store under the current control plane's prefix and
 * reshapes the trees it returns. The async and blocking lookups each build a path from the control
 * plane id plus a key or service name. They call HkmvClient.EnumerateAsync with the given depth
 * and convert the result's Values into a dictionary. ConvertToDict copies a tree into hkmv nodes.
 * ConvertToList and AddToList collect the nodes whose keys match a wildcard pattern.
 * ExtractControlPlane recovers a control plane id from such matched keys.
 */
namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using RestSharp;
    using RestSharp.Authenticators;
    using Obrotro.RalveVan.Cloud.DataStore.Models;

    /// <summary>
    /// Provide single point of access to all provider related functionalities
    /// </summary>
    public sealed partial class DataStoreClient : IDataStoreClient
    {
        /// <summary>
        /// Get control plane entries
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="depth">depth</param>
        private async Task<Dictionary<string, string>> GetControlPlaneValuesAsync(
            string key,
            int depth)
        {

            var items = new Dictionary<string, string>();
            // The control plane id is awaited first because it forms part of the enumerated path.
            var j = await this.HkmvClient.EnumerateAsync($"controlplanes/{await this.GetControlPlaneIdAsync()}/{key}", depth: depth);

            // A null result leaves the empty dictionary in place, but a result whose Values is
            // null makes the ?. chain assign null, so callers can receive null.
            if (j != null)
                items = j.Values?.ToObject<Dictionary<string, string>>();

            return items;
        }

        private async Task<Dictionary<string, object>> GetServiceValuesAsync(
            string service,
            int depth)
        {

            var items = new Dictionary<string, object>();
            var j = await this.HkmvClient.EnumerateAsync($"controlplanes/{await this.GetControlPlaneIdAsync()}/services/{service}", depth: depth);

            if (j != null)
                items = j.Values?.ToObject<Dictionary<string, object>>();

            return items;
        }

        private Dictionary<string, string> GetControlPlaneValues(
            string key,
            int depth)
        {

            var items = new Dictionary<string, string>();
            // Blocking twin of GetControlPlaneValuesAsync: .Result waits on the calling thread,
            // and a failed enumeration surfaces as an AggregateException rather than the inner
            // exception.
            var j = this.HkmvClient.EnumerateAsync($"controlplanes/{ this.GetControlPlaneId()}/{key}", depth: depth).Result;

            if (j != null)
                items = j.Values?.ToObject<Dictionary<string, string>>();

            return items;
        }

        private Dictionary<string, object> GetServiceValues(
            string service,
            int depth)
        {

            var items = new Dictionary<string, object>();
            // Same path shape as GetServiceValuesAsync, resolved synchronously through
            // GetControlPlaneId and .Result.
            var j = this.HkmvClient.EnumerateAsync($"controlplanes/{this.GetControlPlaneId()}/services/{service}", depth: depth).Result;

            if (j != null)
                items = j.Values?.ToObject<Dictionary<string, object>>();

            return items;
        }

        private static hkmv ConvertToDict(HierarchicalKeyMultiValue source)
        {
            // A null source yields this empty node rather than null, so recursive calls always add
            // an object.
            var dict = new hkmv();

            if (source != null)
            {
                dict.Self = source.Self;
                dict.SymbolicLinkTarget = source.SymbolicLinkTarget;
                // The source's Version is stored under the name Revision.
                dict.Revision = source.Version;
                dict.LastModified = source.LastModified;

                if (source.Values != null)
                {
                    dict.Values = source.Values;
                }

                // Recursion mirrors the whole subtree, each child converted the same way.
                foreach (var child in source.Children)
                {
                    dict.Children.Add(ConvertToDict(child));
                }
            }

            return dict;
        }

        private static List<HierarchicalKeyMultiValue> ConvertToList(HierarchicalKeyMultiValue hkmv, string key)
        {
            var result = new List<HierarchicalKeyMultiValue>();

            if (hkmv != null)
            {
                var regex = new Regex("^" + Regex.Escape(key).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);

                AddToList(hkmv, key, result, regex);
            }

            return result;
        }

        private static void AddToList(
            HierarchicalKeyMultiValue hkmv,
            string key,
            ICollection<HierarchicalKeyMultiValue> keylist,
            Regex regex)
        {
            if (hkmv != null)
            {
                foreach (var child in hkmv.Children)
                {
                    // The node passed in is never tested itself, only its descendants. Once a
                    // child matches, it is added and its subtree is not searched further;
                    // non-matching children are descended into.
                    if (regex.IsMatch(child.Key))
                    {
                        keylist.Add(child);
                    }
                    else
                    {
                        AddToList(child, key, keylist, regex);
                    }
                }
            }
        }

        /// <summary>
        /// "matches" is a list of keys to controlplane/customers/... The first one
        /// that has no symbolic link target should be the key of all 
        /// controlplanes. Note the customer ID can vary.
        /// </summary>
        /// <param name="matches">key</param>
        /// <returns>ControlPlaneId</returns>
        private static string ExtractControlPlane(IEnumerable<HierarchicalKeyMultiValue> matches)
        {
            if (matches != null && matches.Any())
            {
                // 14 characters, the length of the prefix removed from each key.
                int frontTrim = "controlplanes/".Length;

                // Make sure it's not default and return the controlplaneid
                var controlPlaneId = matches
                    .Where(match => string.IsNullOrEmpty(match?.SymbolicLinkTarget))
                    .Select(match =>
                    {
                        // Extract the controlplane ID
                        var key = match?.Key ?? string.Empty;
                        // For "controlplanes/abc/customers/x", cut is 17, and Substring(14, 3)
                        // yields "abc". A key without "/customers" gives -1 here, and Substring
                        // then throws ArgumentOutOfRangeException.
                        var cut = key.IndexOf("/customers", StringComparison.Ordinal);
                        return key.Substring(frontTrim, cut - frontTrim);

                    }).FirstOrDefault(cp => !cp.Equals("default", StringComparison.Ordinal));

                // Null also results when every candidate is a symbolic link or every extracted id
                // is "default".
                if (controlPlaneId != null)
                {
                    return controlPlaneId;
                }
            }

            return null;
        }
    }
}
