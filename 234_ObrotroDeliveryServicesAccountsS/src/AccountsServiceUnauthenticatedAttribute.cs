namespace Obrotro.DeliveryServices.AccountsService
{
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.Security.ObneZo.Anonymous;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.ObneZo.Helpers;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Web.Route.Configuration;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using System;
    using System.Configuration;
    using System.Web.Mvc;
    using System.Web.Routing;

    /// <summary>
    /// Manages unauthenticated workflows for the Accounts Service
    /// </summary>
    /// <remarks>
    /// All actions within AccountService should be decorated with this attribute
    /// </remarks>
    public class AccountsServiceUnauthenticatedAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Overrides <see cref="ActionFilterAttribute.OnActionExecuting" /> to manage unauthenticated workflows.
        /// </summary>
        /// <param name="filterContext">ActionExecutingContext.</param>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Without a token manager or its services, the request ends with a
            // not-possible-to-authenticate result and no anonymous identity is set.
            var tokenManager = ServiceLocation.GetInstanceOrDefault<ITokenManager>();
            if (tokenManager == null || tokenManager.Services == null)
            {
                Tracer.WriteWarning("Missing or empty token manager in roaming configuration.");
                filterContext.Result = new NotPossibleToAuthenticateActionResult();
                return;
            }

            // Uses the token manager from the controller's auth consumer, not the located one. If
            // the controller is null or not a consumer, GetAuthConsumer returns null or throws,
            // and this line fails.
            var tokenService = GetTokenService(GetAuthConsumer(filterContext).TokenManager, filterContext.RouteData.DataTokens);

            // if this is a cloud site, remove all trusted issuers before checking to see if we should return the anonymous user
            if (ServiceLocation.GetInstanceOrDefault<ICloudCustomer>() != null)
            {
                // This clears the shared token service's issuers, not a copy, so it affects every
                // later request and forces anonymous access on cloud sites.
                tokenService.TrustedIssuers.Clear();
            }

            // If the token service has any Trusted Issuers then it will authenticate, otherwise we treat as anonymous
            var anonymousAccess = tokenService.TrustedIssuers.Count == 0;

            // When trusted issuers exist, nothing is set here and the later claims check handles
            // authentication.
            if (anonymousAccess)
            {
                var authConsumer = filterContext.Controller as IObneZoConsumer;
                if (authConsumer != null)
                {
                    // One anonymous principal instance is shared across all requests.
                    Tracer.WriteVerbose("Set anonymous identity: {0}", anonymousClaimsPrincipal);
                    authConsumer.ClaimsPrincipal = anonymousClaimsPrincipal;
                }
            }
        }

        /// <summary>
        /// Obtains the Authentication Consumer
        /// </summary>
        /// <param name="filterContext">
        /// The Action Executing Context
        /// </param>
        /// <returns>
        /// The <see cref="IObneZoConsumer"/>.
        /// </returns>
        private static IObneZoConsumer GetAuthConsumer(ControllerContext filterContext)
        {
            // These branches only log. The cast below still returns null for a null controller and
            // throws InvalidCastException for a non-consumer.
            if (filterContext.Controller == null)
            {
                Tracer.WriteError("[AccountsServiceUnauthenticatedAttribute] Controller was <null>");
            } 
            else if (!(filterContext.Controller is IObneZoConsumer))
            {
                Tracer.WriteError("[AccountsServiceUnauthenticatedAttribute] The specified Controller: {0} does not implement IObneZoConsumer", filterContext.Controller.GetType().FullName);
            }
            return (IObneZoConsumer)filterContext.Controller;
        }

        /// <summary>
        /// Obtains the token service named in the route data.
        /// </summary>
        private ITokenService GetTokenService(ITokenManager tokenManager, RouteValueDictionary dataTokens)
        {
            // A missing route data or token manager, or an unknown service id, is a configuration
            // error and throws instead of falling back to anonymous.
            if (dataTokens == null)
            {
                throw new ArgumentNullException("dataTokens");
            }

            if (tokenManager == null)
            {
                Tracer.WriteError("[AccountsServiceUnauthenticatedAttribute.GetTokenService] Unable to find Token manager in Route data. Token Manager key was: {0}", TokenManagerKey);
                throw new ConfigurationErrorsException(ObneZoLocaliser.RouteDataTokenManagerKeyNotFound(TokenManagerKey));
            }

            // The service id comes from the route's data tokens under TokenServiceIdKey. Null and
            // empty ids are both rejected.
            string tokenServiceId = RouteDataUtils.GetRouteDataObject<string>(dataTokens, TokenServiceIdKey);
            if (string.IsNullOrEmpty(tokenServiceId))
            {
                Tracer.WriteError("[AccountsServiceUnauthenticatedAttribute.GetTokenService] Unable to find the Token Service Id in Route data. Token Service Id key was: {0}", TokenServiceIdKey);
                throw new ConfigurationErrorsException(ObneZoLocaliser.RouteDataTokenServiceIdKeyNotFound(TokenServiceIdKey));
            }

            if (!tokenManager.Services.ContainsKey(tokenServiceId))
            {
                Tracer.WriteError("[AccountsServiceUnauthenticatedAttribute.GetTokenService] The Token manager does not contain the service: {0}", tokenServiceId);
                throw new ConfigurationErrorsException(ObneZoLocaliser.NoTokenServiceFound(tokenServiceId));
            }

            var tokenService = tokenManager.Services[tokenServiceId];
            return tokenService;
        }

        /// <summary>
        /// Holds the <see cref="Tracer"/> to use for tracing
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Anonymous <see cref="IClaimsPrincipal"/>.
        /// </summary>
        private static readonly IClaimsPrincipal anonymousClaimsPrincipal = AnonymousClaimsPrincipalUtilities.CreateAnonymousClaimsPrincipal();

        /// <summary>
        /// Route data key for the TokenManager
        /// </summary>
        private static readonly string TokenManagerKey = "TokenManager";

        /// <summary>
        /// Route data key for the TokenServiceId
        /// </summary>
        private static readonly string TokenServiceIdKey = "TokenServiceId";
    }
}
