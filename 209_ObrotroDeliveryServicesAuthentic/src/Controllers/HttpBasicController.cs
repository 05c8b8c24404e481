/*
 * Exposes one POST endpoint that turns a Windows user, already authenticated by IIS, into an XML
 * token response. The filters on Authenticate run in their Order values before the body; the first
 * sets RequestUserIdentity and UserCredential. GetToken also reads RequestToken and ClaimsFactory,
 * which this class never assigns, so they must be set through their setters before the body runs.
 * The body finds the issuing token service and optionally logs success. CreateResponseToken then
 * calls GetToken, which builds an authentication result and claims, creates a principal and
 * obtains a token that is wrapped into a RequestTokenResponse.
 */
using System;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using System.Web.SessionState;

using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Authentication.HttpBasic.Attributes;
using Obrotro.DeliveryServices.Authentication.HttpBasic.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.HttpBasic.Controllers
{
    /// <summary>
    /// Session state is disabled, so no session is loaded for these requests; output caching uses
    /// the profile named NoCache.
    /// </summary>
    [SessionState(SessionStateBehavior.Disabled)]
    [OutputCache(CacheProfile = "NoCache")]
    public class HttpBasicController : BaseMvcController, IHttpBasicAuthenticationConsumer, IRequestTokenConsumer, IRequestContentTypeHolder, IClaimsFactoryHolder
    {
        /// <summary>
        /// The protocol name that the ProtocolEnabled filter checks for this endpoint.
        /// </summary>
        public const string AuthenticationProtocolName = "HttpBasic";

        /// <summary>
        /// The request body must use this content type (filter Order 2).
        /// </summary>
        private const string RequestTokenMimeType = "application/vnd.obrotro.requesttoken+xml";
        /// <summary>
        /// The client must accept this type (Order 3), and the XML response is written with it.
        /// </summary>
        private const string RequestTokenResponseMimeType = "application/vnd.obrotro.requesttokenresponse+xml";

        public System.Security.Principal.WindowsIdentity RequestUserIdentity { get; set; }

        public Credential UserCredential { get; set; }

        public RequestToken RequestToken { get; set; }

        public ITokenService TokenIssuingService { get; set; }

        public string RequestContentType { get; set; }

        public IClaimsFactory ClaimsFactory { get; set; }

        /// <summary>
        /// The service locator may return null, which leaves TokenIssuingService null. Authenticate
        /// resolves the manager again instead of relying on this property.
        /// </summary>
        public HttpBasicController()
        {
            var protocolManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();

            if (protocolManager != null)
            {
                TokenIssuingService = protocolManager.IssuingTokenService;
            }
        }

        /// <summary>
        /// The authentication filter has Order 1, so the later filters and the body can rely on
        /// RequestUserIdentity and UserCredential being set.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [HttpBasicAuthRequired(Order = 1)]
        [AcceptRequestContentTypes(new[] { RequestTokenMimeType }, Order = 2)]
        [AcceptResponseContentTypes(new[] { RequestTokenResponseMimeType }, ClientMustAcceptAllTypes = true, Order = 3)]
        [ProtocolEnabled(Order = 4, ProtocolName = AuthenticationProtocolName)]
        [RequestTokenConsumer(Order = 4, UseSession = false)]
        [ClaimsFactory(Order = 5)]
        public ActionResult Authenticate()
        {
            // Resolved on every request; if no manager or issuing service is available, the result
            // is 500 instead of an exception.
            var protocolManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (protocolManager == null)
            {
                return HttpStatus(HttpStatusCode.InternalServerError);
            }

            var issuingServiceIdentity = protocolManager.IssuingTokenService;
            if (issuingServiceIdentity == null)
            {
                return HttpStatus(HttpStatusCode.InternalServerError);
            }

            // GetInstance is used here, unlike GetInstanceOrDefault above, and its result is not
            // checked for null.
            var authenticationSettings = ServiceLocation.GetInstance<AuthenticationSettings>();
            // Success is logged only when LoggingLevel equals Success exactly.
            if (authenticationSettings.LoggingLevel == AuthenticationSettings.LogLevel.Success)
            {
                LogHelper.LogAuthenticationSuccess(RequestUserIdentity.Name);
            }

            return Xml(CreateResponseToken(issuingServiceIdentity), RequestTokenResponseMimeType);
        }

        /// <summary>
        /// Throws on a null service. Otherwise it builds the token through GetToken and converts it
        /// into the response type.
        /// </summary>
        private RequestTokenResponse CreateResponseToken(ITokenService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            var token = GetToken(service);
            return RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(token);
        }

        protected IToken GetToken(ITokenService service)
        {
            // The status is Success because IIS and the filter have already authenticated the
            // user. Domain and location are passed as null, and the password comes from the server
            // variable the filter captured.
            var authResult = new AuthenticationResult 
            { 
                AuthenticationStatus = AuthenticationStatus.Success,
                UserInfo = UserInfo.Parse(
                            RequestUserIdentity.Name,
                            domain: null, authLocation: null, password: UserCredential.Password, isPasswordForPassthrough: null),
            };

            // Stores the security identifier in its string form; the filter has ensured User is
            // not null.
            authResult.UserInfo.UserSecurityIdentifier = RequestUserIdentity.User.Value;
            // Group SIDs become strings, and a null Groups becomes an empty array. For example,
            // two group SIDs give a two-element string array.
            authResult.UserInfo.Groups = (null == RequestUserIdentity.Groups) ? new string[] { } : RequestUserIdentity.Groups.Select(sid => sid.Value).ToArray();

            // The service Id fills both of the two matching parameters, and the last argument is
            // null.
            var claims = this.ClaimsFactory.BuildClaims(this.HttpContext, RequestToken, authResult, service.Id, service.Id, null);
            // The principal's identity is always marked authenticated and keeps the Windows name
            // and authentication type.
            return service.TokenForService(
                        service.ClaimsPrincipalFactory.CreatePrincipal(
                            new IdentityBase(RequestUserIdentity.Name, RequestUserIdentity.AuthenticationType, true /*isAuthenticated*/),
                            claims), RequestToken);
        }
    }

}
