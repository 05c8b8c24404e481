namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  /// <summary>
  /// Filter orders for the framework's own filters: request decoding and parameter sanitising run
  /// first, the content type checks next, the exception handler last.
  /// </summary>
  public enum ActionFilterLocation {
    MvcDefaultParamSanitization = 1,
    InputContentType = 2,
    OutputContentType = 3
  }
}
