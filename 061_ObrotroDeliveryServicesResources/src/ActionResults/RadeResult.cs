/*
 * Writes Message as the raw response body, using the given Encoding or UTF-8 when none is set. A
 * null Message leaves the body empty, though the encoding is still applied.
 */
using System.Text;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ActionResults
{
    public class RadeResult : ActionResult
    {
        public string Message { get; set; }

        public Encoding Encoding { get; set; }

        public override void ExecuteResult(ControllerContext context)
        {
            var response = context.HttpContext.Response;
            response.ContentEncoding = Encoding ?? Encoding.UTF8;
            if (Message != null)
            {
                response.Output.Write(Message);
                response.Output.Flush();
            }
        }
    }
}
