using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  /// <summary>
  /// Turns a ControllerActionException into its result; any other exception is logged and
  /// answered with 500.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
  public class ControllerExceptionHandlerAttribute : FilterAttribute, IExceptionFilter {
    private static readonly Tracer tracer = TraceHelper.Tracer;

    public void OnException(ExceptionContext filterContext) {
      if (filterContext.ExceptionHandled) {
        return;
      }

      var actionException = filterContext.Exception as ControllerActionException;
      if (actionException != null && actionException.Result != null) {
        filterContext.Result = actionException.Result;
      } else {
        tracer.WriteError("Unhandled exception in controller action: {0}", filterContext.Exception);
        filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
      }
      filterContext.ExceptionHandled = true;
    }
  }
}
