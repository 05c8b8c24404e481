/*
 * Holds the allowed return hosts and decides whether a return URL points at one of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration.WebView
{
    public class WebViewSettings
    {
        public List<string> AllowedReturnHosts { get; set; }

        public bool IsValidReturnUrl(string returnUrl)
        {
            // Empty input or a missing host list rejects the URL rather than allowing everything.
            if (string.IsNullOrEmpty(returnUrl) || this.AllowedReturnHosts == null)
            {
                return false;
            }

            Uri returnUri;
            if (Uri.TryCreate(returnUrl, UriKind.Absolute, out returnUri) == false)
            {
                return false;
            }

            // Only the host is compared, case-insensitively, so the scheme, port and path of the
            // URL don't affect the result; relative URLs have already failed the absolute parse
            // above.
            var testHost = returnUri.Host;
            return this.AllowedReturnHosts.FirstOrDefault(
                h => h.Equals(testHost, StringComparison.InvariantCultureIgnoreCase)) != null;
        }
    }
}
