using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.RalveVan.Cloud.DataStore.Models
{
    /// <summary>
    /// ACL object with Origin info.
    /// </summary>
    public class Acl : AclSlim
    {
        /// <summary>
        /// If the ACL was returned from the Data Store
        /// or the Cache.
        /// </summary>
        public Origin Origin { get; set; }
    }
    /// <summary>
    /// Query Parameters to be used on an ACL query.
    /// </summary>
    public sealed class AclQueryParams
    {
        /// <summary>
        /// Create an instance of the <see cref="AclQueryParams"/> class.
        /// </summary>
        public AclQueryParams()
        {
            // Skip starts at 0 so a fresh query begins at the first key.
            Skip = 0;
            // int.MaxValue means no limit is applied on the client side; any real cap has to come
            // from the service.
            Limit = int.MaxValue;
            // An empty SinceIdentity means paging is not anchored to a previous identity.
            SinceIdentity = string.Empty;
        }
        /// <summary>
        /// Number of returned keys to limit the query to.
        /// </summary>
        public int Limit { get; set; }

        /// <summary>
        /// Number of keys to skip before returning.
        /// </summary>
        public int Skip { get; set; }  
        
        /// <summary>
        /// Optionally set on paged queries to return only keys that come after the identity 
        /// of which is set on this property.
        /// </summary>
        public string SinceIdentity { get; set; }
    }
    /// <summary>
    /// ACL object without Origin info
    /// </summary>
    public class AclSlim
    {
        /// <summary>
        /// The identity of the object the ACL belongs to.
        /// </summary>
        public string Identity { get; set; }
        public string LinkedIdentity { get; set; }
        public AclType Type { get; set; }
        /// <summary>
        /// Permissions is never initialised here, so it stays null until it is assigned or
        /// deserialized, and callers must check for null before reading it.
        /// </summary>
        public IDictionary<string, IDictionary<string, IList<string>>> Permissions { get; set; }
        /// <summary>
        /// The raw value is stored as given and only converted to UTC on read, so a Local or
        /// Unspecified value set here comes back shifted. An Unspecified kind is treated as local
        /// time by ToUniversalTime.
        /// </summary>
        private DateTime _lastModified;
        /// <summary>
        /// When the ACL was last modified.
        /// </summary>
        public DateTime LastModified { get { return _lastModified.ToUniversalTime(); } set { _lastModified = value; } }
        /// <summary>
        /// Same rule as LastModified: the value is stored as given and converted to UTC each time
        /// it is read.
        /// </summary>
        private DateTime _created;
        /// <summary>
        /// When the ACL was created.
        /// </summary>
        public DateTime Created { get { return _created.ToUniversalTime(); } set { _created = value; } }
        /// <summary>
        /// This value is incremented every time the ACL is updated. Can be used to do conditional updates.
        /// </summary>
        public Int64 Version { get; set; }
        /// <summary>
        ///  Used for optimistic concurrency (read)
        /// </summary>
        public string ETag { get; set; }
    }
    /// <summary>
    /// The origin of the Acl.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Not Applicable")]
    public enum Origin
    {
        /// <summary>
        /// The content was returned from the Data Store.
        /// </summary>
        DataStore = 0,
        /// <summary>
        /// The content was served via the In Memory Cache.
        /// </summary>
        InMemoryCache = 1,
        /// <summary>
        /// The content was returned from the Redis Cache.
        /// </summary>
        RedisCache = 2
    }
    /// <summary>
    /// Describes what type of ACL this is.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Not Applicable")]
    public enum AclType
    {
        /// <summary>
        /// ACL represents nothing. This should never happen
        /// and will only be initialized if something wrong has gone.
        /// </summary>
        None = 0,
        /// <summary>
        /// ACL represents a customer folder
        /// </summary>
        Customer = 1,
        /// <summary>
        /// ACL represents a service level object within a customer.
        /// </summary>
        Service = 2,
        /// <summary>
        /// ACL represents a user who has permissions to one or more customer and or service folders.
        /// </summary>
        User = 3
    }
}
