// Stand-in for the URI helper of Obrotro.CloudServices.ServiceRuntime.ApiClient (not in the
// repository), which the identity clients (183, 306) call: it joins a relative path and its query
// pairs, leaving out the pairs whose value is null and escaping the values. The path is kept as given.
namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Builds relative request URIs.
    /// </summary>
    public static class UriHelper
    {
        public static string BuildUri(string path, params KeyValuePair<string, string>[] pairs)
        {
            string query = string.Join("&", (pairs ?? new KeyValuePair<string, string>[0])
                .Where(pair => pair.Value != null)
                .Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
            return query.Length == 0 ? path : path + "?" + query;
        }
    }
}
