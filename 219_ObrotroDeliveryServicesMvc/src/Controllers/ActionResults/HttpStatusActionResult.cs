/*
 * Writes a status-only HTTP response: the status code, an optional plain-text message body, and
 * optional error-reason and Location headers. Callers set the public properties, either through
 * the constructors or the 301 factory. MVC then calls ExecuteResult, which clears any buffered
 * body before writing.
 */
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.Controllers.ActionResults {
  /// <summary>
  /// Allows a controller to set the HTTP status along with one or more headers
  /// </summary>
  public class HttpStatusActionResult : ActionResult {
    /// <summary>
    /// Custom response header that carries ErrorReason; it is only sent when ErrorReason is
    /// non-empty.
    /// </summary>
    private const string HeaderKeyObrotroErrorReason = "X-Obrotro-Error-Reason";
    private const string HeaderKeyRedirectLocation = "Location";

    private static readonly Tracer tracer = TraceHelper.Tracer;

    public HttpStatusCode StatusCode { get; set; }
    public string Message { get; set; }
    public string ErrorReason { get; set; }
    public string RedirectLocation { get; set; }

    public HttpStatusActionResult()
      : this(HttpStatusCode.OK) {
    }

    public HttpStatusActionResult(HttpStatusCode statusCode) {
      this.StatusCode = statusCode;
    }

    public HttpStatusActionResult(HttpStatusCode statusCode, string message)
      : this(statusCode) {
      this.Message = message;
    }

    /// <summary>
    /// Builds a 301 whose Location header comes from location; if location is null or empty, no
    /// Location header is written and a bare 301 goes out.
    /// </summary>
    public static HttpStatusActionResult CreateMovedPermanentlyResponse(string location) {
      return new HttpStatusActionResult() {
        StatusCode = HttpStatusCode.MovedPermanently,
        RedirectLocation = location
      };
    }

    public override void ExecuteResult(ControllerContext context) {
      var response = context.HttpContext.Response;

      if (tracer.TraceVerbose) {
        tracer.WriteVerbose(
          "HTTP Status response [Status Code: {0}] [Error Reason: {1}] [Redirect Location: {2}]",
          this.StatusCode, this.ErrorReason, this.RedirectLocation);
      }

      response.StatusCode = (int)this.StatusCode;
      // Discards body content buffered so far, so only Message follows; headers already set on the
      // response stay.
      response.ClearContent();

      if (this.Message != null) {
        // WriteLine appends a line break, so a message "Not found" is sent as "Not found" followed
        // by a newline.
        response.Output.WriteLine(this.Message);
      }

      if (!string.IsNullOrEmpty(this.ErrorReason)) {
        response.AppendHeader(HeaderKeyObrotroErrorReason, this.ErrorReason);
      }

      if (!string.IsNullOrEmpty(this.RedirectLocation)) {
        response.AppendHeader(HeaderKeyRedirectLocation, this.RedirectLocation);
      }
    }

    public override string ToString() {
      return string.Format(
        "HttpStatusActionResult([StatusCode: {0}], [Message: '{1}'] [ErrorReason: '{2}'] [Redirect Location: '{3}'])",
        this.StatusCode, this.Message, this.ErrorReason, this.RedirectLocation);
    }
  }
}
