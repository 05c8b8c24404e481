using Obrotro.DeliveryServices.Diagnostics;
using System;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  /// <summary>
  /// Base of the action filters that hand a controller what it consumes: it traces with the
  /// filter's own tracer and finds the interface the controller must implement.
  /// </summary>
  public abstract class BaseControllerFilterAttribute : ActionFilterAttribute {
    protected BaseControllerFilterAttribute(Tracer tracer) {
      Tracer = tracer;
    }

    protected Tracer Tracer { get; private set; }

    /// <summary>
    /// The controller as T; a controller that does not implement T fails the request.
    /// </summary>
    protected T GetControllerRequiredAs<T>(ControllerContext filterContext) where T : class {
      T controller = filterContext.Controller as T;
      if (controller == null) {
        Tracer.WriteError("Controller {0} does not implement {1}", filterContext.Controller, typeof(T).Name);
        throw new InvalidOperationException("Controller does not implement required interface " + typeof(T).Name);
      }
      return controller;
    }
  }
}
