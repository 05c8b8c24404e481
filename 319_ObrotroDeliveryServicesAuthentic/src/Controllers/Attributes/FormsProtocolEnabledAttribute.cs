/*
 * Blocks an action with an empty 403 Forbidden response when the protocol named in the route data
 * is not enabled. Before the action runs, the protocol name is read from the route values. The
 * IProtocolChoicesManager obtained through the service locator then decides whether that protocol
 * is enabled; if it is, the request continues untouched. A missing manager or a missing protocol
 * name counts as misconfiguration and throws ConfigurationErrorsException instead of producing
 * 403.
 */
using System;
using System.Configuration;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Properties;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Controllers.Attributes
{
    /// <summary>
    /// Returns Http forbidden status code if the protocol is not enabled
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class FormsProtocolEnabledAttribute : ActionFilterAttribute
    {
        private readonly Tracer Tracer = AuthTracer.Tracer;

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var protocolName = GetProtocolName(filterContext);

            var protocolManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            // GetInstanceOrDefault can yield null. Without a manager no decision can be made, so
            // the request fails with an exception rather than being silently allowed or refused.
            if (protocolManager == null)
            {
                Tracer.WriteError("The Protocol manager was not found by the Service Locator.");
                throw new ConfigurationErrorsException(Resources.ProtocolManagerNotFoundFormat);
            }

            if (protocolManager.IsProtocolEnabled(protocolName))
            {
                return;
            }

            // Reached only when the manager reports the protocol disabled. Assigning Result below
            // short-circuits MVC, so the action method never runs and the response carries only
            // the status code.
            Tracer.WriteInformation(String.Format("[FormsProtocolEnabledAttribute] The protocol: {0} is not enabled, return Http 403 Forbidden.",
                                                  protocolName));

            // set results the HTTP status code
            // there is no body returned 
            filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
        }

        protected string GetProtocolName(ActionExecutingContext context)
        {
            // A route value that is missing or is not a string yields null through the as-cast,
            // and is rejected below together with an empty name.
            var protocolName = context.Controller.ControllerContext.RouteData.Values[FormsRouteResolver.ProtocolRouteDataItemName] as string;

            if (String.IsNullOrEmpty(protocolName))
            {
                Tracer.WriteError("[FormsProtocolEnabledAttribute] The Protocol name has not been specified in the controller route data");
                throw new ConfigurationErrorsException(Resources.ProtocolNameNotFoundInRouteData);
            }

            return protocolName;
        }
    }
}
