/*
 * Wraps another async action invoker and reports how long each BeginInvokeAction call took to a
 * controller that implements ITimedActionConsumer.
 */
using System;
using System.Diagnostics;
using System.Web.Mvc;
using System.Web.Mvc.Async;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Timing
{
    public class TimedAsyncControllerActionInvoker : IAsyncActionInvoker
    {
        private readonly IAsyncActionInvoker wrappedInvoker;

        public TimedAsyncControllerActionInvoker(IAsyncActionInvoker invoker)
        {
            this.wrappedInvoker = invoker;
        }

        /// <summary>
        /// Only the asynchronous path is supported. The synchronous entry point always throws.
        /// </summary>
        public bool InvokeAction(ControllerContext controllerContext, string actionName)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginInvokeAction(ControllerContext controllerContext, string actionName, AsyncCallback callback, object state)
        {
            // The span ends when BeginInvokeAction returns, so work that completes later, before
            // EndInvokeAction, is outside the measurement. The finally block reports the time even
            // when the call throws.
            var watch = new Stopwatch();
            watch.Start();
            try
            {
                return this.wrappedInvoker.BeginInvokeAction(controllerContext, actionName, callback, state);
            }
            finally
            {
                watch.Stop();
                var metrics = controllerContext.Controller as ITimedActionConsumer;
                if (metrics != null)
                {
                    metrics.TimedActionOccurred(watch.Elapsed, controllerContext, actionName);
                }
            }
        }

        public bool EndInvokeAction(IAsyncResult asyncResult)
        {
            return this.wrappedInvoker.EndInvokeAction(asyncResult);
        }
    }
}
