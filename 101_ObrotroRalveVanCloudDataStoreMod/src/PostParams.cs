using Newtonsoft.Json.Linq;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Paramters for a Post operation. The key relative to root 
    /// which describes the overall operation.
    /// </summary>
    public sealed class PostParams
    {
        /// <summary>
        /// For methods such as post scope defines if the operation should be a
        /// 'Key', that is the key value to be read from or updated, or scope of the query, or scope of the operation.
        /// </summary>
        public HierarchicalKeyMultiValueKeyOperationScope OperationScope { get; set; }
        /// <summary>
        ///Name of the attachment associated with a key.
        /// </summary>
        public string AttachmentName { get; set; }
        /// <summary>
        /// MIME type of the content being uploaded.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Name of the secret value to be stored.
        /// </summary>
        public string SecretName { get; set; }
        /// <summary>
        /// If set to true, set operations will return the document only as JSON string.
        /// If set to false, set operations will return other document properties (like Name, Created) along with 
        /// the Data property.
        /// </summary>
        public bool JsonPrint
        {
            // JsonPrint has no storage of its own. It reports whether OutputFormat is
            // PartialMetadata.
            get { return this.OutputFormat == HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata; }
            set
            {
                // Only true changes anything. Setting false leaves OutputFormat as it was, so it
                // cannot return the output to Full.
                if (value)
                {
                    this.OutputFormat = HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata;
                }
            }
        }
        /// <summary>
        /// Describes the output format of a POST operation. Default is HierarchicalKeyMultiValueKeyOutputFormat.Full
        /// </summary>
        public HierarchicalKeyMultiValueKeyOutputFormat OutputFormat { get; set; }
    }
}
