/*
 * Runs a username-and-password login through an ExplicitAuthenticator kept on AuthManager, plus
 * the related change-credential and self-service account management forms. Login builds the
 * authenticator and asks for the first form. LoginAttempt, SendForm, CancelForm and ResumeForms
 * then forward the posted fields through GetExplicitAuthResult, which turns the authenticator's
 * state into a success view, a form document whose postback URLs point back at this controller, or
 * a logged exception. Bounce and ResumeForms carry one credential field across a client-side
 * redirect by holding it in session. Every call to the authenticator forwards the request headers
 * plus a storage header read from a client cookie, then writes the returned value back to that
 * cookie. Login must run first in the session, because the other login steps need
 * AuthManager.ExplicitAuthenticator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Xml;

using Obrotro.DeliveryServicesClients.Authentication;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.Explicit;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.TokenValidation;

using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.Security;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;

using Obrotro.Web.AuthenticationManager;
using Obrotro.Web.DeliveryServicesProxy.Config;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.PerformanceCounters;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.Web.StoreProxy;
using Obrotro.Web.AuthControllers.Exceptions;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.DeliveryServices.Security.Messages;


namespace Obrotro.Web.AuthControllers.Controllers
{
    /// <summary>
    /// Relies on the base controller for AuthManager, SessionId, Logger, ServerSettings and the
    /// Setup*View helpers; all flow state lives in AuthManager and Session, not in this object.
    /// </summary>
    public class ExplicitAuthController : AuthBaseController
    {
        /// <summary>
        /// Static, so one counter is shared by every request; it only times LoginAttempt calls.
        /// </summary>
        private static readonly LoginAttemptPerformanceCounter LoginAttemptPerformanceCounter = new LoginAttemptPerformanceCounter();

        /// <summary>
        /// Set only by Login; other actions that create an authenticator never set it, so for them
        /// IsGenericFormsLogon is false and the generic "Forms-" lookup is skipped.
        /// </summary>
        private string formsProtocolName;

        /// <summary>
        /// Handles Login action, which allows user to start login based on username and password.
        /// </summary>
        /// <returns>ActionResult - Result of action which should be result of authentication as well.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Login(string formsProtocol)
        {
            try
            {
                // Must be stored before CreateExplicitAuthenticator runs, because its protocol
                // lookup reads this field through IsGenericFormsLogon.
                this.formsProtocolName = formsProtocol;
                AuthTraceSource.TraceInformation(this.SessionId + " - Explicit login");
                // Replaces any authenticator left from an earlier attempt, so each Login restarts
                // the flow; on a brand-new session creation throws and the catch below returns the
                // failure view.
                this.AuthManager.ExplicitAuthenticator = this.CreateExplicitAuthenticator();

                // No post parameters are sent on the first step; the authenticator answers with
                // the initial form.
                return this.GetExplicitAuthResult(ActionType.Login, null);
            }
            catch
            {
                // Failures are already logged by the helpers, so this only maps any exception to
                // the generic failure view.
                return this.SetupAuthFailureView();
            }
        }

        private bool IsGenericFormsLogon()
        {
            // Case-insensitive prefix test, e.g. "forms-abc" and "Forms-abc" both match; a null
            // name gives false.
            return this.formsProtocolName != null && this.formsProtocolName.StartsWith("Forms-", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Handles LoginAttempt action, which allows user to finish entering login information based on username and password.
        /// </summary>
        /// <returns>ActionResult - Result of action which should be result of authentication as well.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateInput(false)]
        public ActionResult LoginAttempt(string username, string domain)
        {
            // Disposing the timer at the end of the using block records the elapsed time on every
            // exit path, including the early timeout return.
            using (LoginAttemptPerformanceCounter.GetOperationTimer())
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + " - LoginAttempt: called");
                // Null when Login has not run in this session or the session state was lost, which
                // is reported to the user as a session timeout.
                if (this.AuthManager.ExplicitAuthenticator == null)
                {
                    return this.SetupAuthFailureView("sessiontimeout");
                }
                
                try
                {
                    // All posted fields, credentials included, go to the authenticator unchanged;
                    // the username and domain parameters are only used afterwards for display.
                    ActionResult authorizationResult = this.GetExplicitAuthResult(ActionType.LoginAttempt, this.GetFormParams());
                    ViewResult authorizationViewResult = authorizationResult as ViewResult;
                    // The logon name is recorded only when authentication ended in the AuthSuccess
                    // view; form and failure ContentResults leave LogonUsername as it was.
                    if (authorizationViewResult != null && authorizationViewResult.ViewName == "AuthSuccess")
                    {
                        // Adds the domain only when the name has no backslash, e.g. "jsmith" with
                        // domain "CORP" becomes "CORP\jsmith", while "CORP\jsmith" is kept
                        // unchanged.
                        if (!username.Contains("\\") && !string.IsNullOrEmpty(domain))
                        {
                            username = domain + "\\" + username;
                        }

                        // Stored HTML-encoded, e.g. "a&b" is kept as "a&amp;b", so readers of
                        // LogonUsername receive encoded text.
                        this.AuthManager.LogonUsername = HttpUtility.HtmlEncode(username);
                    }

                    return authorizationResult;
                }
                catch
                {
                    return this.SetupAuthFailureView();
                }
            }
        }

        /// <summary>
        /// Handles Bounce action, storing post parameters from ACS after redirecting user to WebReceiver during authentication flow.
        /// </summary>
        /// <returns>ActionResult - redirect to ResumeForms.</returns>
        [ExcludeFilter(typeof(CsrfTokenAttribute)), ExcludeFilter(typeof(IsUsingHttpsAttribute)), PostParameterCsrfToken, AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Bounce()
        {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": Bounce: Storing response data from ACS.");
            // Expects the state field "_cx", an optional hash field "_hf", and one more field
            // whose name and value are the credential to cache.
            Dictionary<string, List<string>> parameters = this.GetFormParams();
            // Starts as an empty string so that a missing "_cx" does not fail the null check
            // below; it becomes null only when "_cx" is posted with no values.
            string state = "";
            string hash = null;

            string key = null;
            string credential = null;
            // Only the field count is checked here; the names are sorted out by the loop below.
            if (parameters.Count != 3 && parameters.Count != 4)
            {
                AuthTraceSource.TraceEvent(TraceEventType.Error, 0, this.SessionId + ": Bounce: invalid number of parameters provided, 3 or 4 expected: " + string.Join(", ", this.Request.Form.AllKeys));
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }

            foreach (var kvp in parameters)
            {
                switch (kvp.Key)
                {
                    case WEBVIEW_STATE_CONTEXT_PARAM:
                        state = kvp.Value.FirstOrDefault();
                        break;
                    case WEBVIEW_HASH_FRAGMENT_PARAM:
                        hash = kvp.Value.FirstOrDefault();
                        break;
                    default:
                        // Only the first non-reserved field the loop reaches is taken as the
                        // credential; any further one is ignored.
                        if (key == null)
                        {
                            key = kvp.Key;
                            credential = kvp.Value.FirstOrDefault();
                        }
                        break;
                }
            }

            // The hash is optional, so a null hash is allowed here.
            if (key == null || credential == null || state == null)
            {
                AuthTraceSource.TraceEvent(TraceEventType.Error, 0, this.SessionId + ": Bounce: unexpected null parameter: " + string.Join(", ", this.Request.Form.AllKeys));
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }

            // The credential value stays on the server in session; only its field name travels in
            // the redirect URL, and ResumeForms puts the value back.
            this.Session[WEBVIEW_CREDENTIAL_CACHED_KEY] = key;
            this.Session[WEBVIEW_CREDENTIAL_CACHED_VALUE] = credential;

            var appPath = this.Request.ApplicationPath;

            // The credential field is written with an empty value, e.g. state "abc" and key "k"
            // give "_cx=abc&k=", and a hash "xyz" then appends "&_hf=xyz".
            var resumeData = string.Format("{0}={1}&{2}=", WEBVIEW_STATE_CONTEXT_PARAM, state, key);
            if (!string.IsNullOrEmpty(hash))
            {
                resumeData = string.Format("{0}&{1}={2}", resumeData, WEBVIEW_HASH_FRAGMENT_PARAM, hash);
            }

            // Makes sure the fragment follows a slash, e.g. "/Web" becomes "/Web/".
            if (!appPath.EndsWith("/"))
            {
                appPath = string.Format("{0}/", appPath);
            }

            // E.g. "/Web/#resumeForms:_cx=abc&k=&_hf=xyz"; EscapeUriString leaves reserved
            // characters such as & and = in place, and since the data is in the fragment the
            // browser does not send it to the server with the redirected request.
            var redirect = string.Format("{0}#{1}:{2}", appPath, WEBVIEW_RESUME_FORMS_PARAM, Uri.EscapeUriString(resumeData));
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": Bounce: Redirecting back to " + redirect);
            return new RedirectResult(redirect);
        }

        /// <summary>
        /// Form field names and session keys shared by Bounce and ResumeForms; the two session keys
        /// hold the cached credential's field name and value between those calls.
        /// </summary>
        private const string WEBVIEW_STATE_CONTEXT_PARAM = "_cx";
        private const string WEBVIEW_HASH_FRAGMENT_PARAM = "_hf";
        private const string WEBVIEW_RESUME_FORMS_PARAM = "resumeForms";
        private const string WEBVIEW_CREDENTIAL_CACHED_KEY = "bounceCachedResponseID";
        private const string WEBVIEW_CREDENTIAL_CACHED_VALUE = "bounceCachedResponseValue";

        /// <summary>
        /// Handles ResumeForms action, extracting cached party claims and state context to send onto the underlying Windows FormsView module. Accessed redirect from Bounce.
        /// </summary>
        /// <returns>ActionResult - result of post params from redirect.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ResumeForms()
        {
            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": ResumeForms: Extracting cached data to send onto SF and resume normal forms flow.");
            // Exactly two fields are accepted: one whose name equals the field name cached by
            // Bounce, and "StateContext".
            Dictionary<string, List<string>> parameters = this.GetFormParams();
            var cachedKey = Session[WEBVIEW_CREDENTIAL_CACHED_KEY] as string;

            // A missing session entry fails here too, so ResumeForms without an earlier Bounce in
            // the same session goes straight to the failure view.
            if (parameters.Count != 2 || cachedKey == null || !parameters.ContainsKey(cachedKey) || !parameters.ContainsKey("StateContext"))
            {
                AuthTraceSource.TraceEvent(TraceEventType.Error, 0, this.SessionId + ": ResumeForms: Invalid parameters: " + string.Join(", ", this.Request.Form.AllKeys));
                return SetupAuthFailureView();
            }

            try
            {
                // The cached pair is read and then cleared, so it can be used only once; a
                // repeated ResumeForms finds no cached key and fails the check above.
                var cachedValue = Session[WEBVIEW_CREDENTIAL_CACHED_VALUE] as string;
                Session[WEBVIEW_CREDENTIAL_CACHED_VALUE] = null;
                Session[WEBVIEW_CREDENTIAL_CACHED_KEY] = null;
                // Overwrites whatever the client posted for that field with the cached value, e.g.
                // "k" = "" becomes "k" = the credential Bounce stored.
                parameters[cachedKey] = new List<string> { cachedValue };

                // Runs as a LoginAttempt step, but unlike LoginAttempt it neither times the call
                // nor records a logon username.
                var result = GetExplicitAuthResult(ActionType.LoginAttempt, parameters);
                return result;
            }
            catch (Exception e)
            {
                AuthTraceSource.TraceEvent(TraceEventType.Error, 0, this.SessionId + ": ResumeForms: An exception occurred extracting cached data: " + e.Message);
                return SetupAuthFailureView();
            }
        }

        /// <summary>
        /// Handles GetChangeCredentialForm action, which provides form in response to Obrotro.DeliveryServices.AuthenticationManager request to DelivertServices.
        /// </summary>
        /// <returns>ActionResult - Result of action which should be ContentResult or Proxy response to Obrotro.DeliveryServices.AuthenticationManager.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult GetChangeCredentialForm()
        {
            try
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": GetChangeCredentialForm: getting change password form from DS.");
                // The credential-update URL must already be on AuthManager; without it the form
                // cannot be requested and the lookup failure is logged.
                if (this.AuthManager.CredentialUpdateInfo == null || string.IsNullOrEmpty(this.AuthManager.CredentialUpdateInfo.CredentialUpdateUrl))
                {
                    Logger.LogCredentialUpdateLookupFailure();
                    return this.SetupAuthFailureView();
                }

                // Without a primary token the user is not signed in, so a challenge pointing at
                // the configured authentication location is returned instead of a form.
                if (this.AuthManager.PrimaryToken == null)
                {
                    return new WebReceiverChallenge() { LocationUrl = ServerSettings.Authentication.LocationUrl };
                }

                // Created on demand, since this action can be reached without Login having run in
                // this request; creation still fails on a new session.
                if (this.AuthManager.ExplicitAuthenticator == null)
                {
                    this.AuthManager.ExplicitAuthenticator = this.CreateExplicitAuthenticator();
                }

                // The first request uses an address built from the current tokens for the update
                // URL; challenges below may replace it.
                string targetAddress = this.AuthManager.GetTokenString(this.AuthManager.CredentialUpdateInfo.CredentialUpdateUrl);

                AuthTraceSource.TraceInformation(this.SessionId + " - GetChangeCredentialForm: calling DS to get change password form");

                LoginRet ret;
                string callerLanguages = RequestLanguages.GetUserLanguages();
                var headers = HeadersHelper.GetHeadersToForwardToDS(this.Request);
                headers.AddAll(AMStorageHelper.GetAMStorageHeaderFromClientCookie(this.Request));
                // On each challenge a new token is obtained with the primary token and the form is
                // requested again; if no token comes back the same address is reused, and the loop
                // ends only when a response arrives without a challenge.
                do
                {
                    ret = this.AuthManager.ExplicitAuthenticator.GetChangeCredentialsForm(this.AuthManager.CredentialUpdateInfo.CredentialUpdateUrl, targetAddress, headers);
                    if (ret.Challenge != null)
                    {
                        // Token lifetime in minutes: the session timeout when a session exists
                        // with a positive timeout, e.g. 30 gives 30, otherwise 20.
                        int sessionExpirationInMins = 20;
                        if (this.Session != null && this.Session.Timeout > 0)
                        {
                            sessionExpirationInMins = this.Session.Timeout;
                        }

                        AuthTraceSource.TraceInformation(this.SessionId + " - GetChangeCredentialForm: The request was challenged.");
                        var tokenResponse = this.AuthManager.ExplicitAuthenticator.GetTokenForChangePassword(ret.Challenge, sessionExpirationInMins, callerLanguages, this.AuthManager.PrimaryToken);
                        if (tokenResponse != null)
                        {
                            targetAddress = tokenResponse.Token;
                        }
                    }
                }
                while (ret.Challenge != null);

                // Only the final, unchallenged response's storage value is written to the client
                // cookie.
                AMStorageHelper.SetClientCookieForAMStorage(this.HttpContext, ret.AMStorageHeaderValue);

                // The returned form is rewritten so its postback points at SendForm for states
                // other than Authenticate and FailureMessage.
                return CreateExplicitFormResponse(ret);
            }
            catch
            {
                return SetupAuthFailureView();
            }
        }
        /// <summary>
        /// Handles GetSelfServiceAccountManagementForm action, which provides form in response to Obrotro.DeliveryServices.AuthenticationManager request to DeliverServices.
        /// </summary>
        /// <returns>ActionResult - Result of action which should be ContentResult or Proxy response to Obrotro.DeliveryServices.AuthenticationManager.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult GetSelfServiceAccountManagementForm()
        {
            try
            {
                if (this.AuthManager.PrimaryToken == null)
                {
                    return new WebReceiverChallenge() { LocationUrl = ServerSettings.Authentication.LocationUrl };
                }

                if (this.AuthManager.ExplicitAuthenticator == null)
                {
                    this.AuthManager.ExplicitAuthenticator = this.CreateExplicitAuthenticator();
                }

                // The postback URL is derived from the ExplicitForms protocol location, e.g.
                // ".../ExplicitForms/Start" becomes ".../SelfServiceAccountManagement/Start".
                string postbackUrl = this.GetSelfServiceAccountManagementFullUrl("SelfServiceAccountManagement/Start");
                string targetAddress = this.AuthManager.GetTokenString(postbackUrl);

                LoginRet ret;
                string callerLanguages = RequestLanguages.GetUserLanguages();
                var headers = HeadersHelper.GetHeadersToForwardToDS(this.Request);
                headers.AddAll(AMStorageHelper.GetAMStorageHeaderFromClientCookie(this.Request));
                // Same challenge-and-retry loop as GetChangeCredentialForm, aimed at the
                // self-service start URL instead of the credential-update URL.
                do
                {
                    ret = this.AuthManager.ExplicitAuthenticator.GetChangeCredentialsForm(postbackUrl, targetAddress, headers);
                    if (ret.Challenge != null)
                    {
                        int sessionExpirationInMins = 20;
                        if (this.Session != null && this.Session.Timeout > 0)
                        {
                            sessionExpirationInMins = this.Session.Timeout;
                        }

                        AuthTraceSource.TraceInformation(this.SessionId + " - GetChangeCredentialForm: The request was challenged.");
                        var tokenResponse = this.AuthManager.ExplicitAuthenticator.GetTokenForChangePassword(ret.Challenge, sessionExpirationInMins, callerLanguages, this.AuthManager.PrimaryToken);
                        if (tokenResponse != null)
                        {
                            targetAddress = tokenResponse.Token;
                        }
                    }
                }
                while (ret.Challenge != null);

                AMStorageHelper.SetClientCookieForAMStorage(this.HttpContext, ret.AMStorageHeaderValue);

                return CreateExplicitFormResponse(ret);
            }
            catch
            {
                return SetupAuthFailureView();
            }
        }

        /// <summary>
        /// Handles AllowSelfServiceAccountManagement action, which return status of the Explicit creds provider for change password.
        /// </summary>
        /// <returns>ActionResult - Result of action which is a JSON region.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult AllowSelfServiceAccountManagement()
        {
            try
            {
                if (this.AuthManager.PrimaryToken == null)
                {
                    return new WebReceiverChallenge() { LocationUrl = ServerSettings.Authentication.LocationUrl };
                }

                // Reports "not allowed" without contacting the service unless explicit forms are
                // enabled in configuration and an ExplicitForms protocol with a location is
                // offered.
                bool isExplicitFormsEnable = ServerSettings.Authentication.AuthMethods.ToAuthMethodList().Contains(AuthenticationMethod.ExplicitForms);
                var tokenChoice = isExplicitFormsEnable ? this.AuthManager.ProtocolEnumerator.FindProtocol("ExplicitForms") : null;
                if (tokenChoice == null || string.IsNullOrEmpty(tokenChoice.Location))
                {
                    return this.SetupSelfServiceAccountManagementStatusView(false, null);
                }

                if (this.AuthManager.ExplicitAuthenticator == null)
                {
                    this.AuthManager.ExplicitAuthenticator = this.CreateExplicitAuthenticator();
                }

                string postbackUrl = this.GetSelfServiceAccountManagementFullUrl("SelfServiceAccountManagement/AllowSelfServiceAccountManagement");
                string targetAddress = this.AuthManager.GetTokenString(postbackUrl);

                LoginRet ret;
                string callerLanguages = RequestLanguages.GetUserLanguages();
                var headers = HeadersHelper.GetHeadersToForwardToDS(this.Request);
                headers.AddAll(AMStorageHelper.GetAMStorageHeaderFromClientCookie(this.Request));
                do
                {
                    // Asks whether self-service is allowed; the challenge loop around it matches
                    // the one used for the forms.
                    ret = this.AuthManager.ExplicitAuthenticator.AllowSelfServiceAccountManagement(postbackUrl, targetAddress, headers);
                    if (ret.Challenge != null)
                    {
                        int sessionExpirationInMins = 20;
                        if (this.Session != null && this.Session.Timeout > 0)
                        {
                            sessionExpirationInMins = this.Session.Timeout;
                        }

                        AuthTraceSource.TraceInformation(this.SessionId + " - AllowSelfServiceAccountManagement: The request was challenged.");
                        var tokenResponse = this.AuthManager.ExplicitAuthenticator.GetTokenForChangePassword(ret.Challenge, sessionExpirationInMins, callerLanguages, this.AuthManager.PrimaryToken);
                        if (tokenResponse != null)
                        {
                            targetAddress = tokenResponse.Token;
                        }
                    }
                }
                while (ret.Challenge != null);

                AMStorageHelper.SetClientCookieForAMStorage(this.HttpContext, ret.AMStorageHeaderValue);

                bool isAllowChangePassword = false;
                // Looks for an un-namespaced root element with that name; only the exact text
                // "true" enables it, so "True" or a missing element gives false.
                XmlNode allowSelfServiceAccountManagement = ret.FormsResponse.SelectSingleNode("/AllowSelfServiceAccountManagement");
                if (allowSelfServiceAccountManagement != null && allowSelfServiceAccountManagement.InnerText == "true")
                {
                    isAllowChangePassword = true;
                }
                var urlResolver = new ApplicationRelativeUrlResolver(this.Request.ApplicationPath);
                // Gives the view an application-relative URL of
                // GetSelfServiceAccountManagementForm, so the client can then ask for the form
                // itself.
                string getChangeCredentialFormPostbackUrl = urlResolver.ToRelativePath(this.Url.Action("GetSelfServiceAccountManagementForm", "ExplicitAuth"));

                return this.SetupSelfServiceAccountManagementStatusView(isAllowChangePassword, getChangeCredentialFormPostbackUrl);
            }
            catch
            {
                // Any error is reported as self-service not allowed, not as an authentication
                // failure.
                return this.SetupSelfServiceAccountManagementStatusView(false, null);
            }
        }

        /// <summary>
        /// Handles SendForm action, which sends up the forms response back to the ExpliciteAuthenticator.
        /// </summary>
        /// <returns>ActionResult - Result of action.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [ValidateInput(false)]
        public ActionResult SendForm()
        {
            try
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + " - Send generic form: called");
                // Input validation is off for this action, so posted markup reaches the
                // authenticator as is.
                return this.GetExplicitAuthResult(ActionType.SendForm, this.GetFormParams());
            }
            catch
            {
                return this.SetupAuthFailureView();
            }
        }

        /// <summary>
        /// Handles CancelForm action, which sends cancel form action if user cancels the form.
        /// </summary>
        /// <returns>ActionResult - Result of action.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CancelForm()
        {
            try
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + " - Cancel form: called");
                // An ActionCancelled state from the authenticator is returned as the raw forms
                // response, without postback rewriting.
                return this.GetExplicitAuthResult(ActionType.CancelForm, this.GetFormParams());
            }
            catch
            {
                return this.SetupAuthFailureView();
            }
        }

        /// <summary>
        /// Create Explicit authenticator and returns it.
        /// </summary>
        /// <returns>ExplicityAuthenticator - authenticator for explicit authentication</returns>
        private ExplicitAuthenticator CreateExplicitAuthenticator()
        {
            try
            {
                // A session that was only just created holds no earlier authentication state, so
                // creation is refused; the specific catch below logs it.
                if (this.Session.IsNewSession)
                {
                    throw new NoSessionForAuthenticationException();
                }

                // Protocol choice order: "CustomForms" when explicit forms are enabled, then the
                // name passed to Login when it starts with "Forms-", then "ExplicitForms" when
                // enabled; a protocol with an empty Location counts as not found.
                ProtocolEnumerator protocolEnumerator = this.AuthManager.ProtocolEnumerator;
                var server_authentication = ServerSettings.Authentication;
                var isCustomFormsEnable = ServerSettings.Authentication.AuthMethods.ToAuthMethodList().Contains(AuthenticationMethod.ExplicitForms);
                RequestTokenChoice explicitProtocol = null;

                if (isCustomFormsEnable)
                {
                    explicitProtocol = protocolEnumerator.FindProtocol("CustomForms");
                }
                // E.g. with explicit forms enabled, no usable "CustomForms" and Login called with
                // "Forms-x", the "Forms-x" protocol is used if it has a location, and
                // "ExplicitForms" is tried only if it does not.
                if (IsGenericFormsLogon())
                {
                    if (explicitProtocol == null || string.IsNullOrEmpty(explicitProtocol.Location))
                    {
                        explicitProtocol = protocolEnumerator.FindProtocol(this.formsProtocolName);
                    }
                }
                if (isCustomFormsEnable)
                {
                    if (explicitProtocol == null || string.IsNullOrEmpty(explicitProtocol.Location))
                    {
                       explicitProtocol = protocolEnumerator.FindProtocol("ExplicitForms");
                    }
                }
                

                // With explicit forms disabled and no generic "Forms-" name, nothing is looked up
                // and this exception is thrown.
                if (explicitProtocol == null || string.IsNullOrEmpty(explicitProtocol.Location))
                {
                    throw new ProtocolNotAvailableException("ExplicitForms");
                }

                // Built from the chosen protocol and its location, the realm and request URI of
                // the token-issuing challenge, the configured token lifetime and the caller's
                // languages.
                ExplicitAuthenticator client = new ExplicitAuthenticator(explicitProtocol.Protocol, explicitProtocol.Location, protocolEnumerator.TokenIssuingServiceChallenge.Realm, protocolEnumerator.TokenIssuingServiceChallenge.RequestUri.AbsoluteUri, server_authentication.TokenLifeTime, RequestLanguages.GetUserLanguages());
                return client;
            }
            catch (NoSessionForAuthenticationException e)
            {
                Logger.LogNoSessionForAuthenticationFailure(e);
                throw;
            }
            catch (ProtocolNotAvailableException e)
            {
                Logger.LogExplicitProtocolNotAvailable(e);
                throw;
            }
            catch (Exception e)
            {
                Logger.LogFailureToInitializeExplicitClient(e);
                throw;
            }
        }

        /// <summary>
        /// Returns result of authentication operation communication with ExplicitAuthenticator
        /// </summary>
        /// <returns>ActionResult - Result of action.</returns>
        private ActionResult GetExplicitAuthResult(ActionType type, Dictionary<string, List<string>> postParams)
        {
            try
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + " GetExplicitAuthResult: called with type " + type);
                // Thrown inside the try so the catch below still logs it with the request URL and
                // action type.
                if (this.AuthManager.ExplicitAuthenticator == null)
                {
                    throw new InvalidOperationException("Explicit authenticator is null.");
                }

                var headers = HeadersHelper.GetHeadersToForwardToDS(this.Request);
                headers.AddAll(AMStorageHelper.GetAMStorageHeaderFromClientCookie(Request));

                // The header set is rebuilt for every call: request headers to forward plus the
                // storage header taken from the client cookie.
                LoginRet result = this.AuthManager.ExplicitAuthenticator.Authenticate(type, postParams, headers);
                
                // The cookie is updated before the state is examined, so it is refreshed even when
                // the state leads to an exception.
                AMStorageHelper.SetClientCookieForAMStorage(this.HttpContext, result.AMStorageHeaderValue);

                switch (result.State)
                {
                    case ExplicitState.TokenReceived:
                        {
                            AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + " - GetExplicitAuthResult: got primary token, calling Auth Service to get resource token");

                            AuthCookie.Set(this.HttpContext);

                            // The previous primary token is destroyed before the new one is kept;
                            // any error there is swallowed so a failed cleanup cannot stop the
                            // login.
                            if (!string.IsNullOrEmpty(this.AuthManager.PrimaryToken))
                            {
                                string token = this.AuthManager.PrimaryToken;
                                try
                                {
                                    TokenIssuingClient.DestroyToken(this.AuthManager.TokenIssuingServiceUrl, token);
                                }
                                catch { }
                            }
                            // Order matters: service tokens are flushed first, then the new
                            // primary token and the logoff information from the same token
                            // response are set.
                            this.AuthManager.FlushServiceTokens();
                            this.AuthManager.SetPrimaryToken(result.TokenResponse);
                            this.AuthManager.SetLogoffInformation(result.TokenResponse, IdpLogoffController.GetRelativeIdpLoggoffEndpointUrl());

                            return this.SetupAuthSuccessView(DeliveryServicesProxy.Config.Server.AuthenticationMethod.ExplicitForms, this.AuthManager.CredentialUpdateInfo, this.AuthManager.LogoffInformation);
                        }
                    // These three states all return a form for the user;
                    // CreateExplicitFormResponse chooses where each one posts back to.
                    case ExplicitState.Authenticate:
                    case ExplicitState.GenericForm:
                    case ExplicitState.FailureMessage:
                        return CreateExplicitFormResponse(result);
                    case ExplicitState.ActionCancelled:
                        return new ContentResult() { Content = result.FormsResponse.InnerXml, ContentType = result.FormsResponseType };
                    default:
                        // Any other state is an unexpected answer; its numeric value is stored in
                        // Data and the catch below logs it as an unexpected response.
                        var exception = new ExplicitAuthenticationFailure();
                        exception.Data["ExplicitResult.State"] = (int)result.State;
                        throw exception;
                }
            }
            catch (Exception exception)
            {
                // Adds context to the exception before logging; an ActionType already set deeper
                // in the call is kept.
                if (this.Request != null && this.Request.Url != null)
                {
                    exception.Data["AuthenticationControllerRequestUrl"] = this.Request.Url.ToString();
                }

                if (!exception.Data.Contains("ActionType"))
                {
                    exception.Data["ActionType"] = type;
                }

                // Only picks which log event to write; every exception is rethrown with its stack
                // intact, and the calling action turns it into a view.
                if (exception is InvalidPrimaryTokenException)
                {
                    Logger.LogInvalidPrimaryToken(exception);
                }
                else if (exception is WebException)
                {
                    Logger.LogNetworkFailureDuringAuthentication(exception as WebException);
                }
                else if (exception is UnknownFormException || exception is ExplicitAuthenticationFailure || exception is RequestTokenResponseException || exception is UnexpectedResponseContentTypeException)
                {
                    Logger.LogUnexpectedResponseDuringAuthentication(exception);
                }
                else
                {
                    Logger.LogGeneralFailureDuringAuthentication(exception);
                }
                throw;
            }
        }

        /// <summary>
        /// CreateExplicitFormResponse creates a content response from returned Explicit forms data.  
        /// </summary>
        /// <returns>Content result returns in an Http request</returns>
        private ContentResult CreateExplicitFormResponse(LoginRet loginRet)
        {
            // The document returned by the authenticator is edited in place: PostBack and
            // CancelPostBack get this controller's URLs, so the client posts its answers here.
            XmlDocument formResponse = loginRet.FormsResponse;

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(formResponse.NameTable);
            nsmgr.AddNamespace("ag", "http://obrotro.com/authentication/response/1");
            XmlNode postbackEl = formResponse.SelectSingleNode("/ag:AuthenticateResponse/ag:AuthenticationRequirements/ag:PostBack", nsmgr);
            XmlNode cancelEl = formResponse.SelectSingleNode("/ag:AuthenticateResponse/ag:AuthenticationRequirements/ag:CancelPostBack", nsmgr);

            // PostBack is required and its absence throws; CancelPostBack is optional and only
            // rewritten when present.
            if (postbackEl == null || postbackEl.OwnerDocument == null)
            {
                throw new FormsParserException("postback url");
            }

            if ((this.Request == null) || (this.Request.Url == null))
            {
                throw new NullReferenceException("Controller.Request.Url");
            }

            // Needs AuthManager.ExplicitAuthenticator to be set; every caller has created or
            // checked it before getting here.
            string protocolName = this.AuthManager.ExplicitAuthenticator.ProtocolName;

            string postbackAction;

            // Authenticate posts to LoginAttempt, FailureMessage goes back to Login, and every
            // other state posts to SendForm.
            switch (loginRet.State)
            {
                case ExplicitState.Authenticate:
                    postbackAction = this.Url.Action("LoginAttempt", "ExplicitAuth");
                    break;
                case ExplicitState.FailureMessage:
                    // A "Forms-" protocol is carried back as the formsProtocol route value, e.g.
                    // "Forms-x", so a retried Login resolves the same generic protocol.
                    postbackAction = protocolName.StartsWith("Forms-") ? this.Url.Action("Login", "ExplicitAuth", new { formsProtocol = protocolName }) : this.Url.Action("Login", "ExplicitAuth");
                    break;
                default:
                    //For generic and change credentials forms, we respond to SendForm.
                    postbackAction = this.Url.Action("SendForm", "ExplicitAuth");
                    break;
            }

            // URLs are rewritten relative to the application path before being placed in the
            // document.
            var urlResolver = new ApplicationRelativeUrlResolver(this.Request.ApplicationPath);
            postbackEl.InnerText = urlResolver.ToRelativePath(postbackAction);

            if (cancelEl != null)
            {
                string cancelAction = this.Url.Action("CancelForm", "ExplicitAuth");
                cancelEl.InnerText = urlResolver.ToRelativePath(cancelAction);
            }

            // Tells the client, through a response header, which protocol produced this form.
            this.Response.AppendHeader("X-Obrotro-ExplicitAuthProtocol", protocolName);

            // The whole edited document is returned, with the content type the authenticator
            // reported.
            return new ContentResult()
            {
                Content = postbackEl.OwnerDocument.InnerXml, ContentType = loginRet.FormsResponseType
            };
        }

        /// <summary>
        /// Packages Request.Form parameters into a dictionary
        /// </summary>
        private Dictionary<string, List<string>> GetFormParams()
        {
            // Keeps every value of multi-valued fields; a key whose values are null maps to an
            // empty list, which is why Bounce's FirstOrDefault can give null.
            Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
            foreach (string key in this.Request.Form)
            {
                var values = this.Request.Form.GetValues(key);
                dict[key] = (values != null) ? values.ToList() : new List<string>();
            }
            return dict;
        }

        /// <summary>
        /// Get the Self Service Account Management full url.
        /// </summary>
        /// <param name="postbackUrl">The postback url</param>
        /// <returns>The Self Service Account Management full url</returns>
        private string GetSelfServiceAccountManagementFullUrl(string postbackUrl)
        {
            // Only the "ExplicitForms" protocol is used here, whatever protocol the login itself
            // went through.
            ProtocolEnumerator protocolEnumerator = this.AuthManager.ProtocolEnumerator;
            RequestTokenChoice explicitProtocol = protocolEnumerator.FindProtocol("ExplicitForms");
            if (explicitProtocol == null || string.IsNullOrEmpty(explicitProtocol.Location))
            {
                throw new NullReferenceException("explicitProtocol.Location");
            }

            // The location must end in "ExplicitForms/Start" so that the segment can be swapped
            // for the requested path.
            if (!explicitProtocol.Location.EndsWith("ExplicitForms/Start"))
            {
                throw new ArgumentNullException("Not ExplicitForms");
            }
            string postbackUrlForChangePassowrd = explicitProtocol.Location.Replace("ExplicitForms/Start", postbackUrl);
            return postbackUrlForChangePassowrd;
        }
    }
}
