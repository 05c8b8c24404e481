/*
 * Produces service keys for target URIs, optionally remembering them per URI. GetPublicServiceKey
 * first looks in the cache when caching is on, and otherwise calls CreateServiceKey.
 * CreateServiceKey builds an RSA signer from the stored private key and wraps it with the service
 * name and instance id in a CCAuthHandle. It then asks that handle for a key for a GET request to
 * the URI. The credentials object is shared by reference and read on every uncached call, so
 * changing it later affects keys created after the change.
 */
using Obrotro.CloudServices.Security.CCAuth;
using Obrotro.CloudServices.Security.CCAuth.Net;
using System.Collections.Concurrent;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Auth
{
    class CcServiceKeyGenerator : IServiceKeyGenerator
    {
        private readonly AuthAccessCredentials AccessCredentials;
        /// <summary>
        /// Null when caching is disabled; every use is guarded by CachingEnabled. Entries are keyed
        /// by the exact URI string and are never removed by this class.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> ServiceKeyCache;
        private readonly bool CachingEnabled;

        public CcServiceKeyGenerator(AuthAccessCredentials accessCredentials, bool cachingEnabled = false)
        {
            AccessCredentials = accessCredentials;
            CachingEnabled = cachingEnabled;

            if (CachingEnabled)
            {
                ServiceKeyCache = new ConcurrentDictionary<string, string>();
            }
        }

        public string GetPublicServiceKey(string targetUri)
        {
            if (CachingEnabled)
            {
                // Look-up and insert are separate steps. Two concurrent misses for the same URI
                // each create a key, and the later write replaces the earlier one.
                if (ServiceKeyCache.ContainsKey(targetUri))
                {
                    return ServiceKeyCache[targetUri];
                }
            }

            var serviceKey = CreateServiceKey(targetUri);

            if (CachingEnabled)
            {
                ServiceKeyCache[targetUri] = serviceKey;
            }

            return serviceKey;
        }

        private string CreateServiceKey(string targetUri)
        {
            // A new signer, options and handle are built on every uncached call and disposed in
            // reverse order by the nested using blocks.
            using (var signer = new CloudServices.Security.CCAuth.Cryptography.RSASigner(AccessCredentials.PrivateKey))
            {
                var authOptions = new CCAuthHandleOptions
                {
                    ConfigurationOptions = new CCAuthOptions
                    {
                        ServiceName = AccessCredentials.ServiceName,
                        ServiceInstanceId = AccessCredentials.ServiceInstanceId
                    },
                    Signer = signer
                };
                using (var authHandle = new CCAuthHandle(authOptions))
                {
                    using (var requestMessage = new RequestMessage())
                    {
                        // The method is fixed to GET, so the key is produced for a GET to
                        // targetUri whatever request the caller later sends.
                        requestMessage.Method = RequestMethod.HttpGet;
                        requestMessage.Uri = targetUri;

                        var serviceKey = authHandle.CreateServiceKey(requestMessage);

                        return serviceKey;
                    }
                }
            }
        }
    }
}
