/*
 * Fetches a claims principal from a validation service with an HTTP GET and parses the XML
 * response body into a Principal. The public method checks the URL, delegates to the private
 * request helper, and turns a WebException recognised by ObneZoChallenge into a parsed challenge
 * with a null result; other web errors propagate.
 */
using Obrotro.DeliveryServices.Security.Claims.Xml;
using Obrotro.DeliveryServicesClients.Utilities;
using System;
using System.Net;

namespace Obrotro.DeliveryServicesClients.TokenValidation
{
    [Serializable()]
    public class TokenClaimsEnumerator : ITokenClaimsEnumerator
    {
        #region Unit Testable
        public Principal GetClaimsPrincipal(string validationServiceUrl, string validationServiceToken, out ObneZoChallenge challenge)
        {
            // Set before anything can return, because C# requires an out parameter to be assigned
            // on every normal return; a successful fetch leaves it null.
            challenge = null;
            if (string.IsNullOrEmpty(validationServiceUrl))
            {
                throw new ArgumentNullException("validationServiceUrl");
            }

            try
            {
                return GetPrincipalForToken(validationServiceUrl, validationServiceToken);
            }
            catch (WebException webEx)
            {
                if (ObneZoChallenge.IsObneZoChallenge(webEx))
                {
                    // The challenge is parsed against the service URL, and the null principal
                    // tells callers to use the challenge instead.
                    challenge = ObneZoChallenge.Parse(webEx, new Uri(validationServiceUrl));
                    return null;
                }
                else
                {
                    // A bare throw keeps the original stack trace.
                    throw;
                }
            }
        }

        private static Principal GetPrincipalForToken(string validationUrl, string validationServiceToken)
        {
            // Requests the claims-identity XML media type that Principal.Read below parses.
            HttpRequestParameters requestParameters = new HttpRequestParameters
            {
                Accept = "application/vnd.obrotro.claimsidentity+xml",
                Method = "GET"
            };

            WebResponseWrapper wrapper = HttpHelpers.ReceiveResponse(
                validationUrl,
                validationServiceToken,
                requestParameters,
                (object)null,
                (CookieContainer)null,
                false);

            Principal principal = Principal.Read(wrapper.Response.GetResponseStream());
            return principal;
        }
        #endregion
    }
}
