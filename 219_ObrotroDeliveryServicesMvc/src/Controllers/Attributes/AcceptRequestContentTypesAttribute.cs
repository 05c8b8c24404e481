using System;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  /// <summary>
  /// Checks the request's Content-Type (its media type, without parameters) against the types the
  /// action reads: a listed one goes to an IRequestContentTypeHolder controller, any other gives
  /// 415; a missing one passes only with AllowMissingContentType.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
  public class AcceptRequestContentTypesAttribute : ActionFilterAttribute {
    public AcceptRequestContentTypesAttribute(params string[] contentTypes) {
      this.ContentTypes = contentTypes ?? new string[0];
    }

    public string[] ContentTypes { get; private set; }

    public bool AllowMissingContentType { get; set; }

    public override void OnActionExecuting(ActionExecutingContext filterContext) {
      string contentType = (filterContext.HttpContext.Request.ContentType ?? string.Empty).Split(';')[0].Trim();
      string accepted = this.ContentTypes.FirstOrDefault(type => type.Equals(contentType, StringComparison.OrdinalIgnoreCase));

      if (accepted == null && !(contentType.Length == 0 && this.AllowMissingContentType)) {
        TraceHelper.Tracer.WriteWarning("Request content type '{0}' is not one of [{1}]", contentType, string.Join(", ", this.ContentTypes));
        filterContext.Result = new HttpStatusActionResult(HttpStatusCode.UnsupportedMediaType);
        return;
      }

      var holder = filterContext.Controller as IRequestContentTypeHolder;
      if (holder != null) {
        holder.RequestContentType = accepted;
      }
      base.OnActionExecuting(filterContext);
    }
  }
}
