using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Exceptions;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Properties;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Security
{
    /// <summary>
    /// Obtains a delegated token from the token service named in a resource provider's challenge,
    /// retrying once with a store token when that service challenges back.
    /// </summary>
    public static class DelegatedTokenClient
    {
        /// <summary>
        /// Display name used to pick the store token service out of the token manager; matched
        /// case-insensitively.
        /// </summary>
        public const string StoreTokenserviceDisplayName = "Dazzle Resource Consumer";

        public const string AuthorizationHeaderName = "Authorization";

        public const string ObneZoSchemeName = "ObneZo";

        /// <summary>
        /// This is synchronous method.
        /// Gets the delegated token.
        /// It first sends request to token service without the "Authorization" header on RTSR to check whether it's on prem scenario or not.
        /// If PA response is 200, then it will extract the delegated token;
        /// Otherwise send the PA response and the UserClaims(as Authorization header) to token service to request, since it's On Cloud scenario.
        /// </summary>
        /// <param name="providerAuthChallenge">The authentication challenge.</param>
        /// <param name="claimsPrincipal">The claims principal.</param>
        /// <returns>The delegated token.</returns>
        /// <exception cref="ArgumentNullException">providerAuthChallenge or claimsPrincipal cannot be null</exception>
        /// <exception cref="DelegatedTokenClientException">RTSR return across domain challenge but client has no authorization header to request.</exception>
        public static string GetDelegatedToken(ObneZoChallenge providerAuthChallenge, IClaimsPrincipal claimsPrincipal)
        {
            if (providerAuthChallenge == null)
            {
                throw new ArgumentNullException("providerAuthChallenge");
            }

            if (claimsPrincipal == null)
            {
                throw new ArgumentNullException("claimsPrincipal");
            }

            // Requests a five-minute token for the realm and URI that issued the provider
            // challenge; the same request body is reused for both attempts.
            var requestToken = new RequestToken()
            {
                RequestTokenTemplate = string.Empty,
                RequestedLifetime = TimeExtensions.Minutes(5).ToString(),
                ServiceId = providerAuthChallenge.Realm,
                ServiceUrl = providerAuthChallenge.RequestUri.ToString(),
            };

            // Only the first challenge location is used; an empty Locations list throws before any
            // request is sent.
            DelegatedTokenRequestResult requestTokenResult = RequestDelegatedToken(providerAuthChallenge.Locations[0], requestToken, null);

            if (requestTokenResult.IsSuccess())
            {
                return requestTokenResult.Token;
            }
            else
            {
                // request token result with different challenge is for federated scenario that requires user claims as authorization header to request resource service.
                requestTokenResult = RequestDelegatedToken(providerAuthChallenge.Locations[0], requestToken, GetTokenServiceToken(claimsPrincipal, requestTokenResult.Challenge.Realm, requestTokenResult.Challenge.RequestUri.ToString()));

                // A second failure, including a second challenge, ends here with an exception
                // rather than another retry.
                if (requestTokenResult == null || !requestTokenResult.IsSuccess())
                {
                    TraceHelper.Tracer.WriteError("[GetDelegatedToken] Request delegated token with authorization token failed.");
                    throw new DelegatedTokenClientException(Resources.DelegatedTokenClientFailedWithAuthorization);
                }

                return requestTokenResult.Token;
            }
        }

        /// <summary>
        /// This is the asynchronous version of GetDelegatedToken.
        /// It first sends request to token service without the "Authorization" header on RTSR to check whether it's on prem scenario or not.
        /// If PA response is 200, then it will extract the delegated token;
        /// Otherwise send the PA response and the UserClaims(as Authorization header) to token service to request, since it's On Cloud scenario.
        /// </summary>
        /// <param name="providerAuthChallenge">The authentication challenge.</param>
        /// <param name="claimsPrincipal">The claims principal.</param>
        /// <returns>A task that represents the asynchronous operation, return the delegated token.</returns>
        /// <exception cref="ArgumentNullException">providerAuthChallenge or claimsPrincipal cannot be null</exception>
        public static async Task<string> GetDelegatedTokenAsync(ObneZoChallenge providerAuthChallenge, IClaimsPrincipal claimsPrincipal)
        {
            if (providerAuthChallenge == null)
            {
                throw new ArgumentNullException("providerAuthChallenge");
            }

            if (claimsPrincipal == null)
            {
                throw new ArgumentNullException("claimsPrincipal");
            }

            // Same request shape as the synchronous path: five-minute lifetime for the provider's
            // realm and URI.
            var requestToken = new RequestToken()
            {
                RequestTokenTemplate = string.Empty,
                RequestedLifetime = TimeExtensions.Minutes(5).ToString(),
                ServiceId = providerAuthChallenge.Realm,
                ServiceUrl = providerAuthChallenge.RequestUri.ToString(),
            };

            // Only the first challenge location is used; an empty Locations list throws here.
            DelegatedTokenRequestResult requestTokenResult = await RequestDelegatedTokenAsync(providerAuthChallenge.Locations[0], requestToken, null);

            if (requestTokenResult.IsSuccess())
            {
                return requestTokenResult.Token;
            }
            else
            {
                // request token result with different challenge is for federated scenario that requires user claims as authorization header to request resource service.
                requestTokenResult = await RequestDelegatedTokenAsync(providerAuthChallenge.Locations[0], requestToken, GetTokenServiceToken(claimsPrincipal, requestTokenResult.Challenge.Realm, requestTokenResult.Challenge.RequestUri.ToString()));

                // No further retry: any unsuccessful second result throws.
                if (requestTokenResult == null || !requestTokenResult.IsSuccess())
                {
                    TraceHelper.Tracer.WriteError("[GetDelegatedTokenAsync] Request delegated token with authorization token failed.");
                    throw new DelegatedTokenClientException(Resources.DelegatedTokenClientFailedWithAuthorization);
                }

                return requestTokenResult.Token;
            }
        }
       
        /// <summary>
        /// Issues a five-minute store token for the given claims and service, serialized for use
        /// after the ObneZo scheme name.
        /// </summary>
        private static string GetTokenServiceToken(IClaimsPrincipal claimsPrincipal, string serviceId, string serviceUrl)
        {
            var storeTokenService = FindStoreTokenService();

            var request = new RequestToken()
            {
                RequestTokenTemplate = string.Empty,
                RequestedLifetime = TimeExtensions.Minutes(5).ToString(),
                ServiceId = serviceId,
                ServiceUrl = serviceUrl
            };

            var requestTokenResponse = storeTokenService.TokenForService(claimsPrincipal, request);
            string token = requestTokenResponse.Serialize();

            return token;
        }

        private static Obrotro.DeliveryServices.Security.Tokens.Interfaces.ITokenService FindStoreTokenService()
        {
            // First throws when no registered service has the store display name; with several
            // matches the first one enumerated wins.
            return ServiceLocation.GetInstance<Obrotro.DeliveryServices.Security.Tokens.Interfaces.ITokenManager>().Services
                .Where(kp => kp.Value.DisplayName.Equals(StoreTokenserviceDisplayName, StringComparison.InvariantCultureIgnoreCase)).Select(kp => kp.Value).First();
        }

        /// <summary>
        /// Posts the request token to url; returns a token, or a challenge when the service answers
        /// with a ObneZo challenge. Any other failure becomes DelegatedTokenClientException.
        /// </summary>
        private static DelegatedTokenRequestResult RequestDelegatedToken(string url, RequestToken requestToken, string token)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }

            if (requestToken == null)
            {
                throw new ArgumentNullException("requestToken");
            }

            if (TraceHelper.Tracer.TraceVerbose)
            {
                // Logs only whether a token is attached, never the token itself.
                TraceHelper.Tracer.WriteVerbose("[RequestDelegatedToken] Request delegated token from: {0}. The request is {1}authorized.", url, string.IsNullOrWhiteSpace(token)?"un":string.Empty);
                TraceHelper.Tracer.WriteVerbose("[RequestDelegatedToken]The token request was for service: {0} at {1}", requestToken.ServiceId, requestToken.ServiceUrl);
            }

            var request = WebRequest.Create(url) as HttpWebRequest;

            if (request == null)
            {
                TraceHelper.Tracer.WriteError("[RequestDelegatedToken] Failed to create a web request.");
                throw new NullReferenceException("request");
            }

            request.Method = "POST";

            request.ContentType = "application/vnd.obrotro.requesttoken+xml";
            request.Accept = "application/vnd.obrotro.requesttokenresponse+xml";
            // A null token sends the request unauthorized; an empty token still adds a header
            // holding only the scheme name.
            if (token != null)
            {
                request.Headers.Add(AuthorizationHeaderName, string.Format("{0} {1}", ObneZoSchemeName, token));
            }

            // The body must be written and the stream closed before GetResponse, or the request is
            // not complete.
            using (Stream ts = request.GetRequestStream())
            {
                requestToken.Write(ts);
            }

            try
            {
                // HttpWebRequest throws WebException on non-success status codes, so challenges
                // arrive through the catch below, not as a response.
                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    if (response == null)
                    {
                        TraceHelper.Tracer.WriteError("[RequestDelegatedToken] Failed to obtain a web response.");
                        throw new NullReferenceException("response");
                    }

                    try
                    {
                        var requestTokenResponse = RequestTokenResponseFactory<RequestTokenResponse>.Read(response.GetResponseStream());
                        return new DelegatedTokenRequestResult
                        {
                            Token = requestTokenResponse.Token,
                            Challenge = null
                        };
                    }
                    catch (Exception exception)
                    {
                        TraceHelper.Tracer.WriteError("[RequestDelegatedToken] Failed to de-serialize the RTSR, the error was: {0}.", exception);
                        // Deserialization errors are wrapped here and then caught by the outer
                        // handler, which wraps them a second time.
                        throw new DelegatedTokenClientException(Resources.DelegatedTokenClientFailed, exception);
                    }
                }
            }
            catch (Exception exception)
            {
                WebException webException = exception as WebException;

                // Only a WebException carrying a ObneZo challenge is turned into a result;
                // every other error is rethrown wrapped.
                if (webException != null && ObneZoChallenge.IsObneZoChallenge(webException))
                {
                    // The request url becomes the challenge's RequestUri, which later scopes the
                    // store token.
                    var challenge = ObneZoChallenge.Parse(webException, new Uri(url));

                    TraceHelper.Tracer.WriteVerbose("[RequestDelegatedToken] Request delegated token from service: {0} at {1} returned a ObneZoSchemeName challenge with reason: {2}.", challenge.Realm, challenge.RequestUri, challenge.Reason);
                    return new DelegatedTokenRequestResult
                    {
                        Token = null,
                        Challenge = challenge
                    };
                }

                TraceHelper.Tracer.WriteError("[RequestDelegatedToken] Failed to obtain a delegated token, the error was: {0}.", exception);
                throw new DelegatedTokenClientException(Resources.DelegatedTokenClientFailed, exception);
            }
        }

        /// <summary>
        /// Async twin of RequestDelegatedToken with the same outcomes.
        /// </summary>
        private static async Task<DelegatedTokenRequestResult> RequestDelegatedTokenAsync(string url, RequestToken requestToken, string token)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }

            if (requestToken == null)
            {
                throw new ArgumentNullException("requestToken");
            }

            if (TraceHelper.Tracer.TraceVerbose)
            {
                TraceHelper.Tracer.WriteVerbose("[RequestDelegatedTokenAsync] Request delegated token from: {0}. The request is {1}authorized.", url, string.IsNullOrWhiteSpace(token) ? "un" : string.Empty);
                TraceHelper.Tracer.WriteVerbose("[RequestDelegatedTokenAsync]The token request was for service: {0} at {1}", requestToken.ServiceId, requestToken.ServiceUrl);
            }

            var request = WebRequest.Create(url) as HttpWebRequest;

            if (request == null)
            {
                TraceHelper.Tracer.WriteError("[RequestDelegatedTokenAsync] Failed to create a web request.");
                throw new NullReferenceException("request");
            }

            request.Method = "POST";

            request.ContentType = "application/vnd.obrotro.requesttoken+xml";
            request.Accept = "application/vnd.obrotro.requesttokenresponse+xml";
            if (token != null)
            {
                request.Headers.Add(AuthorizationHeaderName, string.Format("{0} {1}", ObneZoSchemeName, token));
            }

            // The body is sent before the response is awaited; the order matters as in the
            // synchronous path.
            using (Stream ts = await request.GetRequestStreamAsync())
            {
                requestToken.Write(ts);
            }

            try
            {
                using (var response = await request.GetResponseAsync() as HttpWebResponse)
                {
                    if (response == null)
                    {
                        TraceHelper.Tracer.WriteError("[RequestDelegatedTokenAsync] Failed to obtain a web response.");
                        throw new NullReferenceException("response");
                    }

                    try
                    {
                        var requestTokenResponse = RequestTokenResponseFactory<RequestTokenResponse>.Read(response.GetResponseStream());
                        // A null parsed response yields a null token, which IsSuccess treats as
                        // failure.
                        return new DelegatedTokenRequestResult
                        {
                            Token = requestTokenResponse?.Token,
                            Challenge = null
                        };
                    }
                    catch (Exception exception)
                    {
                        TraceHelper.Tracer.WriteError("[RequestDelegatedTokenAsync] Failed to de-serialize the RTSR, the error was: {0}.", exception);
                        throw new DelegatedTokenClientException(Resources.DelegatedTokenClientFailed, exception);
                    }
                }
            }
            catch (Exception exception)
            {
                WebException webException = exception as WebException;

                // Only ObneZo challenges are returned as results; other errors are wrapped
                // and rethrown.
                if (webException != null && ObneZoChallenge.IsObneZoChallenge(webException))
                {
                    var challenge = ObneZoChallenge.Parse(webException, new Uri(url));

                    TraceHelper.Tracer.WriteVerbose("[RequestDelegatedTokenAsync] Request delegated token from service: {0} at {1} returned a ObneZoSchemeName challenge with reason: {2}.", challenge.Realm, challenge.RequestUri, challenge.Reason);
                    return new DelegatedTokenRequestResult
                    {
                        Token = null,
                        Challenge = challenge
                    };
                }
                
                TraceHelper.Tracer.WriteError("[RequestDelegatedTokenAsync] Failed to obtain a delegated token, the error was: {0}.", exception);
                throw new DelegatedTokenClientException(Resources.DelegatedTokenClientFailed, exception);
            }
        }

        /// <summary>
        /// Delegated token request result
        /// </summary>
        public class DelegatedTokenRequestResult
        {
            /// <summary>
            /// Gets or sets the token.
            /// </summary>
            /// <value>
            /// The token.
            /// </value>
            public string Token { get; set; }

            /// <summary>
            /// Gets or sets the challenge.
            /// </summary>
            /// <value>
            /// The challenge.
            /// </value>
            public ObneZoChallenge Challenge { get; set; }

            /// <summary>
            /// Determines whether is success.
            /// </summary>
            /// <returns>
            ///   <c>true</c> if is success; otherwise, <c>false</c>.
            /// </returns>
            public bool IsSuccess()
            {
                // Success needs a non-blank token and no challenge; a blank token without a
                // challenge also counts as failure.
                return !string.IsNullOrWhiteSpace(Token) && Challenge == null;
            }
        }
    }
}
