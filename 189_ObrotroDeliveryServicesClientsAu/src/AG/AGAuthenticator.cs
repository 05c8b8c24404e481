/*
 * Authenticates a client HTTP request against a token-issuing service. It forwards selected
 * request headers, plus any Authorization header in the GallaVik scheme, to ServiceUrl and turns
 * the outcome into an AGAuthenticationResult. A 200 response with the expected MIME type yields a
 * processed token response. A 401 carrying WWW-Authenticate yields an AGChallengeActionResult,
 * which later replays that challenge header to the client as a 401. Every other failure, including
 * a wrong status or content type, reaches the caller wrapped in AGAuthenticatorException, and all
 * settings are checked once in the constructor.
 */
using System.Web.Mvc;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServicesClients.Utilities;
using System;
using System.Linq;
using System.Net;
using System.Web;
using System.Collections.Specialized;

namespace Obrotro.DeliveryServicesClients.Authentication.AG
{
    /// <summary>
    /// Carries one of two outcomes: Authenticate sets RequestTokenResponse with
    /// TokenResponseReceived, or ChallengeActionResult with ChallengeReceived, and leaves the other
    /// property null.
    /// </summary>
    public class AGAuthenticationResult
    {
        /// <summary>
        /// Request processing status
        /// </summary>
        public AuthResultState Result
        {
            get;
            set;
        }

        /// <summary>
        /// Status 200 response from DS service if request was successful
        /// </summary>
        public RequestTokenResponse RequestTokenResponse
        {
            get;
            set;
        }

        /// <summary>
        /// Status 401 response from DS/AS if the user is unknown or credentials are wrong
        /// </summary>
        public ActionResult ChallengeActionResult
        {
            get;
            set;
        }
    }

    public class AGAuthenticator : AuthenticatorBase
    {
        /// <summary>
        /// The trailing space is part of the prefix, so the scheme name must be followed by a
        /// space, and the case-sensitive StartsWith check needs this exact spelling.
        /// </summary>
        private const string GallaVikScheme = "GallaVik ";
        /// <summary>
        /// Used both as the only Accept type sent and as the exact Content-Type required on
        /// success, so a response that adds any parameter to its Content-Type is rejected.
        /// </summary>
        private const string RequestTokenResponseMime = "application/vnd.obrotro.requesttokenresponse+xml";
        private string ServiceUrl { get; set; }
        private string TokenIssuingServiceId { get; set; }
        private string TokenIssuingServiceUrl { get; set; }
        private TimeSpan RequestedTokenLifetime { get; set; }

        /// <summary>
        /// This class authenticates against an Access Gateway appliance.
        /// </summary>
        /// <param name="serviceUrl"></param>
        /// <param name="tokenIssuingServiceId"></param>
        /// <param name="tokenIssuingServiceUrl"></param>
        /// <param name="requestedTokenLifetime"></param>
        public AGAuthenticator(string serviceUrl, string tokenIssuingServiceId, string tokenIssuingServiceUrl, TimeSpan requestedTokenLifetime)
        {
            // Empty strings are rejected here as well as null, with ArgumentNullException. The
            // lifetime must be strictly positive, so TimeSpan.Zero throws.
            if (string.IsNullOrEmpty(serviceUrl)) throw new ArgumentNullException("serviceUrl");
            if (string.IsNullOrEmpty(tokenIssuingServiceId)) throw new ArgumentNullException("tokenIssuingServiceId");
            if (string.IsNullOrEmpty(tokenIssuingServiceUrl)) throw new ArgumentNullException("tokenIssuingServiceUrl");
            if (requestedTokenLifetime <= TimeSpan.Zero) throw new ArgumentOutOfRangeException("requestedTokenLifetime");

            this.ServiceUrl = serviceUrl;
            this.TokenIssuingServiceId = tokenIssuingServiceId;
            this.TokenIssuingServiceUrl = tokenIssuingServiceUrl;
            this.RequestedTokenLifetime = requestedTokenLifetime;
        }

