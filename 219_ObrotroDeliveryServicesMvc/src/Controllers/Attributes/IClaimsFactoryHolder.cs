/*
 * Lets an implementer be handed an IClaimsFactory through a settable property.
 */
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  public interface IClaimsFactoryHolder {
    IClaimsFactory ClaimsFactory { get; set; }
  }
}
