using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// A hierarchical multi-value key with its location, provider, origin and children.
    /// </summary>
    public class HierarchicalKeyMultiValue : HierarchicalKeyMultiValueSlim
    {
        /// <summary>
        /// Constructor which initializes the Children property to an empty list.
        /// </summary>
        public HierarchicalKeyMultiValue()
        {
            // Children starts as an empty list, so leaf keys can be walked without a null check.
            // Deserialization may still replace it with null if the payload sends null.
            Children = new List<HierarchicalKeyMultiValue>();
        }
        /// <summary>
        /// Key to get/set/post/delete/query a value.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Gets or sets the self.
        /// </summary>
        /// <value>
        /// The self.
        /// </value>
        public string Self { get; set; }
        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public string Parent { get; set; }
        /// <summary>
        /// Gets or sets the Uri.
        /// </summary>
        /// <value>
        /// The Uri that points to the resource provider.
        /// </value>
        public string HRef { get; set; }
        /// <summary>
        /// Gets or sets the provider.
        /// </summary>
        /// <value>
        /// The provider.
        /// </value>
        public string Provider { get; set; }
        /// <summary>
        /// The Origin (Cache or Data Store) from which the data returned. For Set, Patch, Post, Delete it will always be Data Store.
        /// </summary>
        public Origin Origin { get; set; }
        /// <summary>
        /// List of HierarchicalKeyMultiValue for children of this level.
        /// </summary>
        public IList<HierarchicalKeyMultiValue> Children { get; set; }
    }
    /// <summary>
    /// HierarchicalKeyMultiValue object without Origin info
    /// </summary>
    public class HierarchicalKeyMultiValueSlim
    {
        /// <summary>
        /// Defines the HierarchicalKeyValue per a key.
        ///  Multi-value can only contain primitive JSON object such as string, number, bool and array or string, number or bool.
        ///  Nested JSON object within a JSON will result in an error.
        /// </summary>
        public JToken Values { get; set; }
        /// <summary>
        /// The value is stored as given and converted to UTC on every read. An Unspecified kind is
        /// read as local time and shifted.
        /// </summary>
        private DateTime _lastModified;
        /// <summary>
        /// The DateTime in UTC format the HierarchicalKeyValue was last modified.
        /// </summary>
        public DateTime LastModified { get { return _lastModified.ToUniversalTime(); } set { _lastModified = value; } }
        /// <summary>
        /// Same read-time UTC conversion as LastModified.
        /// </summary>
        private DateTime _created;
        /// <summary>
        /// The DateTime in UTC format the HierarchicalKeyValue was created.
        /// </summary>
        public DateTime Created { get { return _created.ToUniversalTime(); } set { _created = value; } }
        /// <summary>
        /// Always incremented when a document is updated. 
        /// </summary>
        public Int64 Version { get; set; }
        /// <summary>
        /// If the key is specified if it a symbolic link. 
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227", Justification = "Not Applicable")]
        public string SymbolicLinkTarget { get; set; }
    }
    /// <summary>
    /// Describes an attachment object returned from a process.
    /// </summary>
    public sealed class HierarchicalKeyMultiValueAttachment
    {
        /// <summary>
        /// Name of the attachment.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Size of the attachment in bytes.
        /// </summary>
        public Int64 Size { get; set; }
        /// <summary>
        /// Date time the attachment was last modified at.
        /// </summary>
        public DateTime LastModified { get; set; }
        /// <summary>
        ///  Used for optimistic concurrency
        /// </summary>
        public string ETag { get; set; }

    }
    /// <summary>
    /// Describes a representation of a secret Value stored in the Data Store.
    /// </summary>
    public sealed class HierarchicalKeyMultiValueSecret
    {
        /// <summary>
        /// The name for the Secret.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The value for the Secret.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// When the Secret was first created.
        /// </summary>
        public DateTime Created { get; set; }
        /// <summary>
        /// When the Secret was last modified.
        /// </summary>
        public DateTime LastModified { get; set; }
        /// <summary>
        /// When the Secret expires. If not provided defaults to DateTime.MaxValue.
        /// </summary>
        public DateTime? ExpiresAt { get; set; }
        /// <summary>
        /// This value is incremented every time the Secret is updated. Can be used to do conditional updates.
        /// </summary>
        public Int64 Version { get; set; }      
        /// <summary>
        ///  Used for optimistic concurrency
        /// </summary>
        public string ETag { get; set; }
    }
    /// <summary>
    /// Describes the scope of an operation on a hierarchical multi-value key.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Not Applicable")]
    public enum HierarchicalKeyMultiValueKeyOperationScope
    {
        /// <summary>
        /// Operate on the key value.
        /// </summary>
        Key = 0,
        /// <summary>
        /// Operate on an attachment of the key.
        /// </summary>
        Attachment = 1,
        /// <summary>
        /// Operate on the audit records of the key.
        /// </summary>
        Audit = 2,
        /// <summary>
        /// Operate on a secret of the key.
        /// </summary>
        Secret = 3
    }
    /// <summary>
    /// Describes the output format of an operation on a hierarchical multi-value key.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Not Applicable")]
    public enum HierarchicalKeyMultiValueKeyOutputFormat
    {
        /// <summary>
        /// Return the data along with all metadata.
        /// </summary>
        Full = 0,
        /// <summary>
        /// Return the data along with part of the metadata.
        /// </summary>
        PartialMetadata = 1,
        /// <summary>
        /// Return the data only.
        /// </summary>
        OnlyData = 2,
        /// <summary>
        /// The standard output of the operation (the client's default).
        /// </summary>
        Standard = 3,
        /// <summary>
        /// Return the values of the key.
        /// </summary>
        Values = 4,
        /// <summary>
        /// Return each key individually.
        /// </summary>
        Individual = 5,
        /// <summary>
        /// Return keys with their path relative to the root.
        /// </summary>
        RelativePath = 6,
        /// <summary>
        /// Leave the output format to the server.
        /// </summary>
        Default = 7
    }
}
