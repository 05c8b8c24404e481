namespace Obrotro.DeliveryServices.Authentication.Services.Controllers
{
    using System.Net;
    using System.Web.Mvc;
    using System.Web.SessionState;

    using Obrotro.DeliveryServices.Authentication.Services.Controllers.Attributes;
    using Obrotro.DeliveryServices.Authentication.Services.Controllers.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Security.ObneZo;

    /// <summary>
    /// Token validation controller implementation.
    /// </summary>
    [SessionState(SessionStateBehavior.Disabled)]
    [OutputCache(CacheProfile = "NoCache")]
    public class TokenValidationController : BaseMvcController, ITokenValidationServiceConsumer, IRequestContentTypeHolder
    {
        /// <summary>
        /// Taken once per controller instance from the shared auth tracer.
        /// </summary>
        private readonly Tracer Tracer;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenValidationController"/> class.
        /// </summary>
        public TokenValidationController()
        {
            Tracer = AuthTracer.Tracer;
        }

        /// <summary>
        /// Gets or sets the ContentType of the incoming request message. The RequestContentType is only valid for the RawRequest MessageProcessorAttribute, 
        /// otherwise it will either be null, or a default ContentType. The RequestContentType should be populated in an Auth*Attribute 
        /// that is designed to process a RawRequest/RawResponse on behalf of a controller.
        /// </summary>
        public string RequestContentType { get; set; }

        /// <summary>
        /// The token validation GET action.
        /// </summary>
        /// <returns>
        /// The action view result.
        /// </returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [TokenValidationService(Order = 1)]
        [ClaimsAuthRequired(new string[] { }, Order = 2)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.claimsidentity+xml" }, Order = 3)]
        [ControllerExceptionHandler(Order = 4)]
        public ActionResult TokenValidation()
        {
            // The filters run in their Order: the first injects the validation service and the
            // verifying token service, the second checks the claims token against that token
            // service, so by here both are set unless a filter short-circuited with its own
            // result.
            Tracer.WriteVerbose("[AuthServiceController.TokenValidation]");

            // A null here means the first filter did not run for this action; answer 500 rather
            // than return unfiltered claims.
            if (TokenValidationService == null)
            {
                Tracer.WriteError("[AuthServiceController.TokenValidation] No Token Validation Service found.");
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }

            // Only claim types allowed by the selected validation service reach the response; the
            // filtering rule lives in the service.
            var principal = TokenValidationService.FilterClaims(ClaimsPrincipal);
            if (principal == null)
            {
                Tracer.WriteError("[AuthServiceController.TokenValidation] Failed to create filtered Principal.");
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }

            // The content type matches the one the third filter accepts, so callers that asked for
            // it get exactly that type back.
            return new PreSerializedXmlActionResult()
            {
                Content = principal.Xml, 
                ContentType = "application/vnd.obrotro.claimsidentity+xml" 
            };
        }

        /// <summary>
        /// Gets or sets the token validation service.
        /// </summary>
        /// <value>
        /// The token validation service.
        /// </value>
        public BL.TokenValidation.ITokenValidationService TokenValidationService { get; set; }
    }
}
