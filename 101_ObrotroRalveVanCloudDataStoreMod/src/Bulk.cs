using Newtonsoft.Json;
using System;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Describes parameters to be used in a bulk GET data operation.
    /// </summary>
    public class BulkQueryParams : QueryParamsBase
    {
        /// <summary>
        /// The key the get the data for relative to root
        /// on which this data is being requested.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// An HTTP status code that returned for the current operation.
        /// </summary>
        [JsonIgnore]
        public int HttpStatusCode { get; set; }
        /// <summary>
        /// An Exception that may be populated from an operation.
        /// </summary>
        [JsonIgnore]
        public Exception Exception { get; set; }
    }
    /// <summary>
    /// Parameters object transferred in response to a bulk GET data operation.
    /// </summary>
    public sealed class BulkQueryParamsResponse : BulkQueryParams
    {
        /// <summary>
        /// An HTTP status code that returned for the current operation.
        /// </summary>
        public new int HttpStatusCode { get; set; }
        /// <summary>
        /// An Exception that may be populated from an operation.
        /// </summary>
        public new Exception Exception { get; set; }
        /// <summary>
        /// Multivalue Result returned from a bulk operation.
        /// </summary>
        public HierarchicalKeyMultiValue Result { get; set; }
    }
}
