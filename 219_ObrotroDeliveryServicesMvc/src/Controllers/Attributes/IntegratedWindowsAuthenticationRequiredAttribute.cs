using System;
using System.Net;
using System.Security.Principal;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  /// <summary>
  /// Lets the action run only for a request that IIS authenticated as a real, non-guest Windows
  /// user with a SID, and hands that identity to the IIntegratedWindowsAuthenticationConsumer
  /// controller; otherwise 403 (500 for a controller that can't take the identity).
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
  public class IntegratedWindowsAuthenticationRequiredAttribute : ActionFilterAttribute {
    private readonly Tracer tracer;

    public IntegratedWindowsAuthenticationRequiredAttribute(Tracer tracer) {
      this.tracer = tracer;
    }

    public override void OnActionExecuting(ActionExecutingContext filterContext) {
      if (filterContext == null) {
        throw new ArgumentNullException("filterContext");
      }

      var consumer = filterContext.Controller as IIntegratedWindowsAuthenticationConsumer;
      if (consumer == null || filterContext.HttpContext == null) {
        this.tracer.WriteError("Invalid filter context");
        filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
        return;
      }

      var identity = filterContext.HttpContext.User == null ? null : filterContext.HttpContext.User.Identity as WindowsIdentity;
      if (identity == null || !identity.IsAuthenticated || identity.IsGuest || identity.IsAnonymous || identity.User == null) {
        this.tracer.WriteError("Request not authenticated as a Windows user");
        filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
        return;
      }

      consumer.RequestUserIdentity = identity;
      base.OnActionExecuting(filterContext);
    }
  }
}
