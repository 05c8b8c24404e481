/*
 * Synchronous counterpart of the async timing invoker. It times the whole wrapped InvokeAction
 * call and reports the elapsed time to the controller if that controller implements
 * ITimedActionConsumer.
 */
using System.Diagnostics;
using System.Web.Mvc;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Timing
{
    public class TimedControllerActionInvoker : IActionInvoker
    {
        private readonly IActionInvoker wrappedInvoker;

        public TimedControllerActionInvoker(IActionInvoker invoker)
        {
            this.wrappedInvoker = invoker;
        }

        public bool InvokeAction(ControllerContext controllerContext, string actionName)
        {
            var watch = new Stopwatch();
            watch.Start();
            try
            {
                return this.wrappedInvoker.InvokeAction(controllerContext, actionName);
            }
            finally
            {
                // Runs in finally, so a failing action is still timed and reported.
                watch.Stop();
                if (controllerContext.Controller is ITimedActionConsumer metrics)
                {
                    metrics.TimedActionOccurred(watch.Elapsed, controllerContext, actionName);
                }
            }
        }
    }
}
