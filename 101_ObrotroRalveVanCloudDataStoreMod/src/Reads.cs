using System;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Describes parameters to be used in a GET data operation.
    /// </summary>
    public sealed class QueryParams : QueryParamsBase
    {
        /// <summary>
        /// Creates an instance of <see cref="QueryParams"/>.
        /// </summary>
        public QueryParams()
            : base()
        {
        }
        /// <summary>
        /// If set to true, get operations will return the document only as JSON string.
        /// If set to false, get operations will return other document properties (like Name, Created) along with 
        /// the Data property.
        /// </summary>
        public bool JsonPrint
        {
            // True only when OutputFormat is PartialMetadata. OnlyData also reads as false here.
            get { return this.OutputFormat == HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata; }
            set
            {
                // Setting false is a no-op. With no explicit default, OutputFormat starts at Full,
                // the enum's zero value.
                if (value)
                {
                    this.OutputFormat = HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata;
                }
            }
        }
        /// <summary>
        /// Describes the output format of a GET operation.
        /// </summary>
        public HierarchicalKeyMultiValueKeyOutputFormat OutputFormat { get; set; }
    }
    /// <summary>
    /// Describes base parameters to be used in a GET data operation.
    /// </summary>
    public class QueryParamsBase
    {
        /// <summary>
        /// Creates an instance of <see cref="QueryParamsBase"/>.
        /// </summary>
        public QueryParamsBase()
        {
            // Null depth means no depth limit, so the whole subtree is returned.
            Depth = null;
            // int.MaxValue leaves the cap to the server. Skip stays at its default of 0.
            Limit = Int32.MaxValue; // Server defines the Max
        }
        /// <summary>
        /// The count limit of how many keys to get in single query.
        /// </summary>
        public int Limit { get; set; }
        /// <summary>
        /// Skip the folders/keys/properties starting from the beginning of the query.
        /// </summary>
        public int Skip { get; set; }
        /// <summary>
        /// Depth upto which the sub folders and keys are obtained. 
        /// This param is only applicable the hierarchical style keys. ex : 1.0
        /// Default values is infinite (null).
        /// </summary>
        public int? Depth { get; set; }
        /// <summary>
        /// An array of Multi-Value key fields to be returned in the query.
        /// </summary>
        public string[] ValuesToReturn { get; set; }
        /// <summary>
        /// This param is applicable only to root level queries. When enabled the response from
        /// the Data Store query will be updated in the Data Store and the Redis Cache.
        /// This is useful for refreshing stale values in the cache.
        /// </summary>
        public bool SkipCache { get; set; }
        /// <summary>
        /// For GET operations, scope defines if the operation should be a
        /// 'Key', that is the key value to be read from or updated, or scope of the query, or scope of the operation.
        /// </summary>
        public HierarchicalKeyMultiValueKeyOperationScope OperationScope { get; set; }
        /// <summary>
        ///Name of the attachment associated with a key.
        /// </summary>
        public string AttachmentName { get; set; }
        /// <summary>
        /// Name of the secret value to be stored.
        /// </summary>
        public string SecretName { get; set; }
    }
}
