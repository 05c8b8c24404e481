using Newtonsoft.Json.Linq;
using System;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{

    /// <summary>
    /// Describes parameters to be used in a SET data operation for 
    /// single properties.
    /// </summary>
    public class SetParams : SetParamsBase
    {
        /// <summary>
        /// Creates an instance of <see cref="SetParams"/>.
        /// </summary>
        public SetParams() : base()
        {

        }
        /// <summary>
        /// If set to true, set operations will return the document only as JSON string.
        /// If set to false, set operations will return other document properties (like Name, Created) along with 
        /// the Data property.
        /// </summary>
        public new bool JsonPrint
        {
            // Derived from OutputFormat: true only for PartialMetadata.
            get { return this.OutputFormat == HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata; }
            // This hides any base member with new, so it is bound by the static type.
            set
            {
                // Setting false changes nothing; to reset, set OutputFormat directly.
                if (value)
                {
                    this.OutputFormat = HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata;
                }
            }
        }
        /// <summary>
        /// Describes the output format of a SET operation. Default is HierarchicalKeyMultiValueKeyOutputFormat.Full
        /// </summary>
        public HierarchicalKeyMultiValueKeyOutputFormat OutputFormat { get; set; }
    }
    /// <summary>
    /// Parameters to be used in a SET data operation.
    /// </summary>
    public class SetParamsBase
    {
        /// <summary>
        /// Optionally you can set a symbolic link to another key using this property.
        /// You must first set the key with a document value and then another key created to
        /// mark it as symlink with this property value set. Once created, if the source key is updated
        /// its view on the symbolic link will also be updated.
        /// </summary>
        public String SymlinkTargetKey { get; set; }
        /// <summary>
        /// If the key is a symbolic link, to another key set this property to true.
        /// This will later tell the store that the key's value is another one and has different
        /// resource handling path.
        /// 
        /// IsSymbolicLink is a flag that is set on the hierarchical key so that this can be 
        /// programatically queries later to see if the key is a symlink.
        /// </summary>
        public bool IsSymbolicLink { get; set; }
        /// <summary>
        /// For methods such as set scope defines if the operation should be a
        /// 'Key', that is the key value to be read from or updated, or scope of the query, or scope of the operation.
        /// </summary>
        public HierarchicalKeyMultiValueKeyOperationScope OperationScope { get; set; }
        /// <summary>
        /// Name of the secret value to be stored.
        /// </summary>
        public string SecretName { get; set; }
    }   
    /// <summary>
    /// Describes parameters to be used in a bulk SET data operation.
    /// </summary>
    public class SetParamsBulk : SetParamsBase
    {
        /// <summary>
        /// The key the set data operation should happen to relative to root
        /// on which this data is being requested.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// The document of multi-value key.
        /// </summary>
        public JToken Document { get; set; }
    }
}
