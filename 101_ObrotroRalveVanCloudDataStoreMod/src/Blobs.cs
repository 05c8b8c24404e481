namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Operations supported for Blob updates.
    /// </summary>
    public enum BlobUpdateOperation
    {
        /// <summary>
        /// Add the Tag(s) to the Blob.
        /// </summary>
        AddTag = 0,
        /// <summary>
        /// Remove the Tag(s) from the Blob.
        /// </summary>
        RemoveTag
    }
    /// <summary>
    /// Describes parameters for updates to a Blob metadata.
    /// </summary>
    public sealed class BlobUpdateParams
    {
        /// <summary>
        /// Creates an instance of <see cref="BlobUpdateParams"/>.
        /// </summary>
        public BlobUpdateParams()
        {
            // AddTag is the zero value of the enum, so this matches what an unset field would hold
            // anyway.
            Operation = BlobUpdateOperation.AddTag;
            // An empty array rather than null, so callers can enumerate Tags without a null check.
            Tags = new string[] { };
        }
        /// <summary>
        /// Type of update operation to do (add/remove tag)
        /// </summary>
        public BlobUpdateOperation Operation { get; set; }
        /// <summary>
        /// Tags to add or remove from the Blob.
        /// </summary>
        public string[] Tags { get; set; }
    }
}
