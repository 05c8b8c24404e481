using System;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
  /// <summary>
  /// Checks the request's Accept header against the content types the action returns: the first
  /// one accepted goes to an IContentTypeHolder controller, none (or, with ClientMustAcceptAllTypes,
  /// not all) gives 406.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
  public class AcceptResponseContentTypesAttribute : ActionFilterAttribute {
    private static readonly Tracer tracer = TraceHelper.Tracer;

    public AcceptResponseContentTypesAttribute(params string[] contentTypes) {
      this.ContentTypes = contentTypes ?? new string[0];
    }

    public string[] ContentTypes { get; private set; }

    public bool ClientMustAcceptAllTypes { get; set; }

    public override void OnActionExecuting(ActionExecutingContext filterContext) {
      string[] acceptTypes = (filterContext.HttpContext.Request.AcceptTypes ?? new string[0])
        .Select(type => type.Split(';')[0].Trim())
        .ToArray();
      string[] accepted = this.ContentTypes.Where(type => IsAccepted(type, acceptTypes)).ToArray();

      if (accepted.Length == 0 || (this.ClientMustAcceptAllTypes && accepted.Length != this.ContentTypes.Length)) {
        tracer.WriteWarning("Client does not accept the response content types [{0}], accepts [{1}]",
          string.Join(", ", this.ContentTypes), string.Join(", ", acceptTypes));
        filterContext.Result = new HttpStatusActionResult(HttpStatusCode.NotAcceptable);
        return;
      }

      var holder = filterContext.Controller as IContentTypeHolder;
      if (holder != null) {
        holder.AcceptedContentType = accepted[0];
      }
      base.OnActionExecuting(filterContext);
    }

    private static bool IsAccepted(string contentType, string[] acceptTypes) {
      string mediaRange = contentType.Split('/')[0] + "/*";
      return acceptTypes.Any(accept =>
        accept == "*/*" ||
        accept.Equals(contentType, StringComparison.OrdinalIgnoreCase) ||
        accept.Equals(mediaRange, StringComparison.OrdinalIgnoreCase));
    }
  }
}
