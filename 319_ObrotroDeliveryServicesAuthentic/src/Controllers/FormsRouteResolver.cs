using System;
using System.Collections.Concurrent;
using System.Web;
using System.Web.Routing;
using Obrotro.DeliveryServices.Web.Route;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers
{
    /// <summary>
    /// Generic class for Resolving routes associated with the AuthenticationController routes.
    /// </summary>
    public static class FormsRouteResolver
    {
        /// <summary>
        /// The controller route data.
        /// </summary>
        public static readonly string ControllerRouteDataItemName = "controller";

        /// <summary>
        /// The action route data.
        /// </summary>
        public static readonly string ActionRouteDataItemName = "action";

        /// <summary>
        /// Gets the ProtocolRouteData item name
        /// </summary>
        public static readonly string ProtocolRouteDataItemName = "protocol";

        /// <summary>
        /// A cache of the resolved routes.
        /// </summary>
        private static readonly ConcurrentDictionary<string, RouteBase> FormRouteCache = new ConcurrentDictionary<string, RouteBase>();

        /// <summary>
        /// Resolve route method.
        /// </summary>
        /// <param name="controllerName">The controller name.</param>
        /// <param name="actionName">The action name.</param>
        /// <param name="protocolChoice">Optional protocol choice.</param>
        /// <param name="requestContext">The request context.</param>
        /// <returns>The route or null if this provider cannot resolve the route.</returns>
        public static string ResolveRoute(string controllerName, string actionName, string protocolChoice, RequestContext requestContext)
        {
            string relativePath = GetRelativePath(controllerName, actionName, protocolChoice, requestContext);

            // Only escape this URI String if it isn't relative, otherwise folks who pass in a hostname get the : and //
            // escaped which when the client downloads it the UriKind won't be Relative, causing an exception to be thrown
            // This check will only occur once
            if (!string.IsNullOrEmpty(relativePath) && !System.Uri.IsWellFormedUriString(relativePath, UriKind.Relative))
            {
                relativePath = System.Uri.EscapeUriString(relativePath);
            }

            return relativePath;
        }

        /// <summary>
        /// Resolve the current relative path of the request.
        /// </summary>
        /// <param name="controllerName">The name of the action controller.</param>
        /// <param name="actionName">The name of the action method on the controller.</param>
        /// <param name="protocolChoice">Optional protocol choice.</param>
        /// <param name="requestContext">The current request context.</param>
        /// <returns>The path to the authentication method without dependencies on the original request.</returns>
        private static string GetRelativePath(string controllerName, string actionName, string protocolChoice, RequestContext requestContext)
        {
            // Any number of these arguments could be null, you can't have a route without any of this being populated.
            if (string.IsNullOrEmpty(controllerName) || string.IsNullOrEmpty(actionName))
            {
                return null;
            }

            string formKey = Index(controllerName, actionName, protocolChoice);
            RouteBase route1;

            // Was with with a cache hit:
            if (FormRouteCache.TryGetValue(formKey, out route1))
            {
                VirtualPathData virtualPath1 = route1.GetVirtualPath(requestContext, RouteValues(controllerName, actionName, protocolChoice));

                if (virtualPath1 == null || string.IsNullOrEmpty(virtualPath1.VirtualPath))
                {
                    return null;
                }

                return RoutingHelper.ToRelativePath(virtualPath1.VirtualPath, requestContext.HttpContext);
            }

            // Otherwise find the route in the Route Table:
            VirtualPathData route = GetVirtualPathFromRouteTable(controllerName, actionName, protocolChoice, requestContext);

            if (route == null)
            {
                return null;
            }

            FormRouteCache.TryAdd(formKey, route.Route);

            return route.VirtualPath;
        }
        
        /// <summary>
        /// The Index with which a specific form is partitioned.
        /// </summary>
        /// <param name="controllerName">The controller name.</param>
        /// <param name="actionName">The action name.</param>
        /// <param name="protocolChoice">Optional protocol choice.</param>
        /// <returns>The index to look up cached routes with.</returns>
        private static string Index(string controllerName, string actionName, string protocolChoice)
        {
            return string.Format("{0}.{1}.{2}", controllerName, actionName, protocolChoice);
        }

        /// <summary>
        /// For a given controller, action and environment - generate the appropriate route values.
        /// </summary>
        /// <param name="controllerName">The name of the controller.</param>
        /// <param name="actionName">The action on that controller.</param>
        /// <param name="protocolChoice">Optional param for specifying protocol a particular protocol.</param>
        /// <returns>A generic route values dictionary based on controller name, action name and protocol choice, to be used in method GetVirtualPath.</returns>
        private static RouteValueDictionary RouteValues(string controllerName, string actionName, string protocolChoice)
        {
            var route = new RouteValueDictionary()
             {
                    { ControllerRouteDataItemName, controllerName }, 
                    { ActionRouteDataItemName, actionName }
             };

            if (!string.IsNullOrEmpty(protocolChoice))
            {
                route.Add(ProtocolRouteDataItemName, protocolChoice);
            }
            return route;
        }

        /// <summary>
        /// Given the controller name, action name, protocold choice, and the current request context - find the appropriate virtual route.
        /// </summary>
        /// <param name="controllerName">The name of the controller.</param>
        /// <param name="actionName">The action name to use.</param>
        /// <param name="protocolChoice">Optional protocol choice.</param>
        /// <param name="requestContext">The current request.</param>
        /// <returns>The virtual path data for the route which was computed.</returns>
        private static VirtualPathData GetVirtualPathFromRouteTable(string controllerName, string actionName, string protocolChoice, RequestContext requestContext)
        {
            var route = RouteTable.Routes.GetVirtualPath(requestContext, RouteValues(controllerName, actionName, protocolChoice));
            return route;
        }
    }
}
