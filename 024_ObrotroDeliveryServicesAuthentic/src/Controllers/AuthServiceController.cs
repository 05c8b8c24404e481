/*
 * Serves the token-services endpoint. One POST action reads the request's content type and sends
 * the body to a request-token, refresh-token or destroy-token handler. Each handler parses its XML
 * message from the request stream and passes it to the token services manager found by service
 * location. When parsing fails, the body readers return null and the handler answers 400; known
 * manager exceptions map to 400 or 403 with a problem code. The request and refresh handlers first
 * check that the caller's authentication token is still before its expiry and otherwise throw
 * ExpiredException, which the action turns into a challenge response; any other exception that
 * reaches the action becomes a 500.
 */
using Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Services.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using System;
using System.Configuration;
using System.Net;
using System.Web.Mvc;
using System.Web.SessionState;

namespace Obrotro.DeliveryServices.Authentication.Services.Controllers
{
    /// <summary>
    /// Session state is turned off and responses use the output cache profile named NoCache.
    /// </summary>
    [SessionState(SessionStateBehavior.Disabled)]
    [OutputCache(CacheProfile = "NoCache")]
    public class AuthServiceController : BaseMvcController, IRequestContentTypeHolder
    {
        /// <summary>
        /// Shared diagnostic tracer, taken from AuthTracer in the constructor.
        /// </summary>
        private readonly Tracer Tracer;
        /// <summary>
        /// Manager that does the token work; the constructor ensures it is non-null for the life of
        /// the controller.
        /// </summary>
        private readonly ITokenServicesManager TokenServicesManager;

        #region Constants
        //
        // Additional Codes related to specific Problems
        //
        // In general they do no require specific actions from the client, but the extra codes provide
        //  more specific context to allow informed logging and diagnostics 
        //
        const string BadRequest_ArgumentOutOfRange      = "argument-out-of-range";
        /// <summary>
        /// Problem codes sent as the second argument of 403 responses: the first when the relying
        /// party for a new token is not found, the second when a refresh names another service, the
        /// third when a refresh hits RelyingPartyNotFoundException.
        /// </summary>
        const string Forbidden_RequestedRelyingPartyNotFound    = "requested-relying-party-not-found";
        const string Forbidden_NotForThisService                = "not-for-this-service";
        const string Forbidden_ServiceDoesNotTrustItself        = "service-does-not-trust-itself";
        #endregion

        /// <summary>
        /// Resolves the token services manager and throws ConfigurationErrorsException when none is
        /// registered, so no action can run without one. The TokenService member is then set from
        /// the manager's TokenService, and the expiry challenge later uses it.
        /// </summary>
        public AuthServiceController()
        {
            Tracer = AuthTracer.Tracer;
            TokenServicesManager = ServiceLocation.GetInstanceOrDefault<ITokenServicesManager>();
            if (TokenServicesManager == null) {
                AuthTracer.Tracer.WriteError("Unable to locate Token Services manager");
                throw (new ConfigurationErrorsException(Obrotro.DeliveryServices.Authentication.Services.Properties.Resources.NoTokenServicesManager));
            }
            // Use the Token Services Token Service
            TokenService = TokenServicesManager.TokenService;
        }

