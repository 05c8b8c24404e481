using System.Web.Routing;

namespace Obrotro.DeliveryServices.Mvc.Route {

  /// <summary>
  /// Turns route values and a hint into a full route; a null return means no route matched, and
  /// callers must check for it.
  /// </summary>
  public interface IRouteResolver {

    /// <summary>
    /// Resovle a route from a given set of route values and a route hint:
    /// </summary>
    /// <param name="routeValues">The route values to be used with the route resolution</param>
    /// <param name="routeHint">An identifier to inform the route resolver about the exepcted route - eg: resources or aggregation</param>
    /// <returns>A fully-qualified route constructed from the RouteValues, or null if there exists no route that matches the route values</returns>
    string ResolveRoute(RouteValueDictionary routeValues, string routeHint);
  }
}
