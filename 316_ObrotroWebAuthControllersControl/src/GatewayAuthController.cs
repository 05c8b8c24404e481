/*
 * Performs the GallaVik gateway login. The method requires an existing session and a GallaVik
 * protocol choice. It builds an AGAuthenticator from that choice and the AuthManager's
 * issuing-service details, then authenticates the incoming request. On success it sets the auth
 * cookie and stores the primary token. A challenge is returned to the client as is, and every
 * other outcome ends in the shared failure view.
 */
using System;
using System.Diagnostics;
using System.Web.Mvc;
using Obrotro.DeliveryServicesClients.Authentication;
using Obrotro.DeliveryServicesClients.Authentication.AG;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.Web.AuthControllers.Exceptions;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.Proxy.Filters;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.Web.AuthControllers.Helpers;

namespace Obrotro.Web.AuthControllers.Controllers
{
    public class GatewayAuthController : AuthBaseController
    {
        /// <summary>
        /// Performs AG basic authentication and returns the response <see cref="StorefrontAuthenticationResult"/>
        /// in the case of success the response contains the additional auth token attached as a cookie to the response.
        /// </summary>
        /// <returns>Returns the <see cref="StorefrontAuthenticationResult"/>.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Login()
        {
            try
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + " GetAgAuthResult: AG login attempt started.");

                // Make sure the incoming session is not a new session.
                if (Session.IsNewSession)
                {
                    // A new session means discovery state from earlier requests is absent, so
                    // login is refused. The exception has its own catch and log entry.
                    throw new NoSessionForAuthenticationException();
                }

                var primaryTokenLifeTime = ServerSettings.Authentication.TokenLifeTime;

                // The protocol's Location becomes the authenticator's endpoint.
                RequestTokenChoice requestTokenChoice = AuthManager.ProtocolEnumerator.FindProtocol("GallaVik");
                if (requestTokenChoice == null)
                {
                    throw new ProtocolNotAvailableException("GallaVik");
                }

                var agAuthenticator = new AGAuthenticator(
                    requestTokenChoice.Location,
                    AuthManager.ProtocolEnumerator.TokenIssuingServiceChallenge.Realm,
                    AuthManager.TokenIssuingServiceUrl,
                    primaryTokenLifeTime);

                bool gatewayProvidedPassword;
                // Reports through the out flag whether the gateway supplied a password with the
                // request.
                var authenticationResult = agAuthenticator.Authenticate(this.HttpContext.Request, out gatewayProvidedPassword);

                switch (authenticationResult.Result)
                {
                    case AuthResultState.TokenResponseReceived:
                        // The cookie is set before the primary token is stored.
                        AuthCookie.Set(this.HttpContext);
                        AuthManager.SetPrimaryToken(authenticationResult.RequestTokenResponse);
                        if (!gatewayProvidedPassword)
                        {
                            // Tells the client that the login succeeded without a password from
                            // the gateway.
                            Response.AddHeader("X-Obrotro-GatewayLoginWithoutPassword", "true");
                        }

                        return this.SetupAuthSuccessView(AuthenticationMethod.GallaVik, AuthManager.CredentialUpdateInfo);

                    case AuthResultState.ChallengeReceived:
                        // The challenge result goes straight back to the client without touching
                        // the cookie or the token.
                        return authenticationResult.ChallengeActionResult;

                    default:
                        AuthTraceSource.TraceEvent(TraceEventType.Error, 0, this.SessionId + " GetAgAuthResult: AG client authentication returned unknown enum code: " + (int)authenticationResult.Result);
                        
                        // The unknown state is attached to the exception data. The general catch
                        // below logs it, and the failure view is returned.
                        var exception = new Exception("Unknown / unhandled AGAuthenticationResultState received!");
                        exception.Data["AGAuthenticationResultState"] = authenticationResult.Result;

                        throw exception;
                }
            }
            catch (AGAuthenticatorException ex)
            {
                Logger.LogAGBasicLoginFailure(ex);
            }
            catch (NoSessionForAuthenticationException ex)
            {
                Logger.LogNoSessionForAuthenticationFailure(ex);
            }
            catch (InvalidPrimaryTokenException ex)
            {
                Logger.LogInvalidPrimaryToken(ex);
            }
            catch (Exception ex)
            {
                Logger.LogAGBasicLoginFailure(ex);
            }

            // Reached after any of the catches, so every logged failure ends in the same failure
            // view.
            return this.SetupAuthFailureView();
        }
    }
}
