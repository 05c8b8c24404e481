/*
 * Wraps the data store's ACL endpoints as async calls that build a resource path under the api/acl
 * prefix. Each call hands that path, with any query parameters or payload, to the inherited
 * DataStoreClient.DoHttpCall and returns its dynamic result. Constructors only forward their
 * arguments to the matching base overloads. The class keeps no state of its own, so calls need no
 * particular order.
 */
namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Obrotro.RalveVan.Cloud.Profiles.Cwc;
    using RestSharp;

    /// <summary>
    ///     Access control list client
    /// </summary>
    public sealed class AclClient : DataStoreClientBase
    {
        /// <summary>
        /// Shared root of every resource path; per-entry calls append store and identity, so store
        /// "s1" and identity "u1" give "/api/acl/s1/u1".
        /// </summary>
        private const string KeyPrefix = "/api/acl/";

        public AclClient(ILogInstance logger = null)
            : base(logger)
        {
        }

        public AclClient(string serviceUri, string controlPlaneId, ILogInstance logger = null)
            : base(serviceUri, controlPlaneId, logger)
        {
        }

        public AclClient(string serviceUri, string controlPlaneId, string profileName, ILogInstance logger = null)
            : base(serviceUri, controlPlaneId, profileName, logger)
        {
        }

        public AclClient(
            string serviceUri, string controlPlaneId, CWCCredentials credentials, ILogInstance logger = null)
            : base(serviceUri, controlPlaneId, credentials, logger)
        {
        }


        public AclClient(string serviceUri, CWCCredentials credentials, ILogInstance logger = null)
            : base(serviceUri, credentials, logger)
        {
        }

        /// <summary>
        ///     Gets the access control list
        /// </summary>
        /// <returns>JSON response object paylaod</returns>
        public Task<dynamic> GetAsync(int limit, int skip)
        {
            // Listing trims both slashes, so the path is "api/acl", without the leading slash that
            // the other calls keep.
            var resource = KeyPrefix.Trim('/');
            // Limit and Skip go in the query string rather than a body; no range check is made
            // here, so zero or negative values pass through unchanged.
            var requestParams = new Dictionary<string, object>
                                {
                                    { "Limit", limit },
                                    { "Skip", skip }
                                };
            return DataStoreClient.DoHttpCall<dynamic>(
                                                       Method.GET,
                                                       resource,
                                                       queryParameters: requestParams);
        }

        /// <summary>
        ///     Gets the acl object by given identity
        /// </summary>
        public Task<dynamic> GetAsync(string store, string identity)
        {
            // Store and identity are concatenated as given; a null one becomes an empty segment,
            // so a null store with identity "u1" gives "/api/acl//u1".
            var resource = KeyPrefix + store + "/" + identity;

            return DataStoreClient.DoHttpCall<dynamic>(Method.GET, resource);
        }

        /// <summary>
        ///     Creates the acl object
        /// </summary>
        public Task<dynamic> PostAsync(string store, AccessControlList acl)
        {
            // Creation addresses the store only; the identity travels inside the AccessControlList
            // payload.
            var resource = KeyPrefix + store;

            return DataStoreClient.DoHttpCall<dynamic>(Method.POST, resource, payload: acl);
        }

        /// <summary>
        /// PATCH acl object.
        /// </summary>
        public Task<dynamic> PatchAsync(string store, string identity, string category, AclPermission permission, AclStorePatchOperation operation, string[] rules)
        {
            var resource = KeyPrefix + store + "/" + identity;
            // The change is sent as four query parameters rather than a request body; how the
            // enums and the rules array are rendered is left to DoHttpCall.
            var requestParams = new Dictionary<string, object>()
                                {
                                    { "Category", category },
                                    { "Permission", permission },
                                    { "Operation", operation },
                                    { "Rules", rules }
                                };

            return DataStoreClient.DoHttpCall<dynamic>(Method.PATCH, resource, queryParameters: requestParams);
        }

        /// <summary>
        /// DELETE acl object.
        /// </summary>
        public Task<dynamic> DeleteAsync(string store, string identity)
        {
            // Builds the same store/identity path as the single-entry GetAsync and PatchAsync.
            var resource = KeyPrefix + store + "/" + identity;

            return DataStoreClient.DoHttpCall<dynamic>(Method.DELETE, resource);
        }
    }
}
