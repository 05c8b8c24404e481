// The authentication service's filter that runs a protocol's action only while the protocol
// choices manager has that protocol enabled; a disabled protocol gets 403 Forbidden.
using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Policy
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class ProtocolEnabledAttribute : ActionFilterAttribute
    {
        /// <summary>The protocol's name in the protocol choices.</summary>
        public string ProtocolName { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var protocolManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            if (protocolManager == null)
            {
                AuthTracer.Tracer.WriteError("The Protocol manager was not found by the Service Locator.");
                filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.InternalServerError);
                return;
            }

            if (!protocolManager.IsProtocolEnabled(ProtocolName))
            {
                AuthTracer.Tracer.WriteInformation(String.Format("[ProtocolEnabledAttribute] The protocol: {0} is not enabled, return Http 403 Forbidden.", ProtocolName));
                filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.Forbidden);
            }
        }
    }
}
