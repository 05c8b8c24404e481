// Stands in for the undelivered Obrotro.TrustFabric.ClientSDK assembly: its exception, trace
// modules (handed on to Obrotro.Diagnostics.Tracing), PEM decoding, the caIssuers lookup and the
// HTTP fetch of issuer certificates and CRLs.
namespace Obrotro.TrustFabric.ClientSDK
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Cache;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using Obrotro.Diagnostics.Tracing;

    public class TrustFabricException : Exception
    {
        public TrustFabricException(string message) : base(message)
        {
        }
    }

    public static class TraceModules
    {
        public static readonly TraceModule Core = new TraceModule("TrustFabric.ClientSDK.Core");

        /// <summary>Traces a security-relevant event (a trusted store change) under its event id.</summary>
        public static void TraceSecurity(TraceModule module, int eventId, string format, params object[] args)
        {
            module.TraceWarning("Security event " + eventId + ": " + string.Format(format, args));
        }
    }

    public static class PemEncoding
    {
        /// <summary>Returns the bytes of the first PEM block, or of the whole text read as base64 when it has no armour.</summary>
        public static byte[] Decode(string pem)
        {
            int begin = pem.IndexOf("-----BEGIN", StringComparison.Ordinal);
            if (begin >= 0)
            {
                int bodyStart = pem.IndexOf('\n', pem.IndexOf("-----", begin + 10, StringComparison.Ordinal)) + 1;
                int end = pem.IndexOf("-----END", bodyStart, StringComparison.Ordinal);
                pem = pem.Substring(bodyStart, (end < 0 ? pem.Length : end) - bodyStart);
            }
            return Convert.FromBase64String(new string(pem.Where(c => !char.IsWhiteSpace(c)).ToArray()));
        }
    }

    public static class CertificateExtensions
    {
        private const string AuthorityInfoAccessOid = "1.3.6.1.5.5.7.1.1";
        private static readonly byte[] CaIssuersOid = { 0x2B, 6, 1, 5, 5, 7, 0x30, 2 };

        /// <summary>The http(s) and other URI locations of the caIssuers entries of the authority information access extension.</summary>
        public static List<Uri> GetCAIssuers(X509Certificate2 certificate)
        {
            var result = new List<Uri>();
            X509Extension aia = certificate.Extensions[AuthorityInfoAccessOid];
            if (aia == null)
            {
                return result;
            }
            foreach (byte[] description in Elements(Elements(aia.RawData).First().Value).Select(e => e.Value))
            {
                var parts = Elements(description).ToList();
                Uri uri;
                if (parts.Count == 2 && parts[0].Value.SequenceEqual(CaIssuersOid) && parts[1].Key == 0x86
                    && Uri.TryCreate(Encoding.ASCII.GetString(parts[1].Value), UriKind.Absolute, out uri))
                {
                    result.Add(uri);
                }
            }
            return result;
        }

        /// <summary>Splits DER bytes into (identifier octet, contents) pairs.</summary>
        private static IEnumerable<KeyValuePair<byte, byte[]>> Elements(byte[] der)
        {
            int pos = 0;
            while (pos + 1 < der.Length)
            {
                byte tag = der[pos++];
                int length = der[pos++];
                if (length > 0x80)
                {
                    int count = length & 0x7F;
                    length = 0;
                    while (count-- > 0)
                    {
                        length = (length << 8) | der[pos++];
                    }
                }
                byte[] contents = new byte[length];
                Array.Copy(der, pos, contents, 0, length);
                pos += length;
                yield return new KeyValuePair<byte, byte[]>(tag, contents);
            }
        }
    }

    public static class HttpGetUriReflection
    {
        /// <summary>
        /// GETs each URL and returns the bodies that arrived; a URL that fails is traced and skipped.
        /// </summary>
        /// <param name="urls">Locations to fetch.</param>
        /// <param name="bypassCache">Whether to go to the server even if a cached answer exists (a retry).</param>
        public static IEnumerable<byte[]> RetrieveUrls(IEnumerable<Uri> urls, bool bypassCache)
        {
            var bodies = new List<byte[]>();
            foreach (Uri url in urls)
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        client.CachePolicy = new RequestCachePolicy(bypassCache ? RequestCacheLevel.NoCacheNoStore : RequestCacheLevel.Default);
                        bodies.Add(client.DownloadData(url));
                    }
                }
                catch (WebException e)
                {
                    TraceModules.Core.TraceError("RetrieveUrls {0} failed: {1}", url, e.Message);
                }
            }
            return bodies;
        }
    }
}