        /// <summary>
        /// Authenticates
        /// </summary>
        /// <param name="clientRequest"></param>
        /// <param name="passwordSupplied">Indicated whether the client request included a password</param>
        /// <returns></returns>
        public AGAuthenticationResult Authenticate(HttpRequestBase clientRequest, out bool passwordSupplied)
        {
            //Assume that a password is being supplied.
            passwordSupplied = true;

            // Any exception in this block, including a WebException rethrown by the inner catch
            // and the unexpected-response exception built below, reaches the caller as
            // AGAuthenticatorException with the original as InnerException. passwordSupplied has
            // already been set to true by then.
            try
            {
                if (string.IsNullOrEmpty(this.ServiceUrl))
                {
                    throw new InvalidOperationException("ServiceUrl");
                }

                //Call our Service
                var dsAGHeaders = HeadersHelper.GetHeadersToForwardToDS(clientRequest);

                // Only an Authorization header in the GallaVik scheme is forwarded; other
                // schemes are dropped.
                String authHeader = GetGallaVikAuthHeader(clientRequest.Headers);
                if (!string.IsNullOrEmpty(authHeader))
                {
                    dsAGHeaders.Add("Authorization", authHeader);
                }

                HttpWebResponse httpWebResponse;

                try
                {
                    // The lifetime travels as TimeSpan.ToString(), so eight hours is sent as
                    // "08:00:00". Only the token-response MIME type is offered in Accept.
                    httpWebResponse = TokenIssuingClient.RequestToken(
                        this.ServiceUrl,
                        new RequestToken()
                        {
                            ServiceId = this.TokenIssuingServiceId,
                            ServiceUrl = this.TokenIssuingServiceUrl,
                            RequestedLifetime = this.RequestedTokenLifetime.ToString(),
                            RequestTokenTemplate = "",
                        },
                        acceptMimeTypes: new string[] { RequestTokenResponseMime },
                        extraHeaders: dsAGHeaders);
                }
                catch (WebException wex)
                {
                    // Response is null when the failure produced no HTTP response, for example a
                    // timeout, so the null check below covers that case before the status is read.
                    var httpResponse = (HttpWebResponse)wex.Response;

                    // Only a 401 that carries WWW-Authenticate counts as a credential challenge. A
                    // bare 401 or any other status is rethrown and then wrapped by the outer
                    // catch.
                    if (httpResponse != null &&
                        (httpResponse.StatusCode == HttpStatusCode.Unauthorized) &&
                        httpResponse.Headers != null &&
                        httpResponse.Headers.AllKeys.Contains("WWW-Authenticate"))
                    {
                        //Invalid Credentials.
                        return new AGAuthenticationResult()
                        {
                            Result = AuthResultState.ChallengeReceived,
                            ChallengeActionResult = new AGChallengeActionResult(httpResponse),
                        };
                    }
                    else
                    {
                        throw;
                    }
                }

                if (httpWebResponse.StatusCode != HttpStatusCode.OK || !RequestTokenResponseMime.Equals(httpWebResponse.ContentType))
                {
                    // Data records the actual status and content type for diagnosis. The exception
                    // is thrown inside the outer try, so it ends up as the InnerException of
                    // AGAuthenticatorException.
                    WebException exception = new WebException("Unexpected response from AG. Wrong status code or mime type");
                    exception.Data["HttpStatusCode"] = httpWebResponse.StatusCode;
                    exception.Data["ContentType"] = httpWebResponse.ContentType;
                    throw exception;
                }
                else
                {
                    // Without a forwarded GallaVik header, passwordSupplied stays true.
                    if (authHeader != null)
                    {
                        // A plain substring test on the whole header. Example: a header holding
                        // password="" or no "password=" at all sets false, while one holding
                        // password="x" keeps true.
                        if (!authHeader.Contains("password=") || authHeader.Contains("password=\"\""))
                        {
                            passwordSupplied = false;
                        }
                    }

                    // The body is converted by the base class's ProcessRequestToken. Only this
                    // success path returns TokenResponseReceived.
                    return new AGAuthenticationResult()
                    {
                        RequestTokenResponse = ProcessRequestToken(httpWebResponse),
                        Result = AuthResultState.TokenResponseReceived
                    };
                }
            }
            catch (Exception e)
            {
                throw new AGAuthenticatorException("Authenticate encountered an exception.", e);
            }
        }

