/*
 * Builds the headers that a call to a delivery service carries, taken from the incoming ASP.NET
 * request. GetHeadersToForwardToDS always adds an X-Forwarded-For chain (the earlier value plus
 * REMOTE_ADDR) and an agent header holding this machine's host and domain name. It then copies
 * each header named in a shared static set. InitialiseForwardedHeaders can add names to that set,
 * but it always keeps the default names.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Web;

namespace Obrotro.DeliveryServicesClients.Utilities
{
    public static class HeadersHelper
    {
        public const string ObrotroAgentHeaderName = "X-Obrotro-Agent";
        public const string ForwardedForHeaderName = "X-Forwarded-For";

        public static readonly string[] DefaultHeadersToForward = new[]
        {
            "X-Obrotro-Via",                     // Provides the address of the Obrotro FES that sent the request.
            "X-Obrotro-Via-VIP",                 // Provides the address of the client-facing virtual IP address on the Obrotro FES that sent the request.
            "X-Obrotro-AM-CredentialTypes",
            "X-Obrotro-AM-LabelTypes",
            "X-Obrotro-ZonePreference",
            "X-Obrotro-IsUsingHTTPS",
            "X-Obrotro-TrustCertRef",
            "X-Obrotro-AppProtection-Capable",
            "Obrotro-TransactionId"
        };

        /// <summary>
        /// Shared by all callers in the process. Each call to InitialiseForwardedHeaders rebuilds
        /// it from the defaults, so extra names added by an earlier call are dropped.
        /// </summary>
        private static HashSet<string> HeadersToForward = new HashSet<string>(DefaultHeadersToForward);

        public static void InitialiseForwardedHeaders(IEnumerable<string> headers)
        {
            if (headers == null)
            {
                throw new ArgumentNullException("headers");
            }

            // Starting from the defaults means the default names stay in the set whatever the
            // caller passes.
            HeadersToForward = new HashSet<string>(DefaultHeadersToForward);

            HeadersToForward.UnionWith(headers);
        }

        public static Dictionary<string, string> GetHeadersToForwardToDS(HttpRequestBase request)
        {
            var headers = new Dictionary<string, string> {{ ForwardedForHeaderName, GetModifiedForwardedForHeader(request) },
                                                          { ObrotroAgentHeaderName, GetFQDN() }};

            // Headers that are missing or empty in the incoming request are skipped. A name in the
            // set that matches one of the two computed keys would replace the computed value here.
            foreach (var header in HeadersToForward)
            {
                var headerValue = GetHeader(request.Headers, header);
                if (!string.IsNullOrEmpty(headerValue))
                {
                    headers[header] = headerValue;
                }
            }
            return headers;
        }

        public static string GetFQDN()
        {
            var domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            // Example: host web01 and domain corp.local give web01.corp.local, while a host
            // already named web01.corp.local is returned unchanged.
            var hostName = Dns.GetHostName();

            // This is meant to protect against the unlikely scenario where we have a
            // single word domain name, which is the same as the start of the host name
            var hostAndDomain = hostName.EndsWith("." + domainName) ? hostName : hostName + "." + domainName;

            return hostAndDomain;
        }

        public static string GetModifiedForwardedForHeader(HttpRequestBase request)
        {
            var clientIpAddress = request.ServerVariables["REMOTE_ADDR"];
            var existingForwardedFor = GetHeader(request.Headers, ForwardedForHeaderName);

            return !string.IsNullOrEmpty(existingForwardedFor) ? existingForwardedFor + "," + clientIpAddress : clientIpAddress;
        }

        public static string GetHeader(System.Collections.Specialized.NameValueCollection headers, string name)
        {
            // A null collection, or one with no keys, yields null, which callers treat as a
            // missing header.
            if (headers == null || !headers.HasKeys())
            {
                return null;
            }

            return headers[name];
        }
    }
}
