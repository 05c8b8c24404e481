using System;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  /// <summary>
  /// Thrown from an action, binder or filter to end the request with the given result;
  /// ControllerExceptionHandlerAttribute returns that result.
  /// </summary>
  public class ControllerActionException : Exception {
    public ControllerActionException(ActionResult result) {
      this.Result = result;
    }

    public ActionResult Result { get; private set; }
  }
}
