/*
 * Decides whether a given endpoint route passes, returning true or false.
 */
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;

namespace Obrotro.DeliveryServices.Mvc.Controllers {
  public interface IEndpointFilter {
    bool Passes(EndpointRoute endpoint);
  }
}
