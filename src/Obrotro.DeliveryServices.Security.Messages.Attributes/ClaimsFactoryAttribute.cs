// The suite's filter that hands the controller (IClaimsFactoryHolder) the claims factory that its
// route names (default "claimsFactoryName"), or the default one when the route names none.
using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Security.Messages.Attributes
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class ClaimsFactoryAttribute : ActionFilterAttribute
    {
        public const string ClaimsFactoryNameRouteDataItemName = "claimsFactoryName";

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var holder = filterContext.Controller as IClaimsFactoryHolder;
            if (holder == null)
            {
                throw new InvalidOperationException("The controller does not implement IClaimsFactoryHolder.");
            }

            var name = filterContext.RouteData.Values[ClaimsFactoryNameRouteDataItemName] as string;
            holder.ClaimsFactory = string.IsNullOrEmpty(name)
                ? ServiceLocation.GetInstanceOrDefault<IClaimsFactory>()
                : ServiceLocation.GetInstanceOrDefault<IClaimsFactory>(name);

            if (holder.ClaimsFactory == null)
            {
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }
    }
}
