/*
 * Logs in with a username and password posted by the client through the HttpBasic protocol. It
 * first makes an unauthenticated request to obtain a challenge. It then repeats the request with a
 * Basic Authorization header. A token response sets the auth cookie and the primary token. Any
 * other outcome produces a failure view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Web.Mvc;
using Obrotro.DeliveryServicesClients.Authentication;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DeliveryServicesClients.Authentication.HttpBasic;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.DeliveryServices.Security.Messages;

namespace Obrotro.Web.AuthControllers.Controllers
{
    public class PostCredentialsAuthController : AuthBaseController
    {
        // Changing the encoding to include the byte order mark has caused authentication
        // to fail when using protocol transition,
        private static readonly Encoding Encoding = new UTF8Encoding(false);

        // Annotations:
        // AcceptVerbs: We only allow http post through this call.
        // DiscoveryComplete: This will check to see if we have recorded the Discovery is complete. If it hasn't been performed, this method call will redirect to the Discovery Call.
        [AcceptVerbs(HttpVerbs.Post)]
        [DiscoveryComplete]
        [ValidateInput(false)]
        public ActionResult Login(string username, string password)
        {
            try
            {
                // An empty password is allowed, but a missing password or an empty username gets
                // HTTP 400 before any protocol work.
                if (string.IsNullOrEmpty(username) || password == null)
                {
                    return new HttpStatusActionResult(HttpStatusCode.BadRequest);
                }

                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + " Login: PostCredentials login attempt started.");

                var protocolEnumerator = AuthManager.ProtocolEnumerator;
                var protocolChoices = protocolEnumerator.ProtocolChoices;
                // Choices are enumerated only when none are held yet, which avoids enumerating
                // again on every login.
                if (protocolChoices == null || protocolChoices.Choices == null || protocolChoices.Choices.Count == 0)
                {
                    this.EnumerateProtocolChoices(null);
                }

                RequestTokenChoice requestTokenChoice = protocolEnumerator.FindProtocol("HttpBasic");
                if (requestTokenChoice == null)
                {
                    throw new ProtocolNotAvailableException("HttpBasic");
                }

                TimeSpan primaryTokenLifeTime = this.ServerSettings.Authentication.TokenLifeTime;

                var httpBasicAuthenticator = new HttpBasicAuthenticator(requestTokenChoice.Location, AuthManager.ProtocolEnumerator.TokenIssuingServiceChallenge.Realm, AuthManager.TokenIssuingServiceUrl, primaryTokenLifeTime);

                // The first call sends no headers and is expected to return a challenge. Any other
                // state means the protocol cannot continue, so a generic failure view is returned.
                HttpBasicAuthResult authResult = httpBasicAuthenticator.Authenticate(null);

                if (authResult.State != AuthResultState.ChallengeReceived)
                {
                    return this.SetupAuthFailureView();
                }

                var headers = new Dictionary<string, string>();

                string credentials = username + ":" + password;
                // The string is "username:password" in UTF-8, base64-encoded. For example, "a:b"
                // becomes "YTpi", sent as "Basic YTpi".
                string base64Credentials = Convert.ToBase64String(Encoding.GetBytes(credentials));

                headers["Authorization"] = "Basic " + base64Credentials;

                authResult = httpBasicAuthenticator.Authenticate(headers);

                if (authResult.State != AuthResultState.TokenResponseReceived)
                {
                    // Credentials were rejected, so the failure view gets the "loginfailed"
                    // reason.
                    return this.SetupAuthFailureView("loginfailed");
                }

                // The cookie is set before the primary token is stored.
                AuthCookie.Set(this.HttpContext);

                AuthManager.SetPrimaryToken(authResult.RequestTokenResponse);

                return this.SetupAuthSuccessView(AuthenticationMethod.PostCredentials, AuthManager.CredentialUpdateInfo);
            }
            catch (Exception ex)
            {
                // Any exception, including a missing HttpBasic protocol, is logged and ends in the
                // generic failure view below.
                Logger.LogGeneralFailureDuringAuthentication(ex);
            }

            return this.SetupAuthFailureView();
        }
    }
}
