using System;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Describes supported operations on the Data Store as pertinent to the Secret store.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Not Applicable")]
    public enum SecretOperationScope
    {
        /// <summary>
        /// Perform a Secret related operation.
        /// </summary>
        Secret = 0,
        /// <summary>
        /// Perform an Audit related operation on a Secret.
        /// </summary>
        Audit
    }
    /// <summary>
    /// Describes a representation of a secret Value stored in the Data Store.
    /// </summary>
    public sealed class Secret
    {
        /// <summary>
        /// The name for the Secret. Name is unqiue within
        /// a category.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The category name for a Secret.
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// The value for the Secret.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// The default is MaxValue, so a secret with no expiry set never expires. MaxValue has
        /// Unspecified kind; when the getter converts it as local time, a zone east of UTC can
        /// shift the result below MaxValue.
        /// </summary>
        private DateTime _expiresAt = DateTime.MaxValue;
        /// <summary>
        /// When the Secret expires. If not provided defaults to DateTime.MaxValue.
        /// </summary>
        public DateTime ExpiresAt { get { return _expiresAt.ToUniversalTime(); } set { _expiresAt = value; }  }
        /// <summary>
        /// The value is stored as given and converted to UTC each time it is read.
        /// </summary>
        private DateTime _created;
        /// <summary>
        /// When the Secret was first created.
        /// </summary>
        public DateTime Created { get { return _created.ToUniversalTime(); } set { _created = value; } }
        /// <summary>
        /// Same read-time UTC conversion as Created.
        /// </summary>
        private DateTime _lastModified;
        /// <summary>
        /// When the Secret was last modified.
        /// </summary>
        public DateTime LastModified { get { return _lastModified.ToUniversalTime(); } set { _lastModified = value; } }
        /// <summary>
        /// This value is incremented every time the Secret is updated. Can be used to do conditional updates.
        /// </summary>
        public Int64 Version { get; set; }
        /// <summary>
        ///  Used for optimistic concurrency
        /// </summary>
        public string ETag { get; set; }
        /// <summary>
        /// HREF links to the secret
        ///  .self and .audit
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifierContainsTypeName", MessageId = "HRef", Justification = "Not Applicable")]
        public string HRef { get; set; }
        /// <summary>
        /// The key under which this value has been stored.
        /// This information is read only.
        /// </summary>
        public string Key { get; set; }
    }

}
