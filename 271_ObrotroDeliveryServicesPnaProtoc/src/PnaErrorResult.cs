using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Net;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
   /// <summary>
   /// Returns an error result.
   /// </summary>
   public class PnaErrorResult : HttpStatusActionResult
   {
      private static readonly Tracer tracer = TraceHelper.Tracer;
      private const string DpErrorIdHeader = "DPErrorId";
      private const string DpErrorHeader = "DPError";

      /// <summary>
      /// Initializes a new instance of the <see cref="PnaErrorResult"/> class.
      /// </summary>
      public PnaErrorResult() : base(HttpStatusCode.InternalServerError)
      {
         // Starts empty so callers can add headers before the result executes.
         AdditionalHeaders = new Dictionary<string, string>();
      }

      /// <summary>
      /// PnaError Id.
      /// </summary>
      public string ErrorId { get; set; }

      /// <summary>
      /// Plugin Error text.
      /// </summary>
      public string ErrorText { get; set; }

      /// <summary>
      /// Allows additional headers to be included in the HTTP response
      /// when the client receives the error.
      /// </summary>
      public Dictionary<string, string> AdditionalHeaders { get; private set; }

      /// <summary>
      /// Generate an error response
      /// </summary>
      public override void ExecuteResult(ControllerContext context)
      {
         // A null ID or text is traced as empty.
         tracer.WriteVerbose("PNA Error Result ID:{0} Text:'{1}'", ErrorId ?? "", ErrorText ?? "");

         // Not a copy: executing the result leaves the DP headers in AdditionalHeaders.
         var responseHeaders = AdditionalHeaders;
         // The DP headers are sent only when ErrorId is set. ErrorText alone is never sent, and
         // these entries overwrite same-named AdditionalHeaders.
         if (!string.IsNullOrEmpty(ErrorId))
         {
            responseHeaders[DpErrorIdHeader] = ErrorId;
            responseHeaders[DpErrorHeader] = ErrorText ?? string.Empty;
         }

         if (responseHeaders != null && responseHeaders.Count > 0)
         {
            var response = context.HttpContext.Response;

            foreach (var header in responseHeaders)
            {
               tracer.WriteVerbose("PNA Error Result Header {0} = '{1}'", header.Key, header.Value);
               // Headers are added before the base result runs, so they must go in before the
               // response is flushed.
               response.AddHeader(header.Key, header.Value);
            }
         }

         base.ExecuteResult(context);
      }

      /// <summary>
      /// Display PNA Error class name and ID
      /// </summary>
      /// <returns></returns>
      public override string ToString()
      {
         return string.Format("PnaErrorResult({0}, '{1}')", this.ErrorId, this.ErrorText ?? string.Empty);
      }
   }
}
