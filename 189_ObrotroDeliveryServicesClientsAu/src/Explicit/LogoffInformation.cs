/*
 * Holds the web logoff URL from a token response together with a relative logoff endpoint, and
 * whether both were supplied. With no response, or an empty logoff URL, both strings are empty and
 * IsLogoffUrlProvided is false. Otherwise the logoff URL must be absolute and the endpoint
 * relative, or the constructor throws ArgumentOutOfRangeException naming the bad URL.
 */
using System;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    using Obrotro.DeliveryServices.Security.Messages.Extensions;

    [Serializable]
    public class LogoffInformation
    {
        public LogoffInformation(RequestTokenResponseWithCredentialUpdateWebLogoff requestTokenResponse, string rfwRelativeLogoffUrl)
        {
            IsLogoffUrlProvided = false;

            this.WebLogoffUrl = string.Empty;
            this.RelativeLogoffEndPointUrl = string.Empty;

            if (requestTokenResponse != null)
            {                                                                  
                var weblogoffUrl = requestTokenResponse.WebLogoffUrl;

                if (string.IsNullOrEmpty(weblogoffUrl))
                {
                    // An absent logoff URL is not an error; the relative endpoint is then not
                    // checked at all.
                    return;
                }

                Uri uri;

                if (!Uri.TryCreate(weblogoffUrl, UriKind.Absolute, out uri))
                {
                    throw new ArgumentOutOfRangeException("requestTokenResponse", "URL: '" + weblogoffUrl + "'");
                }

                // Checked only when a web logoff URL exists; a null endpoint fails TryCreate and
                // throws here.
                if (!Uri.TryCreate(rfwRelativeLogoffUrl, UriKind.Relative, out uri))
                {
                    throw new ArgumentOutOfRangeException("rfwRelativeLogoffUrl", "URL: '" + rfwRelativeLogoffUrl + "'");
                }

                // Values are assigned only after both checks pass, so a thrown exception leaves no
                // partial state.
                this.WebLogoffUrl = weblogoffUrl;
                this.RelativeLogoffEndPointUrl = rfwRelativeLogoffUrl;

                IsLogoffUrlProvided = true;
            }
        }

        public bool IsLogoffUrlProvided { get; private set; }

        public string WebLogoffUrl { get; private set; }

        public string RelativeLogoffEndPointUrl { get; private set; }
    }
}
