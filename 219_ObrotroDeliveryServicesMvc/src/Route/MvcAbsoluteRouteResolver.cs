using System.Web.Routing;
using Obrotro.DeliveryServices.Web.Route;

namespace Obrotro.DeliveryServices.Mvc.Route {
  /// <summary>
  /// Resolves route values to an absolute URL through the application's route table: the route's
  /// path (which starts with the application path) on the configured host base URL, or on the
  /// request's own host when none is configured.
  /// </summary>
  public class MvcAbsoluteRouteResolver : IRouteResolver {
    private readonly RequestContext requestContext;

    public MvcAbsoluteRouteResolver(RequestContext requestContext) {
      this.requestContext = requestContext;
    }

    public string ResolveRoute(RouteValueDictionary routeValues, string routeHint) {
      VirtualPathData pathData = RouteTable.Routes.GetVirtualPath(requestContext, routeValues);
      if (pathData == null) {
        return null;
      }

      string hostBaseUrl = RoutingHelper.GetHostBaseUrl() ?? requestContext.HttpContext.Request.Url.GetLeftPart(System.UriPartial.Authority);
      return RoutingHelper.PathCombine(hostBaseUrl, pathData.VirtualPath);
    }
  }
}
