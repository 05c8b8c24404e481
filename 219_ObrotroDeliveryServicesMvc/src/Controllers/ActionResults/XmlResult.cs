/*
 * Serializes Data through XmlFormatterUtilities.Format and writes the text as a text/xml body in
 * UTF-8 without a byte order mark, with a settable status code. It follows the same steps as
 * JsonResult: set the headers, serialize, apply the optional ResultModifier, write, then trace the
 * written text.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Mvc;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc.Controllers.ActionResults {
  public class XmlResult : ActionResult {
    protected static readonly Tracer tracer = TraceHelper.Tracer;
    protected static readonly Encoding Encoding = new UTF8Encoding(false);

    public delegate string ModifierDelegate(string input);

    public ModifierDelegate ResultModifier { get; set; }

    public XmlResult() {
      ContentType = "text/xml";
      StatusCode = HttpStatusCode.OK;
    }

    public object Data { get; set; }

    public string ContentType { get; set; }

    public HttpStatusCode StatusCode { get; set; }

    public override void ExecuteResult(ControllerContext context) {
      if (context == null) {
        throw new ArgumentNullException("context");
      }

      var response = context.HttpContext.Response;
      response.ContentType = ContentType;
      response.ContentEncoding = Encoding;
      response.StatusCode = (int) StatusCode;

      tracer.WriteVerbose(
        "Returning XML response Status:{0} ContentType:'{1}' Encoding:{2}", 
        StatusCode, ContentType, Encoding);

      // Null Data leaves the body empty, and ResultModifier is not called in that case.
      if (Data != null) {
        string query = XmlFormatterUtilities.Format(Data);
        if (ResultModifier != null)
        {
          query = ResultModifier(query);
        }

        // Disposing the writer closes the response stream, which ends the body.
        using (StreamWriter writer = new StreamWriter(response.OutputStream)) {
          writer.Write(query);
        }

        tracer.WriteVerbose("Response XML content:\r\n{0}", query);
      }
    }
  }
}
