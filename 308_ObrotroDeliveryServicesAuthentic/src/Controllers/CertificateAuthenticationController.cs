/*
 * Issues a service token to a caller that presents a client certificate. A POST carrying a
 * request-token document first passes the content-type, protocol and request-token filters.
 * Authenticate then checks that a token service and a certificate are present and has the Kerberos
 * authenticator validate the certificate. It logs the outcome and returns either a 403 with a
 * localized reason or an XML token response. Dependencies come from the service locator in the
 * constructor, but GetToken also reads RequestToken and ClaimsFactory, so both must be set before
 * the action runs.
 */
using System;
using System.Globalization;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
using Obrotro.DeliveryServices.Authentication.Certificate.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Certificate.Controllers
{
    /// <summary>
    /// Session is disabled and responses use the NoCache output cache profile, so token requests
    /// are handled without server session state.
    /// </summary>
    [SessionState(SessionStateBehavior.Disabled)]
    [OutputCache(CacheProfile = "NoCache")]
    public class CertificateAuthenticationController 
    : BaseMvcController,
      IRequestTokenConsumer,
      IRequestContentTypeHolder,
      IClaimsFactoryHolder
    {
        /// <summary>
        /// Sent as the ErrorReason of the 403 returned when the request carries no client
        /// certificate.
        /// </summary>
        public const string NoClientCertificateReason = "No-Client-Certificate-Present";
        /// <summary>
        /// Authentication type recorded on the fresh identity built in GetToken.
        /// </summary>
        public const string AuthenticationMethodName = "Kerberos";
        /// <summary>
        /// Protocol name checked by the ProtocolEnabled filter on Authenticate.
        /// </summary>
        public const string AuthenticationProtocolName = "Certificate";

        public IKerberosAuthenticator Authenticator { get; set; }

        public AuthenticationSettings AuthenticationSettings { get; set; }

        public RequestToken RequestToken { get; set; }

        public ITokenService TokenIssuingService { get; set; }
        public string RequestContentType { get; set; }
        public IClaimsFactory ClaimsFactory { get; set; }

        public CertificateAuthenticationController()
        {
            // When no protocol choices manager is registered, TokenIssuingService stays null and
            // Authenticate answers 500 on every call.
            var protocolChoices = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (protocolChoices != null)
            {
                TokenIssuingService = protocolChoices.IssuingTokenService;
            }
            // Unlike the other lookups this uses GetInstance, and Authenticate calls the
            // authenticator with no null check. A null AuthenticationSettings from the next line
            // only turns logging off.
            Authenticator = ServiceLocation.GetInstance<IKerberosAuthenticator>();
            AuthenticationSettings = ServiceLocation.GetInstanceOrDefault<AuthenticationSettings>();
        }

        /// <summary>
        /// MVC runs these filters by their Order values, 1 to 5: request content type, response
        /// content type, protocol enablement, request-token consumption without session, then the
        /// claims factory.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.requesttoken+xml" }, Order = 1)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.requesttokenresponse+xml" }, ClientMustAcceptAllTypes = true, Order = 2)]
        [ProtocolEnabled(ProtocolName = AuthenticationProtocolName, Order = 3)]
        [RequestTokenConsumer(UseSession = false, Order = 4)]
        [ClaimsFactory(Order = 5)]
        public ActionResult Authenticate()
        {
            if (TokenIssuingService == null)
            {
                return HttpStatus(HttpStatusCode.InternalServerError);
            }
            
            if (Request.ClientCertificate == null)
            {
                var statusResult = HttpStatus(HttpStatusCode.Forbidden);
                statusResult.ErrorReason = NoClientCertificateReason;
                return statusResult;
            }

            // The certificate is passed as the only credential; the two other arguments are null.
            AuthenticationResult authenticationStatus = Authenticator.Authenticate(Request.ClientCertificate, null, null);
            // Logging happens before the success check, so failed attempts are audited as well.
            LogAuthenticationResult(authenticationStatus);

            if (!authenticationStatus.IsSuccess())
            {
                // GetLocale returns null when the request lists no languages. The localized text
                // becomes the URL-encoded failure header of the 403.
                return new CertificateForbiddenActionResult(KerberosAuthenticator.GetLocalizedError(authenticationStatus.AuthenticationStatus, GetLocale()));
            }

            // The token is serialized as XML under the same content type that the response filter
            // requires the client to accept.
            return Xml(CreateResponseToken(TokenIssuingService, authenticationStatus), "application/vnd.obrotro.requesttokenresponse+xml");
        }

        private void LogAuthenticationResult(AuthenticationResult result)
        {
            // Nothing is logged without settings or at level None. At level Success, both
            // successes and failures are logged; at any other level, only failures are.
            if (result == null || AuthenticationSettings == null || AuthenticationSettings.LoggingLevel == AuthenticationSettings.LogLevel.None)
            {
                return;
            }

            // Audit succeeded logon
            if (result.IsSuccess() && AuthenticationSettings.LoggingLevel == AuthenticationSettings.LogLevel.Success)
            {
                LogHelper.LogAuthenticationSucceeded(result.UserInfo);
            }

            // Audit failed logon
            else if (!result.IsSuccess())
            {
                // Failures are identified by the client certificate subject; LogHelper substitutes
                // a placeholder when it is null.
                LogHelper.LogAuthenticationFailed(Request.ClientCertificate.Subject, result);
            }
        }

        /// <summary>
        /// Validates both arguments, gets a token from GetToken and wraps it in a
        /// RequestTokenResponse for XML output.
        /// </summary>
        private RequestTokenResponse CreateResponseToken(ITokenService service, AuthenticationResult result)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            var token = GetToken(service, result);

            return RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(token);
        }

        /// <summary>
        /// Builds claims for the result plus a claim marking the client certificate and wraps them
        /// in a new principal. It then asks the service for a token, using a request that copies
        /// the incoming service id, template and URL, with the lifetime capped by
        /// GetRequestedLifetime.
        /// </summary>
        protected IToken GetToken(ITokenService service, AuthenticationResult result)
        {
#pragma warning disable 612,618
            var claims = ClaimsFactory.BuildClaims(HttpContext, RequestToken, result, service.Id, service.Id,
                new Claim[]
                {
                    HasClientCertificateClaim.CreateHasClientCertificateClaim(null, service.Id, service.Id, 
                        Request.ClientCertificate)
                });
#pragma warning restore 612,618

            // Create a fresh principal, without role information. This is required
            // to ensure the new request isn't authorized based on other claims
            // processed by the factory.
            var principal = service.ClaimsPrincipalFactory.CreatePrincipal(
                new IdentityBase(result.UserInfo.UserIdentity, AuthenticationMethodName, true), claims);

            // TimeSpan.Parse throws if the incoming RequestedLifetime is null or not a valid
            // TimeSpan string. The new RequestToken leaves every other property at its default.
            return service.TokenForService(
                principal, new RequestToken()
                {
                    RequestedLifetime = GetRequestedLifetime(TimeSpan.Parse(RequestToken.RequestedLifetime)),
                    ServiceId = RequestToken.ServiceId,
                    RequestTokenTemplate = RequestToken.RequestTokenTemplate,
                    ServiceUrl = RequestToken.ServiceUrl,
                });
        }

        /// <summary>
        /// Returns the requested lifetime as a TimeSpan string, shortened to the time left on the
        /// certificate when the token would outlive it. Example: a request at 10:00 UTC for
        /// 12:00:00 against a certificate valid until 18:00 UTC would end at 22:00, so 08:00:00 is
        /// returned. A 04:00:00 request ends at 14:00 and is returned unchanged.
        /// </summary>
        string GetRequestedLifetime(TimeSpan requestedLifetime)
        {
            // Validate that the requested lifetime of the token is not
            // later than the time when the client certificate expires.
            if (Request.ClientCertificate == null || !Request.ClientCertificate.IsPresent || !Request.ClientCertificate.IsValid)
            {
                // Without a present, valid certificate there is no expiry to cap against, so the
                // requested value passes through.
                return requestedLifetime.ToString();
            }
            
            DateTime requestTime = SystemTime.Now;
            // Both sides of the comparison are converted to UTC so local and universal times are
            // not mixed.
            DateTime certificateExpirationTime = Request.ClientCertificate.ValidUntil.ToUniversalTime();

            if ((requestTime + requestedLifetime).ToUniversalTime() <= certificateExpirationTime)
            {
                return requestedLifetime.ToString();
            }
            
            return (certificateExpirationTime - requestTime.ToUniversalTime()).ToString();
        }

        // Return locale of first sorted user language
        CultureInfo GetLocale()
        {
            // A null or empty parse result yields null rather than a default culture.
            var languages = LocaliserConsumerAttribute.ParseUserLanguages(Request.UserLanguages);
            return (languages == null || languages.Length == 0) ? null : languages[0];
        }
    }
}
