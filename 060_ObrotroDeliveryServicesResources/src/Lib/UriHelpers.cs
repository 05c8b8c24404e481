/*
 * Static helpers that rebuild a URI's query string or path with UriBuilder and return the new
 * absolute URI as a string.
 */
using System.Collections.Generic;
using System.Web;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Lib
{
    public class UriHelpers
    {
        public static string AppendQueryStringValue(string uri, string name, string value, bool allowDuplicates = false)
        {
            // A null or empty uri is returned unchanged, with no parsing.
            if (!string.IsNullOrEmpty(uri))
            {
                var uriBuilder = new System.UriBuilder(uri);
                var queryValues = HttpUtility.ParseQueryString(uriBuilder.Query);
                var existingQueries = new List<System.Tuple<string, string>>();
                if (allowDuplicates)
                {
                    // Existing pairs keep their order and the new pair goes last, even if the name
                    // already exists. A key that appears twice in the input comes back from the
                    // collection as one comma-joined value, so "a=1&a=2" becomes "a=1,2".
                    existingQueries = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(queryValues.AllKeys, k => new System.Tuple<string, string>(k, queryValues[k])));
                    existingQueries.Add(new System.Tuple<string, string>(name, value));
                }
                else
                {
                    // Without duplicates, an existing name keeps its old value. For example,
                    // "?a=1" plus a=2 stays "a=1", while b=2 gives "a=1&b=2".
                    var inputValues = System.Linq.Enumerable.ToDictionary(queryValues.AllKeys, k => k, k => queryValues[k]);
                    if (!inputValues.ContainsKey(name))
                    {
                        inputValues.Add(name, value);
                    }
                    existingQueries = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(inputValues, x => new System.Tuple<string, string>(x.Key, x.Value.ToString())));
                }
                // Pairs are written as name=value joined by "&", and this query replaces the old
                // one.
                uriBuilder.Query = string.Join("&", System.Linq.Enumerable.Select(existingQueries, x => x.Item1 + "=" + x.Item2));
                uri = uriBuilder.Uri.ToString();
            }
            return uri;
        }

        public static string AppendQueryStringValues(string uri, System.Collections.Generic.IEnumerable<System.Tuple<string, string>> values)
        {
            if (!string.IsNullOrEmpty(uri))
            {
                var uriBuilder = new System.UriBuilder(uri);
                var queryValues = HttpUtility.ParseQueryString(uriBuilder.Query);
                // Every existing pair is kept, and all the given tuples follow in their given
                // order, with no check for names that repeat.
                var existingQueries = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(queryValues.AllKeys, k => new System.Tuple<string, string>(k, queryValues[k])));
                existingQueries.AddRange(values);
                uriBuilder.Query = string.Join("&", System.Linq.Enumerable.Select(existingQueries, x => x.Item1 + "=" + x.Item2));
                uri = uriBuilder.Uri.ToString();
            }
            return uri;
        }

        /// <summary>
        /// Unlike the query helpers, there is no empty check here; the uri goes straight to
        /// UriBuilder.
        /// </summary>
        public static string AppendUriSegments(string uri, IEnumerable<string> values)
        {
            var uriBuilder = new System.UriBuilder(uri);
            // Segments are joined with "/" after one added slash. For example, path "/api" with
            // ["a","b"] becomes "/api/a/b".
            uriBuilder.Path = uriBuilder.Path + "/" + string.Join("/", values);
            uri = uriBuilder.Uri.ToString();

            return uri;
        }
    }
}
