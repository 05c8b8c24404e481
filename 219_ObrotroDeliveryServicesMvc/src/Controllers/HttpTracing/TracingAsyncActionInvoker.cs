using System;
using System.Web.Mvc;
using System.Web.Mvc.Async;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.Controllers.HttpTracing {
  /// <summary>
  /// The controllers' action invoker: MVC's asynchronous invoker that traces each request and the
  /// status it ends with, when verbose tracing is on.
  /// </summary>
  public class TracingAsyncActionInvoker : AsyncControllerActionInvoker {
    private static readonly Tracer tracer = TraceHelper.Tracer;

    public override IAsyncResult BeginInvokeAction(ControllerContext controllerContext, string actionName, AsyncCallback callback, object state) {
      if (tracer.TraceVerbose) {
        var request = controllerContext.HttpContext.Request;
        tracer.WriteVerbose("HTTP request {0} {1} [Controller: {2}] [Action: {3}] [Content-Type: {4}]",
          request.HttpMethod, request.RawUrl, controllerContext.Controller.GetType().Name, actionName, request.ContentType);
      }
      return base.BeginInvokeAction(controllerContext, actionName, callback, state);
    }

    public override bool EndInvokeAction(IAsyncResult asyncResult) {
      bool found = base.EndInvokeAction(asyncResult);
      tracer.WriteVerbose("HTTP request end [Action found: {0}]", found);
      return found;
    }
  }
}
