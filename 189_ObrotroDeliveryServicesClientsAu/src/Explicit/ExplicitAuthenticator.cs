/*
 * Drives an explicit, form-based login against a delivery service. Authenticate either starts the
 * flow by requesting a token from the logon URL, or posts user-entered form fields to the last
 * postback (or cancel) URL, and then classifies the reply. A token reply ends the flow. A forms
 * reply is mapped to an ExplicitState by ProcessFormResponseState, and ProcessFormResponse records
 * the next postback URLs and the state for the following call. All requests share AuthCookies,
 * which carry the server session between calls and are replaced at login start, on token receipt
 * and on cancel.
 */
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Xml;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    [Serializable]
    public class ExplicitAuthenticator : AuthenticatorBase
    {
        private static readonly TraceSource AuthTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Authentication");
        /// <summary>
        /// Both types are joined into the Accept header as "a, b" and passed to the token client;
        /// replies of any other type end in UnexpectedResponseContentTypeException.
        /// </summary>
        private static readonly string[] ExpectedContentTypes = new string[]
        {
            "application/vnd.obrotro.requesttokenresponse+xml",
            "application/vnd.obrotro.authenticateresponse-1+xml"
        };

        public TimeSpan LifeTime { get; set; }
        public string ExplicitLogonUrl { get; private set; }
        public string CurrentFormsUrl { get; set; }
        public string CancelActionFormsUrl { get; set; }
        public string TokenServiceUrl { get; private set; }
        public string TokenServiceId { get; private set; }
        public string LanguagesHeader { get; private set; }
        /// <summary>
        /// Holds the state from the previous response; ProcessFormResponse compares it before
        /// overwriting it, so it reflects the last completed call.
        /// </summary>
        public ExplicitState State { get; private set; }

        /// <summary>
        /// true if previous Authenticate call returned BadRequest error during explicit flow
        /// </summary>
        private bool RetriedOnBadRequest { get; set; }

        /// <summary>
        /// One container per authenticator, reused by every request so the server's session cookies
        /// survive between form posts; reset replaces the instance rather than clearing it.
        /// </summary>
        private CookieContainer AuthCookies = new System.Net.CookieContainer();

        public ExplicitAuthenticator(
            string protocolName,
            string explicitUrl,
            string tokenServiceId,
            string tokenServiceUrl,
            TimeSpan tokenLifetime,
            string languagesHeader)
        {
            // State is set before validation, so a half-built instance is never observable with
            // another state.
            State = ExplicitState.UnInitialized;
            if (String.IsNullOrEmpty(explicitUrl))
            {
                throw new ArgumentOutOfRangeException("explicitUrl");
            }
            if (String.IsNullOrEmpty(tokenServiceId))
            {
                throw new ArgumentOutOfRangeException("tokenServiceId");
            }
            if (String.IsNullOrEmpty(tokenServiceUrl))
            {
                throw new ArgumentOutOfRangeException("tokenServiceUrl");
            }
            // Zero and negative lifetimes are rejected, e.g. TimeSpan.Zero throws.
            if (tokenLifetime <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("tokenLifetime");
            }

            ExplicitLogonUrl = explicitUrl;
            // Until a forms reply supplies a postback URL, form posts go to the token service URL.
            CurrentFormsUrl = tokenServiceUrl;
            TokenServiceId = tokenServiceId;
            TokenServiceUrl = tokenServiceUrl;
            LifeTime = tokenLifetime;
            LanguagesHeader = languagesHeader;
            ProtocolName = protocolName;
        }

        public string ProtocolName { get; set; }

        public LoginRet Authenticate(ActionType type, IDictionary<string, List<string>> postParams, IDictionary<string, string> extraHeaders = null)
        {
            string requestUrl = null;
            try
            {
                HttpWebResponse resp;
                var ret = new LoginRet();

                // Login restarts the protocol from scratch, discarding any cookies from an earlier
                // attempt so the server opens a fresh session.
                if (type == ActionType.Login)
                { // starting the protocol 
                    requestUrl = ExplicitLogonUrl;

                    ResetCookieContainer();

                    var request = new RequestToken
                    {
                        ServiceId = TokenServiceId,
                        ServiceUrl = TokenServiceUrl,
                        RequestedLifetime = LifeTime.ToString(),
                        RequestTokenTemplate = ""
                    };

                    State = ExplicitState.UnInitialized;
                    resp = TokenIssuingClient.RequestToken(ExplicitLogonUrl, request, null, LanguagesHeader, AuthCookies, ExpectedContentTypes, extraHeaders);
                }
                else
                {
                    // CancelForm posts to the cancel URL from the last form; every other non-login
                    // action (for example SendForm) posts to the current postback URL. Either may
                    // still be null if no form supplied it.
                    requestUrl = type == ActionType.CancelForm ? CancelActionFormsUrl : CurrentFormsUrl;

                    var accept = string.Join(", ", ExpectedContentTypes);
                    // A null parameter set is posted as an empty form body instead of failing.
                    var formPostBody = HttpHelpers.FormatPostBody(postParams ?? new Dictionary<string, List<string>>());

                    var requestParameters = new HttpRequestParameters
                    {
                        ContentType = "application/x-www-form-urlencoded",
                        Accept = accept,
                        ExtraHeaders = extraHeaders
                    };

                    var response = HttpHelpers.ReceiveResponse(requestUrl, null, requestParameters, formPostBody, AuthCookies, false);
                    resp = response.Response;
                }

                var amStorageValue = AMStorageHelper.GetAMStorageValueFromDSResponse(resp);

                // The content type is compared as an ordinal prefix, so parameters such as a
                // charset suffix still match.
                if (resp.ContentType.StartsWith("application/vnd.obrotro.requesttokenresponse+xml", StringComparison.Ordinal))
                {
                    // the work is done
                    ret.State = ExplicitState.TokenReceived;
                    ret.TokenResponse = ProcessRequestToken(resp);
                    ret.AMStorageHeaderValue = amStorageValue;

                    // Once the token is issued, the login session cookies are no longer needed and
                    // are dropped so a later login starts clean.
                    ResetCookieContainer();

                    State = ret.State;
                    return ret;
                }
                else if (FormsParser.IsFormsProtocolResponse(resp))
                {
                    ret = ProcessFormResponse(type, postParams, resp);
                    ret.AMStorageHeaderValue = amStorageValue;
                    return ret;
                }
                else
                {
                    AuthTraceSource.TraceEvent(TraceEventType.Error, 0, "Login: unexpected response " + resp);
                    throw new UnexpectedResponseContentTypeException(resp.ContentType);
                }
            }
            catch (Exception exception)
            {
                // The URL is captured before the request is sent, so the trace names the endpoint
                // even when the request itself fails.
                AuthTraceSource.TraceEvent(TraceEventType.Error, 0, "ExplicitAuthenticator.Authenticate encountered the following exception while making a request to \"" + requestUrl + "\": " + exception);
                // add the DS URL
                exception.Data["RequestUrl"] = requestUrl;
                // add the action type  
                exception.Data["ActionType"] = type;
                // A bare throw keeps the original stack trace; callers find the request URL and
                // action type in the exception's Data.
                throw;
            }
        }

        /// <summary>
        /// Turns a forms reply into a LoginRet, updating the stored postback URLs and State. It
        /// also performs a single automatic retry when a login form post is rejected as a bad
        /// request.
        /// </summary>
        private LoginRet ProcessFormResponse(ActionType type, IDictionary<string, List<string>> postParams, HttpWebResponse response)
        {
            var ret = new LoginRet();

            XmlDocument xmlResponse;
            string postbackUrl, cancelPostbackUrl;
            bool badRequest;

            ret.State = ProcessFormResponseState(type, response, out postbackUrl, out cancelPostbackUrl, out xmlResponse, out badRequest);

            // The retry applies only when the previous reply was a login form (State is still the
            // old value here), the server flagged error-bad-request, and no retry is already in
            // progress.
            if (ret.State == ExplicitState.Failed && State == ExplicitState.Authenticate && badRequest && !RetriedOnBadRequest)
            {
                // initiate the protocol again
                var protocolRet = Authenticate(ActionType.Login, null);
                // The nested login runs through this method too and clears RetriedOnBadRequest, so
                // the flag is set only after it returns.
                if (protocolRet.State != ExplicitState.Authenticate)
                {
                    // dead, return failure
                    ret.State = ExplicitState.Error;
                    return ret;
                }
                // retry the request once on the new login form
                RetriedOnBadRequest = true;
                // The same post parameters are resent, now to the CurrentFormsUrl from the fresh
                // login form. If this retry is also rejected, the flag blocks further retries and
                // the failure is returned.
                return Authenticate(type, postParams);
            }

            // Cleared on every other path so a later, unrelated bad request gets its own retry.
            RetriedOnBadRequest = false;

            if (ret.State == ExplicitState.ActionCancelled)
            {
                // reset cookies since error occurs when a login session is cancelled or timed out.
                ResetCookieContainer();
            }

            ret.FormsResponse = xmlResponse;
            ret.FormsResponseType = response.ContentType;
            // Failed and cancelled replies carry no postback, so the previous URLs stay in place
            // for those states.
            if (!String.IsNullOrEmpty(postbackUrl))
            {
                CurrentFormsUrl = GetFullUrl(ExplicitLogonUrl, postbackUrl);
                ret.PostBackUrl = CurrentFormsUrl;
            }
            if (!String.IsNullOrEmpty(cancelPostbackUrl))
            {
                CancelActionFormsUrl = GetFullUrl(ExplicitLogonUrl, cancelPostbackUrl);
                ret.CancelPostBackUrl = CancelActionFormsUrl;
            }

            State = ret.State;
            return ret;
        }

        /// <summary>
        /// Fetches the change-credentials form with a GET carrying the caller's token. A forms
        /// reply is processed like a SendForm reply. If the service answers with a challenge
        /// WebException, it is returned in Challenge instead of being thrown.
        /// </summary>
        public LoginRet GetChangeCredentialsForm(string serviceUrl, string token, Dictionary<string, string> extraHeaders)
        {
            var ret = new LoginRet { Challenge = null };
            string amStorageValue = null;
            try
            {
                var response = HttpHelpers.ReceiveResponse(
                    serviceUrl,
                    token,
                    new HttpRequestParameters { Method = "GET", ExtraHeaders = extraHeaders, Accept = string.Join(", ", ExpectedContentTypes) },
                    null,
                    AuthCookies,
                    false);
                var resp = response.Response;
                amStorageValue = AMStorageHelper.GetAMStorageValueFromDSResponse(resp);

                if (FormsParser.IsFormsProtocolResponse(resp))
                {
                    ret = ProcessFormResponse(ActionType.SendForm, null, resp);
                    ret.AMStorageHeaderValue = amStorageValue;
                    return ret;
                }
                AuthTraceSource.TraceEvent(TraceEventType.Error, 0, "GetChangeCredentialForm: unexpected response " + resp);
                // This exception is caught just below; because it is not a WebException,
                // TryGetChallenge rethrows it to the caller.
                throw new UnexpectedResponseContentTypeException(resp.ContentType);
            }
            catch (Exception exception)
            {
                ret.Challenge = TryGetChallenge(exception, serviceUrl);
            }
            ret.AMStorageHeaderValue = amStorageValue;
            return ret;
        }

        /// <summary>
        /// A GET with the caller's token whose 200 body is loaded as XML into FormsResponse.
        /// Non-200 responses and errors follow the same challenge-or-rethrow handling as
        /// GetChangeCredentialsForm.
        /// </summary>
        public LoginRet AllowSelfServiceAccountManagement(string serviceUrl, string token, Dictionary<string, string> extraHeaders)
        {
            var ret = new LoginRet { Challenge = null };
            string amStorageValue = null;
            try
            {
                var webResponse = HttpHelpers.ReceiveResponse(
                    serviceUrl,
                    token,
                    new HttpRequestParameters { Method = "GET", ExtraHeaders = extraHeaders, Accept = string.Join(", ", ExpectedContentTypes) },
                    null,
                    AuthCookies,
                    false);
                var response = webResponse.Response;
                amStorageValue = AMStorageHelper.GetAMStorageValueFromDSResponse(response);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var content = new System.IO.StreamReader(response.GetResponseStream());
                    ret.FormsResponse = new XmlDocument();
                    // A null resolver stops the XML loader from fetching external resources
                    // referenced by the document.
                    ret.FormsResponse.XmlResolver = null;
                    ret.FormsResponse.LoadXml(content.ReadToEnd());
                    ret.AMStorageHeaderValue = amStorageValue;
                    return ret;
                }
                AuthTraceSource.TraceEvent(TraceEventType.Error, 0, "AllowSelfServiceAccountManagement: unexpected response " + response);
                throw new UnexpectedResponseContentTypeException(response.ContentType);
            }
            catch (Exception exception)
            {
                ret.Challenge = TryGetChallenge(exception, serviceUrl);
            }
            ret.AMStorageHeaderValue = amStorageValue;
            return ret;
        }

        /// <summary>
        /// Requests a token for the realm and URI named in the challenge, authenticated with the
        /// given primary token, reusing the login cookies. For example, 20 minutes is sent as
        /// "00:20:00".
        /// </summary>
        public RequestTokenResponse GetTokenForChangePassword(ObneZoChallenge challenge, int tokenLifetimeInMinutes, string languagesHeader, string primaryToken)
        {
            var reqToken = new RequestToken
            {
                ServiceId = challenge.Realm,
                ServiceUrl = challenge.RequestUri.AbsoluteUri,
                RequestedLifetime = TimeSpan.FromMinutes(tokenLifetimeInMinutes).ToString(),
                RequestTokenTemplate = ""
            };

            var response = TokenIssuingClient.RequestToken(TokenServiceUrl, reqToken, primaryToken, languagesHeader, AuthCookies, ExpectedContentTypes, null);
            return TokenIssuingClient.ParseResponseForTokenResponse(response);
        }

        /// <summary>
        /// Converts a WebException that carries a challenge into a parsed challenge for the service
        /// URL; any other exception propagates to the caller.
        /// </summary>
        private ObneZoChallenge TryGetChallenge(Exception ex, string serviceUrl)
        {
            var webException = ex as WebException;
            if (webException != null && ObneZoChallenge.IsObneZoChallenge(webException))
            {
                return ObneZoChallenge.Parse(webException, new Uri(serviceUrl));
            }
            throw ex;
        }

        private static string GetFullUrl(string explicitLogonUrl, string postbackUrl)
        {
            var logonUri = new Uri(explicitLogonUrl);
            var fullUrl = logonUri.Scheme + "://" + logonUri.Host + ":" + logonUri.Port;
            if (!postbackUrl.StartsWith("/"))
            {
                fullUrl += "/";
            }
            fullUrl += postbackUrl;
            return fullUrl;
        }

        protected void ResetCookieContainer()
        {
            AuthCookies = new System.Net.CookieContainer();
        }

        /// <summary>
        /// Maps the parser's Result to an ExplicitState. fail gives Failed, with badRequest set for
        /// error-bad-request. cancelled gives ActionCancelled only when the request was a cancel,
        /// and UnInitialized otherwise. more-info and update-credentials give Authenticate,
        /// FailureMessage or GenericForm depending on the form's buttons. Any other result,
        /// including success, throws UnknownFormException.
        /// </summary>
        private static ExplicitState ProcessFormResponseState(ActionType requestType, HttpWebResponse response, out string postbackUrl, out string cancelPostbackUrl, out XmlDocument xmlResponse, out bool badRequest)
        {
            // The parser reads and consumes the response stream, so the body cannot be read again
            // afterwards.
            var parser = new FormsExplicitParser(response);
            postbackUrl = null;
            cancelPostbackUrl = null;
            xmlResponse = null;
            badRequest = false;
            if (parser.IsFailResult)
            {
                if (parser.Status == FormsElements.StatusErrorBadRequest)
                {
                    badRequest = true;
                }
                return ExplicitState.Failed;
            }
            else if (parser.IsCancelledResult)
            {
                if (requestType == ActionType.CancelForm)
                {
                    // OwnerDocument returns the whole parsed document, which callers render as the
                    // cancel confirmation.
                    xmlResponse = parser.GetNode(FormsParser.AuthResponseElement).OwnerDocument;
                    return ExplicitState.ActionCancelled;
                }
                // A cancellation the client did not ask for (for example a session timeout) sends
                // the caller back to the uninitialised state, so a new login is needed.
                return ExplicitState.UnInitialized;
            }
            else if (parser.IsMoreInfoResult || parser.IsUpdateCredentialsResult)
            {
                // PostbackUrl throws FormsParserException when the element is missing or empty, so
                // every form of these kinds must name a postback.
                postbackUrl = parser.PostbackUrl;
                if (!string.IsNullOrEmpty(parser.CancelPostbackUrl))
                {
                    cancelPostbackUrl = parser.CancelPostbackUrl;
                }
                xmlResponse = parser.GetNode(FormsParser.AuthResponseElement).OwnerDocument;

                // The checks are ordered: a form with login, username and password credentials
                // counts as a login form even if it also has a confirm button.
                if (parser.IsLoginForm)
                {
                    return ExplicitState.Authenticate;
                }
                if (parser.IsFailureMessageForm)
                {
                    return ExplicitState.FailureMessage;
                }
                return ExplicitState.GenericForm;

            }
            throw new UnknownFormException();
        }
    }
}