        /// <summary>
        /// Look for the Authorization header in GallaVik Scheme. (Not using WebClientHandler for this because it lowercases the scheme which is a no-no in citrixaghttp spec).
        /// </summary>
        /// <returns>Authorization header in GallaVik scheme, null if one is not found</returns>
        private static String GetGallaVikAuthHeader(NameValueCollection headers)
        {
            string authHeaderValue = HeadersHelper.GetHeader(headers, "Authorization");
            // Any Authorization value that is missing or in another scheme yields null, which
            // makes Authenticate skip forwarding it.
            if (!IsAGHeader(authHeaderValue))
            {
                return null;
            }

            return authHeaderValue;
        }

        /// <summary>
        /// Looks for proper GallaVik in Auth header
        /// </summary>
        private static bool IsAGHeader(string authHeaderValue)
        {
            // Requires the exact prefix plus at least one more character. For example, "GallaVik "
            // alone and "gallavik x" both return false.
            return (authHeaderValue != null &&
                    authHeaderValue.StartsWith(GallaVikScheme) &&
                    authHeaderValue.Length > GallaVikScheme.Length);
        }
    }

    /// <summary>
    /// Defers writing the upstream challenge until MVC executes the result, so the 401 reaches the
    /// browser or client that made the original request.
    /// </summary>
    public class AGChallengeActionResult : ActionResult
    {
        private const string AuthenticateHeaderName = "WWW-Authenticate";

        /// <summary>
        /// We get 401 if the user is unknown or credentials are wrong.
        /// </summary>
        /// <param name="responseFromDSAGservice"></param>
        public AGChallengeActionResult(HttpWebResponse responseFromDSAGservice)
        {
            if (responseFromDSAGservice == null)
            {
                throw new ArgumentNullException("responseFromDSAGservice");
            }

            if (responseFromDSAGservice.StatusCode != HttpStatusCode.Unauthorized)
            {
                ArgumentOutOfRangeException ex = new ArgumentOutOfRangeException("responseFromDSAGservice", "StatusCode != 401");
                ex.Data["StatusCode"] = responseFromDSAGservice.StatusCode;
            }

            // The whole upstream header collection is kept, but ExecuteResult copies only
            // WWW-Authenticate from it.
            Headers = responseFromDSAGservice.Headers;
        }

        private WebHeaderCollection Headers
        {
            get;
            set;
        }

        /// <summary>
        /// This returns a 401 response (with GallaVik header added) to the client.
        /// </summary>
        /// <param name="context"></param>
        public override void ExecuteResult(ControllerContext context)
        {
            HttpResponseBase response = context.HttpContext.Response;
            // The status is forced to 401 whatever the upstream status was, and ClearContent drops
            // any buffered body while leaving the headers in place.
            response.StatusCode = (int)HttpStatusCode.Unauthorized;
            response.ClearContent();

            if (Headers != null)
            {
                // When the upstream sent several WWW-Authenticate headers, the collection indexer
                // returns them joined by commas, and they are added as one header.
                string wwwAuthenticateValue = Headers[AuthenticateHeaderName];
                if (wwwAuthenticateValue != null)
                {
                    response.Headers.Add(AuthenticateHeaderName, wwwAuthenticateValue);
                }
            }
        }
    }

    /// <summary>
    /// Authenticate wraps every failure in this type, so callers can catch this one exception and
    /// read the cause from InnerException.
    /// </summary>
    public class AGAuthenticatorException : Exception
    {
        public AGAuthenticatorException()
            : base("")
        {
        }

        public AGAuthenticatorException(string message)
            : base(message)
        {
        }

        public AGAuthenticatorException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
