using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// Describes supported API versions in the Data Store
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Not Applicable")]
    public enum ApiVersion
    {
        /// <summary>
        /// Version 1.0 of the API.
        /// Http version 1.0.
        /// All versions prior to 2019 R1.
        /// </summary>
        V1_0 = 0,
        /// <summary>
        /// Version 1.1 of the API.
        /// Http version 1.1.
        /// Version 2019 R1 and after.
        /// Includes support for Secrets.
        /// </summary>
        V1_1 = 1,
        /// <summary>
        /// Use the most compatible version of the API.
        /// This might resolve to V1_1.
        /// </summary>
        Latest = 1
    }

    /// <summary>
    /// Describes supported operations on a Blob store.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Not Applicable")]
    public enum StoreTypes
    {
        /// <summary>
        /// ACL Store
        /// </summary>
        Acl = 0,
        /// <summary>
        /// Audit Store
        /// </summary>
        Audit,
        /// <summary>
        /// Blob Store
        /// </summary>
        Blob,
        /// <summary>
        /// Database Store
        /// </summary>
        Database,        
        /// <summary>
        /// Document Store
        /// </summary>
        Document,
        /// <summary>
        /// Secret Store
        /// </summary>
        Secret,
        /// <summary>
        /// Message Queue
        /// </summary>
        MessageQueue,
        /// <summary>
        /// Tag Store
        /// </summary>
        Tag,
        /// <summary>
        /// Policy store
        /// </summary>
        Policy,
        /// <summary>
        /// Task Queue
        /// </summary>
        TaskQueue,
        /// <summary>
        /// Zipkin V1 store
        /// </summary>
        ZipkinV1,
        /// <summary>
        /// Zipkin V2 store
        /// </summary>
        ZipkinV2
    }

    /// <summary>
    /// Describes the health of a service instance.
    /// </summary>
    public sealed class ServiceHealth
    {
        /// <summary>
        /// Gets or sets the service version.
        /// </summary>
        /// <value>
        /// The service version.
        /// </value>
        public string ServiceVersion { get; set; }

        /// <summary>
        /// Gets or sets the deployment identifier.
        /// </summary>
        /// <value>
        /// The deployment identifier.
        /// </value>
        public string DeploymentId { get; set; }
        /// <summary>
        /// Gets or sets the deployment setting URI.
        /// </summary>
        /// <value>
        /// The deployment setting URI.
        /// </value>
        public string DeploymentSettingUri { get; set; }

        /// <summary>
        /// key: data store type name, value: isHealthy
        /// </summary>
        public SortedDictionary<string, bool> DataStoreHealth { get; set; }
    }

    /// <summary>
    /// Describes the status of the flush data store operation for each data store.
    /// </summary>
    public sealed class ServiceFlushStatus
    {
        /// <summary>
        /// Gets or sets the type of the data store.
        /// 
        /// Valid values are - 
        ///                     StoreTypes.Acl
        ///                     StoreTypes.Blob
        ///                     StoreTypes.Database
        ///                     StoreTypes.MessageQueue
        /// </summary>
        public string DataStoreType { get; set; }
        /// <summary>
        ///  Gets or sets the name of the data store that was flushed.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the state value to indicate whether the data store was flushed.
        /// </summary>
        public bool Flushed { get; set; }
        /// <summary>
        /// Gets or sets the destination error object.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, Object> Error { get; set; }
    }
}
