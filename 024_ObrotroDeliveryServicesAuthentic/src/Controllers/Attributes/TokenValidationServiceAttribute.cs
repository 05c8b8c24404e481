namespace Obrotro.DeliveryServices.Authentication.Services.Controllers.Attributes
{
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation;
    using Obrotro.DeliveryServices.Authentication.Services.Controllers.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Security;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Web.Route.Configuration;

    /// <summary>
    /// The token validation service attribute.
    /// </summary>
    /// <remarks>
    /// This attribute will query the route data to determine the appropriate token validation service.
    /// It will then inject that token validation service into the controller on which the TokenValidationServiceAttribute is set 
    /// via the ITokenValidationServiceConsumer interface. It is then the responsibility of the controller to use the provided token
    /// validation service as required.
    /// </remarks>
    public class TokenValidationServiceAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// The token validation service ID key.
        /// </summary>
        private const string tokenValidationServiceIdKey = "tokenValidationServiceId";

        /// <summary>
        /// Called by the MVC framework before the action method executes.
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        /// <remarks>This method should never throw.</remarks>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Each failure below sets filterContext.Result and returns, which makes MVC skip the
            // action; nothing here throws for a missing piece, it answers with a status code
            // instead.
            var tracer = AuthTracer.Tracer;

            // A missing manager is a host setup problem, so it yields 500 rather than 404.
            var tokenValidationMgr = ServiceLocation.GetInstanceOrDefault<ITokenValidationManager>();
            if (tokenValidationMgr == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] Unable to locate the token validation manager");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError, "ConfigurationError: Token Validation Manager not found.");
                return;
            }

            // The controller must implement both consumer interfaces; one controller instance
            // receives both injected values.
            var mvcConsumer = GetTokenValidationServiceConsumer(filterContext);
            if (mvcConsumer == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] The token validation service consumer interface was not found on the controller");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError, "ConfigurationError: ITokenValidationService consumer not found.");
                return;
            }

            // we need to set the token service on the auth consumer because the token service is required to validate a token.
            var authConsumer = GetAuthConsumer(filterContext);
            if (authConsumer == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] The ObneZo consumer interface was not found on the controller");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError, "ConfigurationError: ObneZo consumer not found.");
                return;
            }

            // Check that route values are present
            if (filterContext.RouteData.Values == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] The token validation service identifier has not been specified in the mvc data");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError, "ConfigurationError: Route values are missing.");
                return;
            }

            // The id comes from route data, so each route can point at a different configured
            // validation service.
            string tokenValidationServiceId = RouteDataUtils.GetRouteDataObject<string>(filterContext.RouteData.Values, tokenValidationServiceIdKey);
            if (string.IsNullOrEmpty(tokenValidationServiceId))
            {
                tracer.WriteError(string.Format("[TokenValidationServiceAttribute] Unable to find the Token Validation Service Id in Route data. Token Validation Service Id key was: {0}", tokenValidationServiceIdKey));
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError, "ConfigurationError: Route Token Validation Service Id data token is missing.");
                return;
            }

            // Get the token validation service.
            if (!tokenValidationMgr.TokenValidationServices.ContainsKey(tokenValidationServiceId))
            {
                tracer.WriteError(string.Format("[TokenValidationServiceAttribute] The Token Validation manager does not contain the service: {0}", tokenValidationServiceId));
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.NotFound, string.Format("ConfigurationError: Token Validation Service: {0} could not be found.", tokenValidationServiceId));
                return;
            }

            // Both assignments must happen before the action runs, since the claims filter needs
            // the token service to validate the token.
            var tokenValidationService = tokenValidationMgr.TokenValidationServices[tokenValidationServiceId];
            mvcConsumer.TokenValidationService = tokenValidationService;
            authConsumer.TokenService = tokenValidationService.VerifyingTokenService;
            tracer.WriteInformation(string.Format("[TokenValidationServiceAttribute]: Token Validation Service: {0} and Verifying Token Service: {1} have been set.", mvcConsumer.TokenValidationService, authConsumer.TokenService.Id));
        }

        /// <summary>
        /// Tries to cast the filter context controller into a IObneZoConsumer.
        /// </summary>
        /// <param name="filterContext">The action executing context</param>
        /// <returns>if the controller implements IObneZoConsumer, a IObneZoConsumer. Otherwise, returns null.</returns>
        private static IObneZoConsumer GetAuthConsumer(ControllerContext filterContext)
        {
            // Returns null instead of throwing so the caller can answer with a status code.
            var tracer = AuthTracer.Tracer;
            if (filterContext.Controller == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] Controller was <null>");
                return null;
            }

            if (!(filterContext.Controller is IObneZoConsumer))
            {
                tracer.WriteError("[TokenValidationServiceAttribute] The specified Controller: {0} does not implement IObneZoConsumer", filterContext.Controller.GetType().FullName);
                return null;
            }

            return (IObneZoConsumer)filterContext.Controller;
        }

        /// <summary>
        /// Tries to cast the filter context controller into an ITokenValidationServiceConsumer.
        /// </summary>
        /// <param name="filterContext">The filter context.</param>
        /// <returns>If the controller implements ITokenValidationServiceconsumer, will return the consumer. Otherwise returns null.</returns>
        private static ITokenValidationServiceConsumer GetTokenValidationServiceConsumer(ControllerContext filterContext)
        {
            var tracer = AuthTracer.Tracer;
            if (filterContext.Controller == null)
            {
                tracer.WriteError("[TokenValidationServiceAttribute] Controller was <null>");
                return null;
            }

            if (!(filterContext.Controller is ITokenValidationServiceConsumer))
            {
                tracer.WriteError("[TokenValidationServiceAttribute] The specified Controller: {0} does not implement ITokenValidationServiceConsumer", filterContext.Controller.GetType().FullName);
                return null;
            }

            return (ITokenValidationServiceConsumer)filterContext.Controller;
        }
    }
}
