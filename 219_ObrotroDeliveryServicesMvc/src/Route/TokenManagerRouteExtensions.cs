using System.Web.Routing;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Mvc.Route {
  /// <summary>
  /// Finds the token service a route names in its data tokens.
  /// </summary>
  public static class TokenManagerRouteExtensions {
    /// <summary>
    /// The service under the route's "TokenServiceId" data token; null when the route names none
    /// or the manager holds no such service.
    /// </summary>
    public static ITokenService GetTokenManagerService(this ITokenManager tokenManager, RouteData routeData) {
      string id = routeData?.DataTokens.GetRouteDataObject<string>(ClaimsAuthRequiredAttribute.DefaultTokenServiceIdKey);
      ITokenService service;
      return id != null && tokenManager.Services.TryGetValue(id, out service) ? service : null;
    }
  }
}
