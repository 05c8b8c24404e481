/*
 * Federated login takes a claims principal from a subclass. When a cloud customer service is
 * registered, it accepts the token in the request's Authorization header. Otherwise it creates a
 * primary token locally and exchanges it with the token issuing service over the MireTor protocol.
 * Login enumerates protocols from the bootstrap challenge, picks the MireTor choice and creates a
 * token with the lazily resolved producer service. AuthenticateInternal then sets the auth cookie
 * and stores the result in AuthManager. Any exception is tagged with the request URL, logged by
 * its type and turned into the failure view.
 */
namespace Obrotro.Web.AuthControllers.Controllers
{
    using System;
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Messages.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServicesClients.Authentication;
    using Obrotro.DeliveryServicesClients.Authentication.MireTor;
    using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
    using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
    using Obrotro.DeliveryServicesClients.Utilities;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.Web.AuthControllers.Exceptions;
    using Obrotro.Web.DeliveryServicesProxy;
    using Obrotro.Web.DeliveryServicesProxy.Config.Server;
    using Obrotro.Web.Proxy.Filters;
    using Obrotro.Web.TokenGenerator;

    /// <summary>
    /// A new Obrotro authenticator to support authentication via a Obrotro federation service.
    /// </summary>
    public abstract class FederatedAuthBaseController : AuthBaseController
    {
        /// <summary>
        /// Cache filled on first read of TokenProducerService and reused for later reads on the
        /// same controller instance.
        /// </summary>
        private ITokenService tokenProducerService;
        private const string TokenProducerServiceDisplayName = "Receiver for Web Token Producer";

        /// <summary>
        /// Gets the authentication method.
        /// </summary>
        protected abstract AuthenticationMethod AuthMethod { get; }

        /// <summary>
        /// Gets a token service.
        /// </summary>
        protected ITokenService TokenProducerService
        {
            // Because of the null-coalescing assignment, a null lookup result is not cached, so
            // the next read repeats the lookup.
            get { return this.tokenProducerService ?? (this.tokenProducerService = TokenServiceHelper.GetTokenServiceByDisplayName(TokenProducerServiceDisplayName)); }
        }

