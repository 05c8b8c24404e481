/*
 * Static helpers for certificate subjects and URLs. One pulls the CN value out of a certificate
 * subject with a regex. Another rebuilds an http or https URI around a new host name, keeping the
 * port only when it differs from the scheme default. The name helpers return null for null or
 * unmatched input, and unsupported or unparsable URIs come back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace Obrotro.DeliveryServices.Web.Commands
{
    public static class WebSiteUtilities
    {
        /// <summary>
        /// CN must start the string or follow a comma, with optional spaces, and the captured name
        /// runs up to the next comma, so "OU=Org, CN=example.com, O=X" gives "example.com".
        /// </summary>
        private static readonly Regex CommonNameRegex = new Regex("(?:(?:^|\\,)\\s*)CN\\=\\s*(?'commonName'[^\\,]*)(?:\\,|$)");
        /// <summary>
        /// Keys compare ignoring case, and only http and https are handled.
        /// </summary>
        private static readonly Dictionary<string, int> defaultPortsForProtocols = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) {{ Uri.UriSchemeHttp, 80 }, { Uri.UriSchemeHttps, 443 }};

        /// <summary>
        /// Returns the common name in the specified certificate.
        /// </summary>
        public static string GetCertificateCommonName(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return null;
            }

            return ParseCommonName(certificate.Subject);
        }

        /// <summary>
        /// Returns the common name in the specified subjectName.
        /// </summary>
        /// <example>For subjectName = "CN=localhost", Returns "localhost"</example>
        /// <example>For subjectName = "OU=My Org Name, CN=example.com", Returns "example.com"</example>
        public static string ParseCommonName(string subjectName)
        {
            // A null subject is treated as empty, which cannot match, so the method returns null.
            var match = CommonNameRegex.Match(subjectName ?? string.Empty);
            if (!match.Success)
            {
                return null;
            }
            return GetGroupValue(match, "commonName");
        }

        /// <summary>
        /// Updates the specified URI String.
        /// Returns the URI with its host replaced.
        /// </summary>
        public static string UpdateUriHost(string uriString, string hostname)
        {
            try
            {
                var uri = new Uri(uriString);

                var scheme = uri.Scheme;
                if (!uri.IsAbsoluteUri || !defaultPortsForProtocols.ContainsKey(scheme))
                {
                    return uriString;
                }

                var updatedUri = scheme + Uri.SchemeDelimiter + hostname;
                if (uri.Port != defaultPortsForProtocols[scheme])
                {
                    updatedUri += ":" + uri.Port;
                }

                return updatedUri;
            }
            catch (UriFormatException exception)
            {
                // A string that Uri cannot parse is traced and returned unchanged.
                System.Diagnostics.Trace.WriteLine(String.Format("Invalid uri '{0}' in certificate: {1}", uriString, exception));
                return uriString;
            }
        }

        private static string GetGroupValue(Match match, string groupName)
        {
            var group = match.Groups[groupName];
            if (group == null)
            {
                return null;
            }
            return group.Value;
        }
    }
}
