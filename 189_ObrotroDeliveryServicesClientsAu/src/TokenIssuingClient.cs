/*
 * Sends ObneZo token messages to a token issuing service as XML over POST. RequestToken builds the
 * request from optional accept types, languages, the current ASP.NET user agent, cookies, extra
 * headers and an ObneZo primary token, writes the request token body and hands the raw response
 * back for the caller to inspect. DestroyToken revokes a token and checks and parses the reply
 * itself, and ParseResponseForTokenResponse reads a plain token response from a response the
 * caller already holds. All replies are obtained through HttpHelpers.ReceiveResponse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication
{
    public static class TokenIssuingClient
    {
        /// <summary>
        /// Headers are set first and the body written last; the response is returned unparsed, so
        /// status and content type checks belong to the caller.
        /// </summary>
        public static HttpWebResponse RequestToken(string url, RequestToken requestToken, string primaryToken, string languages, CookieContainer cookieContainer, IEnumerable<string> acceptedResponseTypes, IDictionary<string, string> additionalHeaders)
        {
            var request = ProxyingWebRequest.Create(url, false);
            request.Method = "POST";
            request.ContentType = "application/vnd.obrotro.requesttoken+xml";

            if (acceptedResponseTypes != null)
            {
                // Several types are joined with a comma and space, e.g. two types give "a, b".
                request.Accept = string.Join(", ", acceptedResponseTypes);
            }

            if (!string.IsNullOrEmpty(languages))
            {
                request.Headers.Add("Accept-Language", languages);
            }

            // Outside an ASP.NET request HttpContext.Current is null, and the request keeps its
            // default user agent.
            if (HttpContext.Current != null && !string.IsNullOrEmpty(HttpContext.Current.Request.UserAgent))
            {
                request.UserAgent = HttpContext.Current.Request.UserAgent;
            }

            if (cookieContainer != null)
            {
                request.CookieContainer = cookieContainer;
            }

            if ((additionalHeaders != null) && (additionalHeaders.Count > 0))
            {
                foreach (var kvp in additionalHeaders)
                {
                    request.Headers.Add(kvp.Key, kvp.Value);
                }
            }

            if (!string.IsNullOrEmpty(primaryToken))
            {
                // For a token abc123 the header reads "ObneZo abc123".
                request.Headers.Add("Authorization", string.Format("{0} {1}", "ObneZo", primaryToken));
            }

            // All headers must be set before this point, because the body is written through the
            // stream opened here.
            var outputStream = request.GetRequestStream();
            requestToken.Write(outputStream);
            // Closing the stream completes the body before the response is awaited.
            outputStream.Close();

            return HttpHelpers.ReceiveResponse(request);
        }

        /// <summary>
        /// The short form the authenticators call: no languages and no cookie container.
        /// </summary>
        public static HttpWebResponse RequestToken(string url, RequestToken requestToken, string primaryToken = null, IEnumerable<string> acceptMimeTypes = null, IDictionary<string, string> extraHeaders = null)
        {
            // Passes null for languages and the cookie container.
            return RequestToken(url, requestToken, primaryToken, null, null, acceptMimeTypes, extraHeaders);
        }

        /// <summary>
        /// Revokes a token by posting it both in the body and as the ObneZo credential.
        /// </summary>
        public static DestroyTokenResponse DestroyToken(string tokenIssuingServiceUrl, string token)
        {
            /* Parameter Check */
            if (string.IsNullOrEmpty(token))
            {
                // The token is checked before the URL, so a call missing both reports the token.
                throw new ArgumentNullException("token");
            }
            if (string.IsNullOrEmpty(tokenIssuingServiceUrl))
            {
                throw new InvalidOperationException("Not Initialzed");
            }

            /* Construct Destroy Token Request Message */
            var destroyToken = new DestroyToken { Token = token };

            var request = ProxyingWebRequest.Create(tokenIssuingServiceUrl, false);
            request.ContentType = "application/vnd.obrotro.destroytoken+xml";
            request.Accept = "application/vnd.obrotro.destroytokenresponse+xml";
            request.Method = "POST";
            // The token being destroyed also authenticates the request, so it appears both here
            // and in the message body.
            request.Headers.Add("Authorization", string.Format("{0} {1}", "ObneZo", token));

            /* Write Destroy Token Message */
            using (var writeStream = request.GetRequestStream())
            {
                destroyToken.Write(writeStream);
            }

            var response = HttpHelpers.ReceiveResponse(request);

            // This is an exact ordinal match, so a content type carrying parameters such as a
            // charset is rejected.
            if (!"application/vnd.obrotro.destroytokenresponse+xml".Equals(response.ContentType))
            {
                throw new DestroyTokenResponseException();
            }

            /* Parse Destroy Token Response Message */
            DestroyTokenResponse destroyTokenResponse;
            using (var readStream = response.GetResponseStream())
            {
                destroyTokenResponse = DestroyTokenResponse.Read(readStream);
            }

            return destroyTokenResponse;
        }

        public static RequestTokenResponse ParseResponseForTokenResponse(HttpWebResponse response)
        {
            // Only the plain RequestTokenResponse shape is tried here, unlike the base-class
            // helper, which tries the credential-update variants first.
            var tokenResponse = RequestTokenResponseFactory<RequestTokenResponse>.Read(response.GetResponseStream());
            if (tokenResponse != null)
            {
                return tokenResponse;
            }
            throw new RequestTokenResponseException();
        }
    }
}
