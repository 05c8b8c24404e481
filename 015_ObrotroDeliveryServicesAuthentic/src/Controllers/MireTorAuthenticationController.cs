/*
 * Serves a POST that re-issues a token for a caller who has already been authenticated by claims.
 * The constructor takes the issuing token service from the protocol choices manager through
 * service location. Ordered action attributes check claims auth, request and response content
 * types, and that the protocol is enabled before Authenticate runs. Authenticate checks its
 * prerequisites, then ReIssueToken rebuilds the caller's claims and asks the issuing service for a
 * new token, which is returned as XML. ReIssueToken reads RequestToken and ClaimsFactory, which
 * this class never assigns, so both must be set before Authenticate runs.
 */
using System;
using System.Net;
using System.Security.Principal;
using System.Web.Mvc;
using System.Web.SessionState;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.MireTor.Controllers
{
    [SessionState(SessionStateBehavior.Disabled)]
    [OutputCache(CacheProfile = "NoCache")]
    public class MireTorAuthenticationController : BaseMvcController, 
        IRequestTokenConsumer, IRequestContentTypeHolder, IClaimsFactoryHolder
    {
        public const string AuthenticationProtocolName = "MireTor";

        public RequestToken RequestToken { get; set; }
        public ITokenService TokenIssuingService { get; set; }
        public string RequestContentType { get; set; }
        public global::Obrotro.DeliveryServices.Security.Claims.Interfaces.IClaimsFactory ClaimsFactory { get; set; }

        public MireTorAuthenticationController()
        {
            IProtocolChoicesManager protocolChoicesManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (protocolChoicesManager == null)
            {
                // If no manager is registered, TokenIssuingService and TokenService stay null;
                // Authenticate then answers 500 rather than this constructor throwing.
                return;
            }

            TokenIssuingService = protocolChoicesManager.IssuingTokenService;
            // Points the inherited TokenService at the same instance as TokenIssuingService.
            TokenService = TokenIssuingService;
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [ClaimsAuthRequired(Order = 1)]
        [AcceptRequestContentTypes("application/vnd.obrotro.requesttoken+xml", Order = 2)]
        [AcceptResponseContentTypes("application/vnd.obrotro.requesttokenresponse+xml", ClientMustAcceptAllTypes = true, Order = 3)]
        [ProtocolEnabledAttribute(Order = 4, ProtocolName = AuthenticationProtocolName)]
        [RequestTokenConsumer(Order = 4, UseSession = false)]
        [ClaimsFactory(Order = 5)]
        public ActionResult Authenticate()
        {
            // The manager is looked up again on each request, so a missing registration gives 500
            // here even if construction succeeded.
            IProtocolChoicesManager protocolChoicesManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (protocolChoicesManager == null)
            {
                return HttpStatus(HttpStatusCode.InternalServerError);
            }

            // ClaimsPrincipal is inherited from the base controller; without it or an issuing
            // service no token can be built.
            if (ClaimsPrincipal == null || TokenIssuingService == null)
            {
                return HttpStatus(HttpStatusCode.InternalServerError);
            }

            // The response type is the one the attribute above requires the client to accept.
            return Xml(RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(ReIssueToken()), "application/vnd.obrotro.requesttokenresponse+xml");
        }

        protected IToken ReIssueToken()
        {
            // Claims are reissued for the current principal, keyed by the issuing service's Id.
            var claims = ClaimsFactory.ReissueClaims(HttpContext, TokenIssuingService.Id, ClaimsPrincipal, null);

            // The new request copies only four fields; RequestedLifetime is normalised through
            // TimeSpan.Parse, so "1:30:00" becomes "01:30:00", and an unparsable value throws
            // FormatException.
            return TokenIssuingService.TokenForService(
                    TokenIssuingService.ClaimsPrincipalFactory.CreatePrincipal((IIdentity)ClaimsPrincipal, claims),
                    new RequestToken
                    {
                        RequestedLifetime = TimeSpan.Parse(RequestToken.RequestedLifetime).ToString(),
                        ServiceId = RequestToken.ServiceId,
                        RequestTokenTemplate = RequestToken.RequestTokenTemplate,
                        ServiceUrl = RequestToken.ServiceUrl
                    });
        }
    }
}
