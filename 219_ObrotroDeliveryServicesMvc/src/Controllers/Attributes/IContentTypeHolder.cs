/*
 * Exposes a settable accepted content type string on the implementing object.
 */
namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  public interface IContentTypeHolder {
    string AcceptedContentType { get; set; }
  }
}
