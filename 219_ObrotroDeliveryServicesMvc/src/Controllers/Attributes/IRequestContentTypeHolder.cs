/*
 * Exposes a settable content type string describing the incoming request.
 */
namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  public interface IRequestContentTypeHolder {
    string RequestContentType { get; set; }
  }
}
