/*
 * Clears anything already buffered, answers with status 500 and two error headers, then ends the
 * response so nothing further is written.
 */
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ActionResults
{
    public class RadeErrorResult : ActionResult
    {
        public override void ExecuteResult(ControllerContext context)
        {
            var response = context.HttpContext.Response;
            response.Clear();
            response.StatusCode = 500;
            response.AddHeader("DPErrorId", "CharlotteErrorOther");
            response.AddHeader("DPError", "");
            response.End();
        }

    }
}
