/*
 * Keeps the certificates a delivery service uses for its store identity and for JWT signing and
 * encryption. They are keyed by id in a concurrent dictionary and also held in typed slots. Both
 * constructors call Rebuild, which reads the store certificate from the local machine store.
 * Rebuild then downloads a JWK set and files each key's first chain certificate as a
 * signature-verify or encryption certificate. Each Set/Add helper writes its typed slot and the
 * dictionary entry under the given id, so lookup by key id and by role stay in step. The
 * IDictionary members forward to the ConcurrentDictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Obrotro.DeliveryServices.CloudServices.Interfaces;
using Obrotro.DeliveryServices.CloudUtilities;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Jwks;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.CloudServices
{
    public class CloudCertificateManager : ICertificateManager, IDictionary<string, X509Certificate2>, ICloudCertificateManager
    {
        private static Tracer tracer = CloudServicesTracer.Tracer;

        private readonly ConcurrentDictionary<string, X509Certificate2> dict = new ConcurrentDictionary<string, X509Certificate2>();
        /// <summary>
        /// Unlike dict this is a plain HashSet; it collects every "sig" certificate seen across
        /// Rebuild calls, and its getter hands out an array copy.
        /// </summary>
        private readonly HashSet<X509Certificate2> authSignatureVerifyCertificates = new HashSet<X509Certificate2>();
        private X509Certificate2 storeCertificate;
        /// <summary>
        /// Holds only the last "enc" key read; earlier ones stay reachable in dict under their key
        /// ids.
        /// </summary>
        private X509Certificate2 authEncryptCertificate;

        /// <summary>
        /// The loop counts attempts from 1 and continues while attempts &lt;= this value, so up to
        /// four fetches are made.
        /// </summary>
        private const int JWK_RETRY_MAX_ATTEMPTS = 3;
        private const int JWK_RETRY_WAIT_MILLIS = 3000;
        private readonly HttpMessageHandler alternativeHttpHandler;
        private readonly IStoreTrustCertificateReader certReader;
        private readonly string jwkEndpoint;

        public const StoreLocation DSStoreLocation = StoreLocation.LocalMachine;

        public CloudCertificateManager()
        {
            // Falls back to base settings with default XML signature algorithms when no
            // ICryptographicSettings is registered.
            var settings = ServiceLocation.GetInstance<ICryptographicSettings>() ??
                           new CryptographicSettingsBase { XmlSignatureAlgorithms = new XmlSignaturesBase() };
            CryptographicSettings = settings;
            // The endpoint comes from the registered ICloudCustomer, which must therefore be
            // available before this constructor runs.
            jwkEndpoint = ServiceLocation.GetInstance<ICloudCustomer>().GetJwksEndpoint();
            certReader = new StoreTrustReader();
            Rebuild();
        }

        /// <summary>
        /// Lets a caller inject the HTTP handler, certificate reader and endpoint; a null handler
        /// makes Rebuild create a new HttpClientHandler.
        /// </summary>
        public CloudCertificateManager(
            HttpMessageHandler handler,
            ICryptographicSettings cryptographicSettings,
            IStoreTrustCertificateReader reader,
            string jwkEndpointUrl)
        {
            CryptographicSettings = cryptographicSettings;
            alternativeHttpHandler = handler;
            certReader = reader;
            jwkEndpoint = jwkEndpointUrl;                
            Rebuild();
        }

        public void SetStoreCertificate(string id, X509Certificate2 cert)
        {
            storeCertificate = cert;
            // Uses the indexer rather than Add so an existing entry with the same id is replaced,
            // not kept.
            this[id] = cert;
        }

        public void SetAuthEncryptCertificate(string id, X509Certificate2 cert)
        {
            authEncryptCertificate = cert;
            this[id] = cert;
        }

        public void AddAuthSignatureVerifyCertificate(string id, X509Certificate2 cert)
        {
            authSignatureVerifyCertificates.Add(cert);
            this[id] = cert;
        }

        public X509Certificate2 GetStoreCertificate()
        {
            return storeCertificate;
        }

        public X509Certificate2 GetAuthEncryptCertificate()
        {
            return authEncryptCertificate;
        }

        public X509Certificate2[] GetAuthSignatureVerifyCertificates()
        {
            return authSignatureVerifyCertificates.ToArray();
        }

        /// <summary>
        /// Does not clear dict or the signature set first, so certificates from earlier runs remain
        /// and entries with the same ids are replaced.
        /// </summary>
        public void Rebuild()
        {
            var storeCert = certReader.GetStoreCertificate(Framework.Settings.CertificateStoreName.Name, DSStoreLocation);
            // The store certificate is keyed by its thumbprint converted from hex to web-safe
            // base64, not by the hex string itself.
            SetStoreCertificate(ToJwtThumbprint(storeCert.Thumbprint), storeCert);

            var client = new JwksClientAsync(alternativeHttpHandler ?? new HttpClientHandler());
            // These flags persist across attempts, so "sig" found on attempt 1 and "enc" found on
            // attempt 2 together count as success.
            var hasSignature = false;
            var hasEncryption = false;
            var attempts = 0;

            // JWK certificates are obtained from the well-known endpoint.
            // Another caller may be requesting its own JWK certificates from the same endpoint at the same time,
            // so we retry up to JWK_RETRY_MAX_ATTEMPTS to allow the JWK certificates to be produced.
            //
            // We determine success if we find both "sig" and "enc" certificates at the well-known endpoint.
            // We will throw an exception if all retries fail, since we cannot proceed without the JWK certificates.
            do
            {
                ++attempts;
                try
                {
                    var jwks = AsyncUtilities.GetSyncResult(() => client.GetJwks(jwkEndpoint));
                    if (jwks != null)
                    {
                        foreach (var jwk in jwks.Keys)
                        {
                            if (jwk.CertificateChain != null && jwk.CertificateChain.Count > 0)
                            {
                                // Only the first certificate of each chain is used; keys without a
                                // chain are skipped, as are uses other than the exact lowercase
                                // strings "sig" and "enc".
                                var cert = new X509Certificate2(Convert.FromBase64String(jwk.CertificateChain[0]));
                                if (jwk.PublicKeyUse == "sig")
                                {
                                    hasSignature = true;
                                    AddAuthSignatureVerifyCertificate(jwk.KeyId, cert);
                                }
                                else if (jwk.PublicKeyUse == "enc")
                                {
                                    hasEncryption = true;
                                    SetAuthEncryptCertificate(jwk.KeyId, cert);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in one attempt, including bad base64 or certificate bytes, is only
                    // logged; flags and certificates set earlier in that attempt stay set.
                    tracer.WriteError(string.Format("[CloudCertificateManager] Failed attempt {0} to obtain JWK certificates from {1}: {2}", attempts, jwkEndpoint, ex));
                }

                if (!hasSignature || !hasEncryption)
                {
                    // Also sleeps after the last failing attempt: with four failures the loop
                    // waits 4 × 3000 ms, about 12 seconds, before the throw below.
                    Thread.Sleep(JWK_RETRY_WAIT_MILLIS);
                }
            }
            while (attempts <= JWK_RETRY_MAX_ATTEMPTS && (!hasSignature || !hasEncryption));

            if (hasSignature && hasEncryption)
            {
                tracer.WriteVerbose("[CloudCertificateManager] Successfully obtained JWK certificates from well-known endpoint: " + jwkEndpoint);
            }
            else
            {
                // Reached when either use is still missing after all attempts, so construction
                // fails here.
                throw new Exception("[CloudCertificateManager] Failed to obtain JWK certificates from well-known endpoint: " + jwkEndpoint);
            }
        }

        private static string ToJwtThumbprint(string certificateThumbprint)
        {
            // A hex thumbprint of 40 characters becomes 20 bytes before the base64 step.
            return certificateThumbprint.FromHex().ToWebsafeBase64(true);
        }

        public X509Certificate2 this[string key]
        {
            // Throws KeyNotFoundException for an unknown id, unlike TryGetValue.
            get { return dict[key]; }
            set { dict[key] = value; }
        }

        public ICollection<string> Keys
        {
            get
            {
                // ConcurrentDictionary returns a snapshot copy, so later changes do not appear in
                // this collection.
                return dict.Keys;
            }
        }

        public ICollection<X509Certificate2> Values
        {
            get { return dict.Values; }
        }

        public int Count
        {
            get { return dict.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(string key, X509Certificate2 value)
        {
            // TryAdd silently ignores an existing key rather than throwing as IDictionary.Add
            // usually does; the indexer is the way to replace an entry.
            dict.TryAdd(key, value);
        }

        public void Add(KeyValuePair<string, X509Certificate2> item)
        {
            dict.TryAdd(item.Key, item.Value);
        }

        public void Clear()
        {
            dict.Clear();
        }

        public bool Contains(KeyValuePair<string, X509Certificate2> item)
        {
            // ConcurrentDictionary implements this member explicitly, so this call binds to LINQ's
            // Enumerable.Contains, a linear scan comparing key and value.
            return dict.Contains(item);
        }

        public bool ContainsKey(string key)
        {
            return dict.ContainsKey(key);
        }

        /// <summary>
        /// The cast reaches ConcurrentDictionary's explicit ICollection implementation, which is
        /// not callable on the dictionary type directly.
        /// </summary>
        public void CopyTo(KeyValuePair<string, X509Certificate2>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, X509Certificate2>>)dict).CopyTo(array, arrayIndex);
        }

        public System.Collections.Generic.IEnumerator<KeyValuePair<string, X509Certificate2>> GetEnumerator()
        {
            // The enumerator does not throw when the dictionary changes during enumeration, and it
            // may or may not show those changes.
            return dict.GetEnumerator();
        }

        public bool Remove(string key)
        {
            X509Certificate2 removed;
            return dict.TryRemove(key, out removed);
        }

        public bool Remove(KeyValuePair<string, X509Certificate2> item)
        {
            // Removes the entry only when both the key and the value match the stored pair.
            return ((ICollection<KeyValuePair<string, X509Certificate2>>)dict).Remove(item);
        }

        public bool TryGetValue(string key, out X509Certificate2 value)
        {
            return dict.TryGetValue(key, out value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        public ICryptographicSettings CryptographicSettings { get; }

    }
}
