using System;
using System.Diagnostics;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.Web.AuthenticationManager;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Security.Tokens;
using Obrotro.Web.AuthControllers.Helpers;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.Web.AuthControllers.Controllers
{
    /// <summary>
    /// Signs in with native or imported tokens through the federated base login.
    /// </summary>
    public class ObneZoController : FederatedAuthBaseController, IObneZoConsumer
    {
        private ITokenManager tokenManager;

        /// <summary>
        /// Performs the password (If Password was the only authentication <see cref="AuthenticationMethod"/> approved by admin)
        /// or Native / ImportToken authentication and returns the response. The response is a success or failure response. 
        /// In case of success response an additonal token is added as cookie for the subsequent requests. <see cref="StorefrontAuthenticationResult"/>
        /// This is called by the client when they want to login with one of the native authentication <see cref="AuthenticationMethod"/>.
        /// </summary>
        /// <returns> Returns the <see cref="StorefrontAuthenticationResult"/></returns>
        [AcceptVerbs(HttpVerbs.Post)]

        // Clear any challenges which were sent to us from the Delivery Services.
        [ClearLastReceivedChallenge(Order = 1)]

        // Don't allow this method to be called if any challenges were received from the Delivery Services. 
        // We want to force auth method discovery if challenges are received.
        [ClaimsAuthRequired(Order = 2)]
        public ActionResult Login()
        {
            // If we have a previous challenge from DS...we seed back the previous exception as if it happened just now.
            this.CheckForPreviousChallengeFromDS();

            // Any exception, including one rethrown from a stored challenge, is logged and turned
            // into the failure view.
            try
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, SessionId + " Login: ObneZo login attempt started.");

                // Cached service tokens are dropped first, so tokens from an earlier sign-in are
                // not reused with the native token.
                this.AuthManager.FlushServiceTokens();
                this.AuthManager.IsUsingNativeToken = true;

                return this.Login(this.ClaimsPrincipal);
            }
            catch (Exception ex)
            {
                Logger.LogGeneralFailureDuringAuthentication(ex);
            }

            return SetupAuthFailureView();
        }

        /// <summary>
        /// This method checks if there is any previous challenge from Delivery Services pending. If yes, seeds back the previous exception
        /// as if it happened just now.
        /// </summary>
        private void CheckForPreviousChallengeFromDS()
        {
            // A stored challenge is rethrown as the matching exception. Reasons not listed below
            // are ignored and the login goes ahead.
            ObneZoChallenge lastChallengeReceived = this.AuthManager.LastChallengeReceived;
            if (lastChallengeReceived == null)
            {
                return;
            }

            switch (lastChallengeReceived.Reason)
            {
                case "passwordClaimNotFound":
                    throw new PasswordNotFoundException();

                case "badaccount":
                    throw new BadAccountException();

                case "badpassword":
                    throw new BadPasswordException();

                case "invalidtoken":
                    throw new InvalidTokenException();

                case "gatewayclaimsinconsistent":
                    throw new GatewayClaimsInconsistentException();

                default:
                    return;
            }
        }

        public ITokenManager TokenManager
        {
            // The token manager is resolved on first use and then cached on this controller
            // instance.
            get { return tokenManager ?? (tokenManager = ServiceLocation.GetInstance<ITokenManager>()); }
        }

        public IClaimsPrincipal ClaimsPrincipal { get; set; }

        public ITokenService TokenService { get; set; }

        public IToken AuthenticationToken { get; set; }

        protected override AuthenticationMethod AuthMethod
        {
            get
            {
                return AuthenticationMethod.ObneZo;
            }
        }
    }
}
