/*
 * When an MVC action throws, the exception is logged at information level and the action's result
 * is replaced with a RadeErrorResult.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.ActionResults;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;

    public class RadeErrorHandlerAttribute : ActionFilterAttribute
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // Exception is null when the action completes normally, so successful results pass
            // through unchanged.
            if (filterContext.Exception != null)
            {
                Tracer.WriteInformation("Rade Action threw exception: {0}", filterContext.Exception);

                filterContext.Result = new RadeErrorResult();
            }
        }
    }
}
