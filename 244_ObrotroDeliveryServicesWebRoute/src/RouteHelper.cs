using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using RouteCollection = System.Web.Routing.RouteCollection;

namespace Obrotro.DeliveryServices.Web.Route
{
    /// <summary>
    /// Helper class for route
    /// </summary>
    public class RouteHelper
    {
        /// <summary>
        /// Map all route in the configuration defined in web.config or a remote config file using default RouteTable.Routes RouteCollection.
        /// </summary>
        public static void MapAllRoutes()
        {
            MapAllRoutes(RouteTableHelper.GetAllRouteTableElements(inherit: false), RouteTable.Routes);
        }

        /// <summary>
        /// Map all route in the configuration passed in using default RouteTable.Routes RouteCollection.
        /// </summary>
        /// <param name="configuration">The configuration to read the routes from</param>
        public static void MapAllRoutes(System.Configuration.Configuration configuration)
        {
            MapAllRoutes(GetAllRouteTableElements(configuration), RouteTable.Routes);
        }


        /// <summary>
        /// Map all route in the configuration passed in into the targetRouteCollection..
        /// </summary>
        /// <param name="configuration">The configuration to read the routes from</param>
        /// <param name="targetRouteCollection">The route collection to fill</param>
        public static void MapAllRoutes(System.Configuration.Configuration configuration, RouteCollection targetRouteCollection)
        {
            MapAllRoutes(GetAllRouteTableElements(configuration), targetRouteCollection);
        }

        private static List<RouteTableElement> GetAllRouteTableElements(System.Configuration.Configuration configuration)
        {
            // The override is scoped to the read so RouteTableHelper sees the supplied
            // configuration; the list is built before disposal restores the previous source.
            using (new ConfigurationOverride(configuration))
            {
                return RouteTableHelper.GetAllRouteTableElements(inherit: false);
            }
        }


        private static void MapAllRoutes(List<RouteTableElement> routeTableElements, RouteCollection targetRouteCollection)
        {
            Trace.WriteLine("MapAllRoutes starts");
            // The target collection is cleared first, so each call replaces every earlier route,
            // including routes not added from configuration.
            targetRouteCollection.Clear();
            // Tables are mapped in list order, and each table adds its ignore routes before its
            // own routes, so ignores from a table match ahead of that table's routes but behind
            // routes of earlier tables.
            routeTableElements.ForEach(routeTableElement => MapRoutes(routeTableElement, targetRouteCollection));
            Trace.WriteLine("MapAllRoutes completed.");
        }

        /// <summary>
        /// Map routes in the configuration defined in web.config or a remote config file using default RouteTable.Routes RouteCollection.
        /// </summary>
        /// <param name="routeTable">The route table to map</param>
        public static void MapRoutes(RouteTableElement routeTable)
        {
            MapRoutes(routeTable, RouteTable.Routes);
        }

        /// <summary>
        /// Map routes in the configuration defined in web.config or a remote config file using default RouteTable.Routes RouteCollection.
        /// </summary>
        /// <param name="routeTable">The route table to map</param>
        /// <param name="targetRouteCollection">The route collection to fill</param>
        public static void MapRoutes(RouteTableElement routeTable, RouteCollection targetRouteCollection)
        {

            IgnoreCollection ignoreRoutes = routeTable.IgnoreRoutes;
            if (ignoreRoutes != null)
            {
                foreach (IgnoreElement ignoreRouteSetting in ignoreRoutes)
                {
                    // Entries with a null or empty URL are skipped rather than ignoring
                    // everything.
                    if (!string.IsNullOrEmpty(ignoreRouteSetting.Url))
                    {
                        Trace.WriteLine("Adding ignore route '" + ignoreRouteSetting.Url + "'");
                        targetRouteCollection.IgnoreRoute(ignoreRouteSetting.Url, new RouteValueDictionary());
                        Trace.WriteLine("Ignore route added");
                    }
                }
            }

            Configuration.RouteCollection routes = routeTable.Routes;
            if (routes != null)
            {
                // Entries without a URL are skipped, and the rest are added in ascending Order
                // because routing matches the first route that fits; equal Order values keep their
                // configured sequence since orderby is a stable sort.
                IEnumerable<RouteElement> sortedRoutes = from r in routes.Entries() where r != null && r.Url != null orderby r.Order select r;
                foreach (RouteElement routeSetting in sortedRoutes)
                {
                    Trace.WriteLine(string.Format("Adding route name='{0}' order={1}, url='{2}'", routeSetting.Name, routeSetting.Order, routeSetting.Url));
                    System.Web.Routing.Route route = CreateRoute(routeSetting);
                    // A route whose handler cannot be resolved is skipped silently apart from the
                    // trace, and mapping continues with the next entry.
                    if (route != null)
                    {
                        // The URL is used as the route name, so two entries with the same URL make
                        // Add throw for a duplicate name.
                        targetRouteCollection.Add(routeSetting.Url, (RouteBase)route);
                        Trace.WriteLine("Route added");
                    }
                }
            }
        }

        private static System.Web.Routing.Route CreateRoute(RouteElement routeDef)
        {
            IRouteHandler handler = GetRouteHandler(routeDef);
            if (handler == null)
            {
                Trace.WriteLine("No route handler found");
                return null;
            }
            Trace.WriteLine("Route handler type is " + handler.GetType().FullName);
            Trace.TraceInformation("Data:{0}", ElementTraceUtil.ElementDescription(routeDef.Data));
            // Missing Defaults, Constraints or Data sections become empty dictionaries so the
            // route never holds a null dictionary.
            System.Web.Routing.Route route = new System.Web.Routing.Route(routeDef.Url, handler)
            {
                Defaults = routeDef.Defaults != null ? routeDef.Defaults.GetValues() : new RouteValueDictionary(),
                Constraints = routeDef.Constraints != null ? routeDef.Constraints.GetValues() : new RouteValueDictionary(),
                DataTokens = routeDef.Data != null ? new RouteValueDictionary(routeDef.Data.GetValues()) : new RouteValueDictionary()
            };
            return route;
        }

        private static IRouteHandler GetRouteHandler(RouteElement routeDef)
        {
            string handlerName = routeDef.Handler;
            if (string.IsNullOrEmpty(handlerName))
            {
                // With no handler named, the route defaults to the MVC pipeline.
                return new MvcRouteHandler();
            }

            // Type.GetType needs an assembly-qualified name unless the type is in mscorlib or the
            // calling assembly; otherwise it returns null and the route is dropped.
            Type handlerType = Type.GetType(handlerName);
            if (handlerType == null)
            {
                Trace.WriteLine("Failed to find type for handler: " + handlerName);
                return null;
            }
            // Requires a public parameterless constructor, or CreateInstance throws; a type that
            // is not an IRouteHandler gives null and the route is dropped.
            IRouteHandler routeHandler = Activator.CreateInstance(handlerType) as IRouteHandler;
            Trace.WriteLineIf(routeHandler == null, "Specified handler type does not implement IRouteHandler: " + handlerName);
            return routeHandler;
        }
    }
}
