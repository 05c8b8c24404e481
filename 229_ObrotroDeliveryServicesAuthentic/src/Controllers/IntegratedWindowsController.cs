/*
 * Issues a request-token response for a caller that has authenticated with Integrated Windows
 * authentication. The one POST action, Authenticate, carries filter attributes that run in
 * ascending Order, and then reads RequestUserIdentity, RequestToken and ClaimsFactory without null
 * checks, so these must be set before it runs. It resolves the issuing token service through the
 * protocol choices manager. GetToken builds a successful authentication result and claims from the
 * Windows identity, then asks that service for a token scoped to the incoming request token.
 * CreateResponseToken wraps that token, and the action returns it as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Web.Mvc;
using System.Web.SessionState;
using Obrotro.DeliveryServices.Authentication.IntegratedWindows.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Messages.Attributes;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Controllers
{
    /// <summary>
    /// Session state is disabled, which matches UseSession = false on the token consumer attribute,
    /// and the "NoCache" profile keeps issued tokens out of the output cache.
    /// </summary>
    [SessionState(SessionStateBehavior.Disabled)]
    [OutputCache(CacheProfile = "NoCache")]    
    public class IntegratedWindowsController : BaseMvcController, IIntegratedWindowsAuthenticationConsumer, IRequestTokenConsumer, IRequestContentTypeHolder, IClaimsFactoryHolder
    {
        /// <summary>
        /// The Integrated windows protocol name
        /// </summary>
        public const string AuthenticationProtocolName = "IntegratedWindows";

        #region IIntegratedWindowsAuthenticationConsumer Members

        /// <summary>
        /// GetToken dereferences Name, User and AuthenticationType on this identity, so a null
        /// value fails the request with an exception.
        /// </summary>
        public WindowsIdentity RequestUserIdentity { get; set; }

        #endregion

        #region IRequestTokenConsumer and IClaimsFactoryHolder Members

        /// <summary>
        /// The token deserialized from the request using a special token deserializer.
        /// </summary>
        public RequestToken RequestToken { get; set; }

        /// <summary>
        /// This is assigned only by the constructor, and stays null when no protocol choices
        /// manager is registered.
        /// </summary>
        public ITokenService TokenIssuingService { get; set; }

        public string RequestContentType { get; set; }

        public IClaimsFactory ClaimsFactory { get; set; }

        #endregion

        public IntegratedWindowsController()
        {
            // GetInstanceOrDefault can return null, so the null check below keeps construction
            // from throwing when no manager is registered.
            IProtocolChoicesManager manager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (manager != null)
            {
                TokenIssuingService = manager.IssuingTokenService;
            }
            
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [LocalIntegratedWindowsAuthenticationRequired(Order = 1)]
        [AcceptRequestContentTypes("application/vnd.obrotro.requesttoken+xml", Order = 2)]
        [AcceptResponseContentTypes("application/vnd.obrotro.requesttokenresponse+xml", ClientMustAcceptAllTypes = true, Order = 3)]
        [ProtocolEnabled(ProtocolName = IntegratedWindowsController.AuthenticationProtocolName, Order = 4)]
        [RequestTokenConsumer(UseSession = false, Order = 4)] // the Request token contains template that will be validated OR have its values propagated without validation.
        [ClaimsFactory(Order = 5)]
        public ActionResult Authenticate()
        {
            // The manager and token service are resolved again here, and a missing manager or a
            // missing service each produce a 500 instead of an exception.
            IProtocolChoicesManager manager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (manager == null)
            {
                return HttpStatus(HttpStatusCode.InternalServerError);
            }

            ITokenService tokenService = manager.IssuingTokenService;
            if (tokenService == null)
            {
                return HttpStatus(HttpStatusCode.InternalServerError);
            }

            // GetInstance has no null fallback, so AuthenticationSettings must be registered for
            // this action to run.
            AuthenticationSettings settings = ServiceLocation.GetInstance<AuthenticationSettings>();
            if (settings.LoggingLevel == AuthenticationSettings.LogLevel.Verbose)
            {
                LogHelper.LogAuthenticationSuccess(RequestUserIdentity.Name);
            }

            // The media type passed here matches the one required by AcceptResponseContentTypes.
            return Xml(CreateResponseToken(tokenService), "application/vnd.obrotro.requesttokenresponse+xml", null);
        }

        private RequestTokenResponse CreateResponseToken(ITokenService service)
        {
            if (service == null)
            {
                // The service is dereferenced in GetToken for its Id and factories, so a null is
                // rejected up front.
                throw new ArgumentNullException("service");
            }
            IToken responseToken = this.GetToken(service);

            return RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(responseToken);
        }
        protected IToken GetToken(ITokenService service)
        {

            // The result is always marked Success, because the caller's identity was already
            // established before this code runs.
            AuthenticationResult result = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success, UserInfo = UserInfo.Parse(RequestUserIdentity.Name) };
            result.UserInfo.UserSecurityIdentifier = RequestUserIdentity.User.Value;
            // Group SIDs are passed as their string values, and a null Groups collection becomes
            // an empty list, so the claims factory never receives null groups.
            result.UserInfo.Groups = RequestUserIdentity.Groups != null ? RequestUserIdentity.Groups.Select(sid => sid.Value).ToList() : new List<string>();

            // service.Id is passed in two argument positions.
            IEnumerable<Claim> claims = this.ClaimsFactory.BuildClaims(this.HttpContext, this.RequestToken, result, service.Id, service.Id, null);

            //**NOTE: do not use WindowsPrincipal as it resolves the SID for role comparison (using WindowsIdentity is okay as it doesnt resolve the SID)
            return service.TokenForService(
                service.ClaimsPrincipalFactory.CreatePrincipal(
                new IdentityBase(RequestUserIdentity.Name, RequestUserIdentity.AuthenticationType, true),
                claims
                ),
                new RequestToken
                {
                    RequestedLifetime = TimeSpan.Parse(RequestToken.RequestedLifetime).ToString(),
                    ServiceId = RequestToken.ServiceId,
                    RequestTokenTemplate = RequestToken.RequestTokenTemplate,
                    ServiceUrl = RequestToken.ServiceUrl
                });
        }

        /// <summary>
        /// Attribute arguments must be constants, and TraceHelper.Tracer is not one, so this
        /// parameterless subclass binds the base attribute to this module's tracer. That lets the
        /// action use it as a plain attribute.
        /// </summary>
        private class LocalIntegratedWindowsAuthenticationRequiredAttribute : IntegratedWindowsAuthenticationRequiredAttribute
        {
            public LocalIntegratedWindowsAuthenticationRequiredAttribute()
                : base(TraceHelper.Tracer)
            {

            }
        }
    }
}
