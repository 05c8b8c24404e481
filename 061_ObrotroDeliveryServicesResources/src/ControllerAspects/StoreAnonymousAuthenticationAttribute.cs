using Obrotro.DeliveryServices.ResourcesCommon.Web.Utilities;
using System;
using System.Net;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.Security.ObneZo.Anonymous;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Security.Claims.Specializations;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// Filter for anonymous stores that suppresses / converts to HttpStatusCodeResult instances any authentication-related exceptions.
    /// This filter is mainly to gracefully handle failures when communicating with an unsupporting Delivery Controllers.
    /// In particular any unsupporting Delivery Controllers are ones that replicate their DSD config from a supporting controller,
    /// but where the DS servers have not been upgraded.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class StoreAnonymousAuthenticationAttribute : BaseAnonymousAuthenticationAttribute
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>Only applies if the current store is anonymous.</summary>
        protected override bool IsAnonymous()
        {
            return StoreAnonymousUtilities.IsAnonymous();
        }

        /// <summary>Converts appropriate exception into a http status code result.</summary>
        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            // Leaves alone exceptions another filter already handled, successful actions, and all
            // non-anonymous stores.
            if (filterContext.ExceptionHandled || (filterContext.Exception == null) || !IsAnonymous())
            {
                return;
            }

            var exception = filterContext.Exception;
            // These authentication failures are taken as a sign of a Delivery Controller without
            // anonymous support; the store name is logged so it can be traced, and the reply is
            // 403 instead of an error page.
            if (exception is PasswordClaimInvalidException ||
                exception is PasswordNotFoundException ||
                exception is BadAccountException ||
                exception is BadPasswordException ||
                exception is InvalidTokenException)
            {
                Tracer.WriteError("Authentication failure for unauthenticated store, expect this to be due to a Delivery Controller that does not support anonymous access. Reject request with forbidden response: {0}", exception);
                ResourcesLogger.LogUnauthenticatedStoreConfiguredWithNonSupportingDeliveryController(GetStoreName());
                filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.Forbidden);
                filterContext.ExceptionHandled = true;
                return;
            }

            // Thrown by GatewayFilterAttribute when the gateway check fails; on anonymous stores
            // it also becomes 403. Any other exception type is left to propagate.
            if (exception is GatewayClaimsInconsistentException)
            {
                Tracer.WriteError("Gateway inconsistent found for unauthenticated store, reject request with forbidden response: {0}", exception);
                filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.Forbidden);
                filterContext.ExceptionHandled = true;
            }
        }

        /// <summary>
        /// May return null, which is then passed to the logger as the store name.
        /// </summary>
        private string GetStoreName()
        {
            var routingSettings = ServiceLocation.GetInstanceOrDefault<RoutingSettings>();
            // This should not happen as the attribute should only be used in the Web space, but handle defensively.
            if (routingSettings == null)
            {
                return null;
            }

            return routingSettings.ServiceName;
        }
    }
}
