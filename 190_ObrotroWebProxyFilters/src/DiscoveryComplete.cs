using System;
using System.Diagnostics;
using System.Net;
using System.Web.Mvc;
using Obrotro.Web.DeliveryServicesProxy.ConfigLoader;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.Web.Proxy.Filters
{
    /// <summary>
    /// An AuthorizationFilter that runs discovery before the request is handled
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class DiscoveryComplete : FilterAttribute, IAuthorizationFilter
    {
        private static readonly TraceSource FiltersTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Filters");
        private static readonly WebReceiverLogger Logger = new WebReceiverLogger(FiltersTraceSource);

        /// <summary>
        /// Runs discovery and fails the request with an internal server error if discovery fails
        /// </summary>
        public virtual void OnAuthorization(AuthorizationContext filterContext)
        {
            try
            {
                Discovery.RunDiscovery();
            }
            catch (Exception ex)
            {
                Logger.LogRunDiscoveryFailure(ex);
                filterContext.Result = new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }
    }
}