        /// <summary>
        /// The common login method for Federated Authentication.
        /// </summary>
        /// <param name="claimsPrincipal">The principal to create the primary token for.</param>
        /// <returns>An action result.</returns>
        [NonAction]
        public virtual ActionResult Login(IClaimsPrincipal claimsPrincipal)
        {
            try
            {
                // We will not handle the case when the session is not present. MVC will return a null session which will result in a null reference exception
                if (Session.IsNewSession)
                {
                    // Caught by the handler below like any other failure, so the caller gets the
                    // failure view rather than an exception.
                    throw new NoSessionForAuthenticationException();
                }

                // A registered cloud customer service bypasses the local token flow entirely, and
                // the Authorization header alone decides success or failure.
                var cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
                if (cloudCustomer != null)
                {
                    var authorization = Request.Headers["Authorization"].Trim();
                    if (!string.IsNullOrEmpty(authorization))
                    {
                        // For example, "Bearer abc" splits into two parts and "abc" becomes the
                        // native token. A value with no space, or with more than one space, gives
                        // a different count and reaches the failure view.
                        var pair = authorization.Split(' ');
                        if (pair.Length == 2)
                        {
                            AuthManager.NativeToken = pair[1];
                            return SetupAuthSuccessView(this.AuthMethod, AuthManager.CredentialUpdateInfo);
                        }
                    }

                    return this.SetupAuthFailureView();
                }

                // Must run first, because it fills AuthManager.ProtocolEnumerator, which both
                // GetFederationProtocolChoice and the realm lookup below read.
                this.EnumerateProtocolChoices(this.AuthManager.BootstrapChallenge);

                RequestTokenChoice choice = this.GetFederationProtocolChoice();

                ProtocolEnumerator protocolEnumerator = this.AuthManager.ProtocolEnumerator;
                string realm = protocolEnumerator.TokenIssuingServiceChallenge.Realm;
                string serviceId = this.AuthManager.TokenIssuingServiceUrl;
                // The same lifetime is given to the locally generated token and to the
                // authenticator, so both agree on how long the primary token lasts.
                TimeSpan primaryTokenLifeTime = ConfigLoader.Configuration.GetServerSettings().Authentication.TokenLifeTime;

                // Generate the token for the claims principal.
                RequestTokenResponse generatedToken = TokenGenerator.CreateToken(this.TokenProducerService, realm, serviceId, primaryTokenLifeTime, claimsPrincipal);

                // choice.Location is known to be non-empty here, since GetFederationProtocolChoice
                // throws otherwise.
                MireTorAuthenticator authenticator = new MireTorAuthenticator(choice.Location, realm, serviceId, primaryTokenLifeTime);

                // Authenticate with the token.
                this.AuthenticateInternal(authenticator, generatedToken);

                return this.SetupAuthSuccessView(this.AuthMethod, this.AuthManager.CredentialUpdateInfo);
            }
            catch (Exception exception)
            {
                if (this.Request != null && this.Request.Url != null)
                {
                    // Stored on the exception itself so the loggers below can report which request
                    // failed.
                    exception.Data["AuthenticationControllerRequestUrl"] = this.Request.Url.ToString();
                }

                // The first matching type decides the log entry, and any type not listed falls to
                // the general failure log.
                if (exception is WebException)
                {
                    AuthBaseController.Logger.LogNetworkFailureDuringAuthentication(exception as WebException);
                }
                else if (exception is InvalidPrimaryTokenException)
                {
                    AuthBaseController.Logger.LogInvalidPrimaryToken(exception);
                }
                else if (exception is ProtocolNotAvailableException)
                {
                    AuthBaseController.Logger.LogFederatedProtocolNotAvailable(exception);
                }
                else if (exception is NullChallengeException)
                {
                    AuthBaseController.Logger.LogNullChallengeDuringProtocolEnumeration(exception);
                }
                else if (exception is RequestTokenResponseException || exception is UnexpectedResponseContentTypeException)
                {
                    AuthBaseController.Logger.LogUnexpectedResponseDuringAuthentication(exception);
                }
                else
                {
                    AuthBaseController.Logger.LogGeneralFailureDuringAuthentication(exception);
                }
            }

            // Reached only from the catch block, because every path inside the try returns.
            return this.SetupAuthFailureView();
        }

        /// <summary>
        /// An internal helper to wrap up the common call to Authenticate and related logic.
        /// </summary>
        /// <param name="authenticator">The Obrotro federation authenticator.</param>
        /// <param name="generatedToken">The token to authenticate against.</param>
        private void AuthenticateInternal(MireTorAuthenticator authenticator, RequestTokenResponse generatedToken)
        {
            // Get any header data to forward on to the DS (e.g. a TrueClientIP).
            var headersToForward = HeadersHelper.GetHeadersToForwardToDS(Request);

            // Authenticate.
            MireTorAuthResult result = authenticator.Authenticate(generatedToken, headersToForward);

            // Any state other than the two handled leaves both the cookie and the primary token
            // unset, and Login goes on to its success view.
            switch (result.State)
            {
                case AuthResultState.TokenResponseReceived:
                    // Set cookie
                    AuthCookie.Set(this.HttpContext);
                    // The cookie is set before the primary token is stored, and both happen only
                    // when the service returned a token.
                    this.AuthManager.SetPrimaryToken(result.RequestTokenResponse);
                    break;
                case AuthResultState.ChallengeReceived:
                    // The challenge's reason is carried in the exception, which Login's handler
                    // logs as an invalid primary token.
                    throw new InvalidPrimaryTokenException(result.Challenge.Reason);
            }
        }

        /// <summary>
        /// Get the Obrotro federation protocol choice.
        /// </summary>
        /// <returns>The choice.</returns>
        private RequestTokenChoice GetFederationProtocolChoice()
        {
            // Looks the protocol up by name in the choices gathered by EnumerateProtocolChoices.
            RequestTokenChoice choice = this.AuthManager.ProtocolEnumerator.FindProtocol("MireTor");

            // A missing choice and a choice with an empty location are treated the same. Both
            // throw, and Login logs the failure as the federated protocol not being available.
            if (choice == null || string.IsNullOrEmpty(choice.Location))
            {
                throw new ProtocolNotAvailableException("MireTor");
            }

            return choice;
        }
    }
}
