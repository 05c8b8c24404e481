/*
 * Requests a token over HTTP Basic authentication in two rounds. Authenticate posts a request
 * token naming the token issuing service; a 401-style reply with a Basic challenge is reported as
 * ChallengeReceived so the caller can retry with credentials, while any other web error is
 * rethrown. A reply counts as success only with status 200 and the exact request token response
 * content type; the body is then parsed by the shared base-class helper. The constructor's four
 * settings are fixed for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.HttpBasic
{
    public class HttpBasicAuthenticator : AuthenticatorBase
    {
        private string ServiceUrl
        {
            get;
            set;
        }

        private string TokenIssuingServiceId
        {
            get;
            set;
        }

        private string TokenIssuingServiceUrl
        {
            get;
            set;
        }

        private TimeSpan TokenLifetime
        {
            get;
            set;
        }

        /// <summary>
        /// ServiceUrl is where the request is sent, while the token issuing id and URL go inside
        /// the request body.
        /// </summary>
        public HttpBasicAuthenticator(string serviceUrl, string tokenIssuingServiceId, string tokenIssuingServiceUrl, TimeSpan tokenLifetime)
        {
            ServiceUrl = serviceUrl;
            TokenIssuingServiceId = tokenIssuingServiceId;
            TokenIssuingServiceUrl = tokenIssuingServiceUrl;
            TokenLifetime = tokenLifetime;
        }

        /// <summary>
        /// The additional headers are forwarded unchanged on every call, so credentials or context
        /// the server needs on the second round must be supplied here by the caller.
        /// </summary>
        public HttpBasicAuthResult Authenticate(IDictionary<string, string> additionalHeaders)
        {
            // Create a Request Token -> Send and get it back.
            HttpWebResponse response;

            try
            {

                // The lifetime is sent in TimeSpan's default text form, for example twenty minutes
                // becomes 00:20:00.
                response = TokenIssuingClient.RequestToken(
                    ServiceUrl,
                    new RequestToken
                        {
                            ServiceId = TokenIssuingServiceId,
                            ServiceUrl = TokenIssuingServiceUrl,
                            RequestedLifetime = TokenLifetime.ToString(),
                            RequestTokenTemplate = ""
                            },

                     // primary token not used
                    primaryToken: null,

                    // languages
                    languages: null,

                    // cookie container
                    cookieContainer: null,

                    // accepted response types
                    acceptedResponseTypes: new[] {"application/vnd.obrotro.requesttokenresponse+xml"},

                    // dictionary of additional headers (e.g. context info)
                    additionalHeaders: additionalHeaders);
            }
            catch (WebException we)
            {
                // Only a Basic challenge is turned into a result; other protocol errors such as
                // 403 or 500 fall through to the rethrow.
                if (IsHttpBasicChallenge(we))
                {
                    // We challenged on Http basic; expect PTC the next time around
                    return new HttpBasicAuthResult
                               {
                                   State = AuthResultState.ChallengeReceived
                               };

                }
                // Rethrowing with a bare throw keeps the original stack trace for the caller.
                throw;
            }

            // Check for success or error:
            //      Status code: 200
            //      Content Type: vnd.obrotro.requesttokenresponse+xml
            if (response.StatusCode != HttpStatusCode.OK || !"application/vnd.obrotro.requesttokenresponse+xml".Equals(response.ContentType))
            {
                // Status code and content type are stored in Data so a handler can see which of
                // the two checks failed.
                var webException = new WebException("Unexpected response. Wrong status code or mime type");
                webException.Data["HttpStatusCode"] = response.StatusCode;
                webException.Data["ContentType"] = response.ContentType;
                throw webException;
            }

            // ProcessRequestToken throws RequestTokenResponseException if the body matches no
            // known message shape, so a returned result always carries a token response.
            var result = new HttpBasicAuthResult
                             {
                                 RequestTokenResponse = ProcessRequestToken(response),
                                 State = AuthResultState.TokenResponseReceived,
                             };

            return result;
        }

        /// <summary>
        /// Only a protocol error that has a response with headers can carry a challenge; timeouts
        /// and connection failures return false.
        /// </summary>
        private static bool IsHttpBasicChallenge(WebException we)
        {
            if (we.Status != WebExceptionStatus.ProtocolError ||
                we.Response == null ||
                we.Response.Headers == null)
            {
                return false;
            }

            var challenge = we.Response.Headers["WWW-Authenticate"];
            // This is a case-sensitive substring test, so a header listing several schemes matches
            // if any text in it contains "Basic".
            return challenge != null && challenge.Contains("Basic");
        }
    }
}
