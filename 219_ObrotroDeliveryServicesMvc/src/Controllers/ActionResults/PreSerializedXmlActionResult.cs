/*
 * Returns an XML string that is already serialized, reusing ContentResult to write it. The content
 * type defaults to text/xml and the encoding to UTF-8 without a byte order mark. ExecuteResult
 * only traces the type, encoding and full content before the base class writes the body.
 */
using Obrotro.DeliveryServices.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Mvc.Controllers.ActionResults {
  public class PreSerializedXmlActionResult : ContentResult {
    private static readonly Tracer tracer = TraceHelper.Tracer;
    protected static readonly Encoding defaultEncoding = new UTF8Encoding(false);

    public PreSerializedXmlActionResult() {
      this.ContentType = "text/xml";
      this.ContentEncoding = defaultEncoding;
    }

    public PreSerializedXmlActionResult(string content) : this() {
      this.Content = content;
    }

    [ExcludeFromCodeCoverage]
    public override void ExecuteResult(ControllerContext context) {
      tracer.WriteVerbose("Returning XML response ContentType:'{0}' Encoding:'{1}'\r\n{2}", this.ContentType, this.ContentEncoding, this.Content);
      base.ExecuteResult(context);
    }
  }
}
