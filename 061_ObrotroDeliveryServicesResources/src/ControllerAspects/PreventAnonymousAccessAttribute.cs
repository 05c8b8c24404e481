using Obrotro.DeliveryServices.ResourcesCommon.Web.Utilities;
using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// Whilst Anonnymous users should never be able to get to an action that is annotated with this attribute, it ensures a 404 is returned.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class PreventAnonymousAccessAttribute : ActionFilterAttribute
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Only sets a result when the store is anonymous, which stops the action and replies 404;
        /// otherwise the action runs normally.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (StoreAnonymousUtilities.IsAnonymous())
            {
                tracer.WriteVerbose("Attempt to access protected method anonymously, return 404 NotFound");
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.NotFound);
            }
        }
    }
}
