/*
 * Serializes an arbitrary object to JSON with JavaScriptSerializer and writes it as the response
 * body, with a configurable status, content type and extra headers. When ResultModifier is set, it
 * receives the serialized text and its return value is what gets written.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.Controllers.ActionResults {
  public class JsonResult : ActionResult {
    protected static readonly Tracer tracer = TraceHelper.Tracer;
    protected static readonly Encoding Encoding = new UTF8Encoding(false);

    public delegate string ModifierDelegate(string input);

    public ModifierDelegate ResultModifier { get; set; }

    public JsonResult() {
      ContentType = "application/json";
      StatusCode = HttpStatusCode.OK;
    }

    public object Data { get; set; }

    public string ContentType { get; set; }

    public HttpStatusCode StatusCode { get; set; }

    public WebHeaderCollection AdditionalHeaders { get; set; }

    public override void ExecuteResult(ControllerContext context) {
      if (context == null) {
        throw new ArgumentNullException("context");
      }

      var response = context.HttpContext.Response;
      response.ContentType = ContentType;
      response.ContentEncoding = Encoding;
      response.StatusCode = (int)StatusCode;

      if (AdditionalHeaders != null)
      {
        // A key's values are added as separate headers, so a key holding two values produces two
        // header lines.
        for (int i = 0; i < AdditionalHeaders.Count; i++)
        {
          string key = AdditionalHeaders.GetKey(i);

          foreach (string value in AdditionalHeaders.GetValues(i))
          {
              response.AddHeader(key, value);
          }
        }
      }

      tracer.WriteVerbose("[JsonResult::ExecuteResult] Returning JSON response Status:{0} ContentType:'{1}' Encoding:{2}", StatusCode, ContentType, Encoding);

      // With null Data only the status, content type and headers are sent, and the body stays
      // empty.
      if (Data != null) {
        string query = (new JavaScriptSerializer()).Serialize(Data);
        if (ResultModifier != null) {
          query = ResultModifier(query);
        }

        // Disposing the writer also disposes the response output stream, so nothing else can be
        // written to the body after this.
        using (StreamWriter writer = new StreamWriter(response.OutputStream)) {
          writer.Write(query);
        }

        tracer.WriteVerbose("[JsonResult::ExecuteResult] Response JSON content:\r\n{0}", query);
      }
    }
  }
}
