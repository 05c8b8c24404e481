/*
 * Exchanges an already issued token for a new token from the service at ServiceUrl. A 200 response
 * with the expected MIME type becomes a processed token response, and an ObneZo challenge becomes
 * a parsed challenge in the result. Any other failure propagates as a plain exception, unwrapped.
 * The constructor stores its arguments without any checks.
 */
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServicesClients.Utilities;
using System;
using System.Collections.Generic;
using System.Net;

namespace Obrotro.DeliveryServicesClients.Authentication.MireTor
{
    public class MireTorAuthenticator : AuthenticatorBase
    {
        private const string RequestTokenResponseMime = "application/vnd.obrotro.requesttokenresponse+xml";

        private string ServiceUrl { get; set; }
        private string TokenIssuingServiceId { get; set; }
        private string TokenIssuingServiceUrl { get; set; }
        private TimeSpan TokenLifetime { get; set; }

        public MireTorAuthenticator(string serviceUrl, string tokenIssuingServiceId, string tokenIssuingServiceUrl, TimeSpan tokenLifetime)
        {
            this.ServiceUrl = serviceUrl;
            this.TokenIssuingServiceId = tokenIssuingServiceId;
            this.TokenIssuingServiceUrl = tokenIssuingServiceUrl;
            this.TokenLifetime = tokenLifetime;
        }

        /// <summary>
        /// generatedToken must not be null, because its Token is sent with the request.
        /// extraHeaders may be null, and it is passed through unchanged as extra request headers.
        /// </summary>
        public MireTorAuthResult Authenticate(RequestTokenResponse generatedToken, IDictionary<string, string> extraHeaders = null)
        {
            HttpWebResponse httpWebResponse;
            try
            {
                httpWebResponse =
                    TokenIssuingClient.RequestToken(
                    this.ServiceUrl,
                    new RequestToken()
                    {
                        ServiceId = this.TokenIssuingServiceId,
                        ServiceUrl = this.TokenIssuingServiceUrl,
                        RequestedLifetime = this.TokenLifetime.ToString(),
                        RequestTokenTemplate = "",
                    },
                    generatedToken.Token,
                    acceptMimeTypes: new string[] { RequestTokenResponseMime },
                    extraHeaders: extraHeaders);
            }
            catch (WebException webEx)
            {
                // Only a failure that ObneZoChallenge recognizes becomes a result. Parse builds a
                // Uri from ServiceUrl, which must be absolute, or a UriFormatException escapes.
                // Anything else is rethrown as is.
                if (ObneZoChallenge.IsObneZoChallenge(webEx))
                {
                    return new MireTorAuthResult()
                    {
                        State = AuthResultState.ChallengeReceived,
                        Challenge = ObneZoChallenge.Parse(webEx, new Uri(ServiceUrl)),
                    };
                }
                else
                {
                    throw;
                }
            }

            // The content type must match exactly, so a Content-Type carrying a charset parameter
            // falls into this error branch even when the status is 200.
            if (httpWebResponse.StatusCode != HttpStatusCode.OK || !RequestTokenResponseMime.Equals(httpWebResponse.ContentType))
            {
                WebException exception = new WebException("Unexpected response. Wrong status code or mime type");
                exception.Data["HttpStatusCode"] = httpWebResponse.StatusCode;
                exception.Data["ContentType"] = httpWebResponse.ContentType;
                throw exception;
            }
            else
            {
                return new MireTorAuthResult()
                {
                    RequestTokenResponse = ProcessRequestToken(httpWebResponse),
                    State = AuthResultState.TokenResponseReceived
                };
            }
        }
    }
}