        #region AcceptVerbs - Actions related to contentType
        /// <summary>
        /// The Order values set the sequence of these attributes: the claims authentication check
        /// first, then the accepted request and response content types, then the exception handler.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [ClaimsAuthRequired(Order = 1)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.requesttoken+xml", "application/vnd.obrotro.refreshtoken+xml", "application/vnd.obrotro.destroytoken+xml" }, Order = 2)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.requesttokenresponse+xml", "application/vnd.obrotro.destroytokenresponse+xml" }, Order = 3)]
        [ControllerExceptionHandler(Order = 4)]
        public ActionResult TokenServices()
        {
            Tracer.WriteVerbose("[AuthServiceController.TokenServices]");
            ActionResult result;
            try
            {
                // The match is exact and case-sensitive against the three accepted types; any
                // other value falls to the 400 default.
                switch(RequestContentType)
                {
                    case "application/vnd.obrotro.requesttoken+xml":
                        Tracer.WriteVerbose("[AuthServiceController.TokenServices] Processing RequestToken message.");
                        result = GetRequestTokenActionResult();
                        break;
                    case "application/vnd.obrotro.refreshtoken+xml":
                        Tracer.WriteVerbose("[AuthServiceController.TokenServices] Processing RefreshToken message.");
                        result = GetRefreshTokenActionResult();
                        break;
                    case "application/vnd.obrotro.destroytoken+xml":
                        Tracer.WriteVerbose("[AuthServiceController.TokenServices] Processing DestroyToken message.");
                        result = GetDestroyTokenActionResult();
                        break;
                    default:
                        Tracer.WriteWarning("[AuthServiceController.TokenServices] Processing Unknown message: {0}", RequestContentType);
                        Tracer.WriteWarning("[AuthServiceController.TokenServices] Return BadRequest HTTP 400");
                        result = new HttpStatusActionResult(HttpStatusCode.BadRequest);
                        break;
                }
            }
            catch (ExpiredException)
            {
                // ExpiredException comes from the strict expiry check in the request and refresh
                // handlers, or from the manager through their rethrows. It is answered with a
                // challenge built from the route's required-token template and service-root hint
                // data tokens, with the reason "expired".
                result = new IssueChallengeActionResult(TokenService,
                                                        RouteDataUtils.GetRouteDataObject<string>(RouteData.DataTokens, ClaimsAuthRequiredAttribute.DefaultRequiredTokenTemplateKey),
                                                        "expired",
                                                        RouteDataUtils.GetRouteDataObject<string>(RouteData.DataTokens, ClaimsAuthRequiredAttribute.DefaultServiceRootHintKey)
                                                      );
            }
            catch (System.Exception)
            {
                // Every other exception becomes a bare 500, including those the request and
                // refresh handlers log and rethrow; the destroy handler maps its own failures
                // instead of letting them reach here.
                result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
            return result;
        }


        public string RequestContentType { get; set; } // automatically bound from route data
        #endregion

        /// <summary>
        /// Returns null instead of throwing when the body can't be read, or when a requested
        /// lifetime does not parse as a TimeSpan or is zero or negative, so the caller can answer
        /// 400. For example "00:30:00" passes as 30 minutes, while "00:00:00" and "-00:05:00" both
        /// return null; an empty or missing lifetime skips the check.
        /// </summary>
        private RequestToken GetRequestTokenFromBody()
        {
            RequestToken requestToken;
            try
            {
                requestToken = RequestToken.Read(Request.InputStream);
                if (requestToken != null && !string.IsNullOrEmpty(requestToken.RequestedLifetime))
                {
                    TimeSpan ts;
                    if (!TimeSpan.TryParse(requestToken.RequestedLifetime, out ts) || ts <= TimeSpan.Zero)
                    {
                        Tracer.WriteError("[AuthServiceController.GetRequestTokenFromBody] Negative requested life: {0} return BadRequest (HTTP 400)", requestToken.RequestedLifetime);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[AuthServiceController.GetRequestTokenFromBody] Error deserializing RequestToken message: {0} return BadRequest (HTTP 400)", ex);
                return null;
            }
            return requestToken;
        }

        private RefreshToken GetRefreshTokenFromBody()
        {
            try
            {
                return RefreshToken.Read(Request.InputStream);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[AuthServiceController.GetRefreshTokenFromBody] Error deserializing RefreshToken message: {0} return BadRequest (HTTP 400)", ex);
                return null;
            }
        }

        private DestroyToken GetDestroyTokenFromBody()
        {
            try
            {
                return DestroyToken.Read(Request.InputStream);
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[AuthServiceController.GetDestroyTokenFromBody] Error deserializing DestroyToken message: {0} return BadRequest (HTTP 400)", ex);
                return null;
            }
        }

        /// <summary>
        /// Strict comparison: a token whose expiry equals the current SystemTime already counts as
        /// expired.
        /// </summary>
        bool StrictExpiryTest()
        {
            return (SystemTime.Now < AuthenticationToken.Expiry);
        }

        /// <summary>
        /// Checks the caller's token for expiry before reading the body, so an expired caller gets
        /// the challenge even when the body is malformed. A null or invalid manager response gives
        /// 400. ArgumentOutOfRangeException maps to 400 and a missing relying party to 403, each
        /// with its problem code. Any other exception is logged as a token-for-service failure and
        /// rethrown to the action.
        /// </summary>
        private ActionResult GetRequestTokenActionResult()
        {
            // Read the posted data 
            if (!StrictExpiryTest())
            {
                Tracer.WriteInformation("[Request Security Token] The authentication token is not strictly within its validity period, treating as expired");
                throw (new ExpiredException());
            }
            RequestToken requestToken = GetRequestTokenFromBody();
            if (null == requestToken)
           {
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
           }
            // issue a new token
            try
            {
                RequestTokenResponse response = TokenServicesManager.RequestToken(requestToken, AuthenticationToken);
                if ((null != response) && response.IsValid)
                {
                    return new XmlResult
                    {
                        Data = response,
                        ContentType = "application/vnd.obrotro.requesttokenresponse+xml",
                        StatusCode =  HttpStatusCode.OK
                    };
                }
                Tracer.WriteWarning("[AuthServiceController.GetRequestTokenActionResult] No RequestTokenResponse generated, return BadRequest (HTTP 400)");
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }
            catch (ArgumentOutOfRangeException aoofEx)
            {
                    Tracer.WriteWarning("[AuthServiceController.GetRequestTokenActionResult] The RequestToken had a value out of range, return BadRequest (HTTP 400) : {0}", aoofEx);
                    return new HttpStatusActionResult(HttpStatusCode.BadRequest, BadRequest_ArgumentOutOfRange);
            }
            catch (RelyingPartyNotFoundException rpEx)
            {
                    AuthCoreLogger.RelyingPartyNotFound(rpEx);
                    Tracer.WriteError("[AuthServiceController.GetRequestTokenActionResult] Relying Party not found: return Forbidden (HTTP 403)");
                    return new HttpStatusActionResult(HttpStatusCode.Forbidden, Forbidden_RequestedRelyingPartyNotFound);
            }
            catch (Exception ex)
            {
                AuthCoreLogger.TokenForServiceFailed(ex);
                throw;
            }
        }

        /// <summary>
        /// Follows the request handler's steps, but the manager receives only the refresh message,
        /// and NotForServiceException and RelyingPartyNotFoundException both map to 403, each with
        /// its own problem code.
        /// </summary>
        private ActionResult GetRefreshTokenActionResult()
        {
            // Expiry test
            if (!StrictExpiryTest())
            {
                Tracer.WriteInformation("[Refresh Token] The incoming token is not strictly within its validity period, treating as expired");
                throw (new ExpiredException());
            }

            RefreshToken requestRT = GetRefreshTokenFromBody();
            if (null == requestRT)
            {
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }
            try
            {
                // Scope:  'requestRT -> this' is the Relying Party context
                RequestTokenResponse response = TokenServicesManager.RefreshToken(requestRT);
                if ((null != response) && response.IsValid)
                {
                    return new XmlResult
                    {
                        Data = response,
                        ContentType = "application/vnd.obrotro.requesttokenresponse+xml",
                        StatusCode = HttpStatusCode.OK,
                    };
                }
                else
                {
                    Tracer.WriteWarning("[AuthServiceController.GetRefreshTokenActionResult] No RequestTokenResponse generated, return BadRequest (HTTP 400)");
                    return new HttpStatusActionResult(HttpStatusCode.BadRequest);
                }

            }
            catch (ArgumentOutOfRangeException aoofEx)
            {
                Tracer.WriteWarning("[AuthServiceController.GetRefreshTokenActionResult] The RefreshToken had a value out of range, return BadRequest (HTTP 400) : {0}", aoofEx);
                return new HttpStatusActionResult(HttpStatusCode.BadRequest, BadRequest_ArgumentOutOfRange);
            }
            catch (NotForServiceException notForThisServiceEx)
            {
                Tracer.WriteWarning("[AuthServiceController.GetRefreshTokenActionResult] It is forbidden to refresh a token for a different service, return Forbidden (403) : {0}", notForThisServiceEx);
                return new HttpStatusActionResult(HttpStatusCode.Forbidden, Forbidden_NotForThisService);
            }
            catch (RelyingPartyNotFoundException rpnfEx)
            {
                Tracer.WriteWarning("[AuthServiceController.GetRefreshTokenActionResult] It is forbidden to refresh a token for a service that doesn't trust itself, return Forbidden (403) : {0}", rpnfEx);
                return new HttpStatusActionResult(HttpStatusCode.Forbidden, Forbidden_ServiceDoesNotTrustItself);
            }
            catch (ExpiredException)
            {
                // This rethrow comes before the general catch, so an expiry raised by the manager
                // reaches the action's challenge handling and is not logged as a refresh failure.
                throw;
            }
            catch (Exception ex)
            {
                AuthCoreLogger.TokenRefreshFailed(ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike the other two handlers, this one has no expiry check and handles every exception
        /// itself. A malformed body or ArgumentOutOfRangeException gives 400 and
        /// NotForServiceException gives 403, neither with a problem code; anything else is logged
        /// and returned as 500.
        /// </summary>
        private ActionResult GetDestroyTokenActionResult()
        {
            // Read the Destroy Token Message
            DestroyToken destroyToken = GetDestroyTokenFromBody();
            if (null == destroyToken)
            {
                Tracer.WriteError("[AuthServiceController.GetDestroyTokenActionResult] DestroyToken message was badly formed, return BadRequest (HTTP 400)");
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }
            try
            {
                DestroyTokenResponse response = TokenServicesManager.DestroyToken(destroyToken);
                return new XmlResult
                {
                    Data = response,
                    ContentType = "application/vnd.obrotro.destroytokenresponse+xml",
                    StatusCode = HttpStatusCode.OK
                };
            }
            catch (ArgumentOutOfRangeException)
            {
                Tracer.WriteWarning("[AuthServiceController.GetDestroyTokenActionResult] The DestroyToken message was invalid, return BadRequest (400)");
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }
            catch (NotForServiceException)
            {
                Tracer.WriteWarning("[AuthServiceController.GetDestroyTokenActionResult] The DestroyToken message was issued by a different service, return Forbidden (403)");
                return new HttpStatusActionResult(HttpStatusCode.Forbidden);
            }
            catch (Exception ex)
            {
                AuthCoreLogger.TokenDestroyFailed(ex);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }
    }
}
